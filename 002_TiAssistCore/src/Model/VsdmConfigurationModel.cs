/*
 * Settings group with string auto-update switches for mandant, client system and workplace, log
 * and timeout values, and a list of KEYRECEIPT entries. Timeouts, max time and log days are ints.
 */
using System.Collections.Generic;

namespace TiAssist.Core.Model
{
    public class VsdmConfigurationModel
    {
        public string AUTO_UPDATE_MANDANT { get; set; }
        public int TIMEOUT_TI_OFFLINE { get; set; }
        public string FM_VSDM_LOG_LEVEL { get; set; }
        public int FM_VSDM_LOG_DAYS { get; set; }
        public string AUTO_UPDATE_CLIENTSYSTEM { get; set; }
        public string LOG_FM_PERF { get; set; }
        public string EGK_ALWAYS { get; set; }
        public int TIMEOUT_VSDM { get; set; }
        public string AUTO_UPDATE_WORKPLACE { get; set; }
        /// <summary>
        /// Each entry pairs a MANDANT_ID with its KEY; duplicate mandants are not checked here.
        /// </summary>
        public List<KEYRECEIPT> KEY_RECEIPT { get; set; }
        public int MAXTIME_VSDM { get; set; }
        public string SRVNAME_INT_VSDM { get; set; }
    }
}
