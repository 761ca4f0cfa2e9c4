namespace TiAssist.Core.Model
{
    /// <summary>
    /// One trace entry of an error response. Here code is an int, unlike in UpdateModelTrace, and
    /// detailMsg is a string.
    /// </summary>
    public class JsonErrorTraceEntry
    {
        public string severity { get; set; }
        public string msg { get; set; }
        public string eventID { get; set; }
        public string logReference { get; set; }
        public int code { get; set; }
        public string detailMsg { get; set; }
        public string errorType { get; set; }
    }
}
