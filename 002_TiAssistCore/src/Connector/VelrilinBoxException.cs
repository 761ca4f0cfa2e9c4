/*
 * Wraps a parsed JSON error response in an exception. Its Message is rebuilt on every read: each
 * trace entry becomes one "[code] msg" line, and entries are joined with CRLF. A missing response
 * or missing trace list gives a fixed German fallback text instead.
 */
using System;

namespace TiAssist.Core.Connector
{
    public class VelrilinBoxException : Exception
    {
        public Model.JsonErrorResponse Error { get; set; }

        public override string Message
        {
            get
            {
                return GetMessage();
            }
        }

        public VelrilinBoxException(Model.JsonErrorResponse errorResponse)
        {
            Error = errorResponse;
        }

        private string GetMessage()
        {
            if (Error == null || Error.TRACES == null)
            {
                return "Ein unbekannter Fehler ist aufgetreten.";
            }

            // An empty TRACES list never enters the loop, so Message is then the empty string, not
            // the fallback.
            string msg = "";
            foreach (Model.JsonErrorTraceEntry e in Error.TRACES)
            {
                // The separator goes in only before the second and later entries, so the text has
                // no leading or trailing CRLF.
                if (msg.Length > 0)
                {
                    msg += "\r\n";
                }
                msg += GetErrorTraceEntry(e);
            }

            return msg;
        }

        private string GetErrorTraceEntry(Model.JsonErrorTraceEntry entry)
        {
            // Code 20011 ignores the server text and uses a fixed German message instead. For
            // example, code 20011 yields "[20011] Prüfung der Vertragsnummer nicht erfolgreich!".
            if (entry.code == 20011)
            {
                return FormatMessage(entry.code, "Prüfung der Vertragsnummer nicht erfolgreich!");
            }

            return FormatMessage(entry.code, entry.msg);
        }

        private string FormatMessage(int code, string msg)
        {
            return $"[{code}] " + msg;
        }
        
    }
}
