using System.Collections.Generic;

namespace TiAssist.Core.Model
{
    /// <summary>
    /// Error response body. VelrilinBoxException builds its Message from the TRACES list.
    /// </summary>
    public class JsonErrorResponse
    {
        public string MESSAGEID { get; set; }
        public bool ERROR { get; set; }
        public List<JsonErrorTraceEntry> TRACES { get; set; }
    }
}
