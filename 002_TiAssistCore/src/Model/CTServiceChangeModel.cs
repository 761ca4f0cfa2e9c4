/*
 * Has the same eight settings as CTServiceModel, minus CTM_SUPPORTED_KT_VERSIONS. Seven are ints
 * and the discovery type is a string, so any port, interval, timeout or count left unset reads as
 * 0.
 */
namespace TiAssist.Core.Model
{
    public class CTServiceChangeModel
    {
        public int CTM_SERVICE_DISCOVERY_PORT { get; set; }
        public int CTM_SERVICE_ANNOUNCEMENT_PORT { get; set; }
        public int CTM_KEEP_ALIVE_INTERVAL { get; set; }
        public int CTM_SERVICE_DISCOVERY_TIMEOUT { get; set; }
        public int CTM_SERVICE_DISCOVERY_CYCLE { get; set; }
        public string CTM_SERVICE_DISCOVERY_TYPE { get; set; }
        public int CTM_TLS_HS_TIMEOUT { get; set; }
        public int CTM_KEEP_ALIVE_TRY_COUNT { get; set; }
    }
}
