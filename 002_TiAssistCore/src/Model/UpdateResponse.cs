namespace TiAssist.Core.Model
{
    /// <summary>
    /// Update entry held in public fields. It matches CardTerminalUpdateResponse, except that
    /// DEPENDSONCT stands where CTID is there.
    /// </summary>
    public class UpdateResponse
    {
        public string HW_VERSION;
        public bool DEPENDSONCT;
        public string SHORTNAME;
        public long EXECUTIONTIME;
        public string FW_VERSION_CURRENT;
        public string UPDATE_ID;
        public bool IS_NEWER;
        public int check;
        public string FW_VERSION;
        public string UPDATE_ID_SUFFIX;
        public string VENDOR_ID;
    }
}
