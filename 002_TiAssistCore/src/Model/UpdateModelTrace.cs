namespace TiAssist.Core.Model
{
    /// <summary>
    /// Trace entry of CTUpdateResponseModel. It has the same fields as JsonErrorTraceEntry, except
    /// that code is a string rather than an int.
    /// </summary>
    public class UpdateModelTrace
    {
        public string severity { get; set; }
        public string msg { get; set; }
        public string eventID { get; set; }
        public string logReference { get; set; }
        public string code { get; set; }
        public string detailMsg { get; set; }
        public string errorType { get; set; }
    }
}
