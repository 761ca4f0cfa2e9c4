namespace TiAssist.Core.Model
{
    /// <summary>
    /// Trace entry of RegisterResponseModel. It matches JsonErrorTraceEntry except that detailMsg
    /// is an object, so any JSON value binds to it.
    /// </summary>
    public class Trace
    {
        public string severity { get; set; }
        public string msg { get; set; }
        public string eventID { get; set; }
        public string logReference { get; set; }
        public int code { get; set; }
        public object detailMsg { get; set; }
        public string errorType { get; set; }
    }
}
