namespace TiAssist.Core.Model
{
    /// <summary>
    /// Result with an OK flag and an errorInSysLog string.
    /// </summary>
    public class UploadResponseModel
    {
        public bool OK { get; set; }
        public string errorInSysLog { get; set; }
    }
}
