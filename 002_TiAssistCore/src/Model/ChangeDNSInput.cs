using System.Collections.Generic;

namespace TiAssist.Core.Model
{
    /// <summary>
    /// DNS change request: two domain strings, a typed list of internal DNS servers, and an untyped
    /// object list for the other servers.
    /// </summary>
    public class ChangeDNSInput
    {
        public string DNS_DOMAIN_VPN_ZUGD_INT { get; set; }
        public string DNS_DOMAIN_LEKTR { get; set; }
        public List<DNSSERVERSINT> DNS_SERVERS_INT { get; set; }
        public List<object> DNS_SERVERS_LEKTR { get; set; }
    }
}
