/*
 * Holds LAN and WAN network settings as one flat object. MTU, traffic shaping and service timeout
 * are ints here, while VPNModel carries the same keys as strings. Active networks use
 * ANLWAKTIVEBESTANDSNETZE, which has the same four fields as SNKActiveModel.
 */
using System.Collections.Generic;

namespace TiAssist.Core.Model
{
    public class LanWanSettings
    {
        public string DHCP_CLIENT_WAN_STATE { get; set; }
        public string ANLW_WAN_ADAPTER_MODUS { get; set; }
        public string ANLW_IAG_ADDRESS { get; set; }
        /// <summary>
        /// The int fields read as 0 when unset, so a missing MTU cannot be told apart from an
        /// explicit 0.
        /// </summary>
        public int ANLW_WAN_MTU { get; set; }
        public string ANLW_WAN_SUBNETMASK { get; set; }
        public string NET_SIS { get; set; }
        public string ANLW_LAN_SUBNETMASK { get; set; }
        /// <summary>
        /// A typed list of SEGMENT and HOP routes; VPNModel keeps the same key as a list of object.
        /// </summary>
        public List<ANLWLEKTRINTRANETROUTE> ANLW_LEKTR_INTRANET_ROUTES { get; set; }
        public string NET_TI_GESICHERTE_FD { get; set; }
        public string ANLW_WAN_NETWORK_SEGMENT { get; set; }
        public string DNS_TOP_LEVEL_DOMAIN_TI { get; set; }
        public string DHCP_CLIENT_LAN_STATE { get; set; }
        public string NET_TI_OFFENE_FD { get; set; }
        public int ANLW_LAN_MTU { get; set; }
        public string MGM_KONN_HOSTNAME { get; set; }
        public string ANLW_INTRANET_ROUTES_MODUS { get; set; }
        public string ANLW_LAN_IP_ADDRESS { get; set; }
        public string ANLW_ANBINDUNGS_MODUS { get; set; }
        public int ANLW_WAN_TRAFFICSHAPING { get; set; }
        public string ANLW_WAN_IP_ADDRESS { get; set; }
        public string ANLW_LAN_NETWORK_SEGMENT { get; set; }
        /// <summary>
        /// Each entry carries its own ACTIVE flag, so inactive networks can stay in this list.
        /// </summary>
        public List<ANLWAKTIVEBESTANDSNETZE> ANLW_AKTIVE_BESTANDSNETZE { get; set; }
        public int ANLW_SERVICE_TIMEOUT { get; set; }
        public string NET_TI_DEZENTRAL { get; set; }
        public string ANLW_INTERNET_MODUS { get; set; }
        public string NET_TI_ZENTRAL { get; set; }
    }
}
