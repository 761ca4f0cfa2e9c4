namespace TiAssist.Core.Model
{
    /// <summary>
    /// Update entry for one card terminal, held in public fields, which Newtonsoft binds just like
    /// properties. EXECUTIONTIME is a long, IS_NEWER a bool and check an int.
    /// </summary>
    public class CardTerminalUpdateResponse
	{
        public string HW_VERSION;
        public string CTID;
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
