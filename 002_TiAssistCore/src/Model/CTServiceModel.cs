/*
 * Holds card terminal service settings: the eight fields of CTServiceChangeModel plus the
 * supported versions string. Ports, intervals, timeouts and counts are ints and read as 0 when
 * unset.
 */
namespace TiAssist.Core.Model
{
    public class CTServiceModel
    {
        public int CTM_SERVICE_DISCOVERY_PORT { get; set; }
        public int CTM_SERVICE_ANNOUNCEMENT_PORT { get; set; }
        public int CTM_KEEP_ALIVE_INTERVAL { get; set; }
        public int CTM_SERVICE_DISCOVERY_TIMEOUT { get; set; }
        public int CTM_SERVICE_DISCOVERY_CYCLE { get; set; }
        public string CTM_SERVICE_DISCOVERY_TYPE { get; set; }
        public int CTM_TLS_HS_TIMEOUT { get; set; }
        public int CTM_KEEP_ALIVE_TRY_COUNT { get; set; }
        public string CTM_SUPPORTED_KT_VERSIONS { get; set; }
    }
}
