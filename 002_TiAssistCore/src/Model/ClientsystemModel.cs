using System.Collections.Generic;

namespace TiAssist.Core.Model
{
    /// <summary>
    /// Holds client system connection settings as read: four string settings, an untyped
    /// ANCL_CUP_LIST, and IS_PARALLEL, the only non-string value.
    /// </summary>
    public class ClientsystemModel
    {
        public string ANCL_CAUT_MODE { get; set; }
        public string ANCL_DVD_OPEN { get; set; }
        public string ANCL_TLS_MANDATORY { get; set; }
        public string ANCL_CAUT_MANDATORY { get; set; }
        public List<object> ANCL_CUP_LIST { get; set; }
        public bool IS_PARALLEL { get; set; }
    }
}
