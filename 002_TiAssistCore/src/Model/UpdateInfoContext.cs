namespace TiAssist.Core.Model
{
    /// <summary>
    /// Holds FW_VERSION, VENDOR_ID and SHORTNAME as public fields.
    /// </summary>
    public class UpdateInfoContext
    {
        public string FW_VERSION;
        public string VENDOR_ID;
        public string SHORTNAME;
    }
}
