/*
 * Update request for one card terminal. The terminal is given by CTID, hostname, IP address and
 * TCP port, and the request also carries admin credentials and an auto-update setting, all as
 * strings.
 */
namespace TiAssist.Core.Model
{
    public class CTUpdateModel
    {
        public string ADMIN_PASSWORD { get; set; }
        public string MGM_KSR_AUTO_UPDATE_CT { get; set; }
        public string ADMIN_USERNAME { get; set; }
        public string CTID { get; set; }
        public string HOSTNAME { get; set; }
        public string IP_ADRESS { get; set; }
        public string TCP_PORT { get; set; }
    }
}
