/*
 * Holds one card terminal row as listed in CTResponseModel.rows. Nearly every field is a string,
 * even the flags CONNECTED and IS_PHYSICAL and the count SLOTCOUNT, so callers must parse them
 * before comparing. SLOTS_USED is a string array.
 */
namespace TiAssist.Core.Model
{
    public class CardTerminalModel
	{
        public string ACTIVEROLE { get; set; }
        public string ADMIN_PASSWORD { get; set; }
        public string ADMIN_USERNAME { get; set; }
        public string CONNECTED { get; set; }
        public string CORRELATION { get; set; }
        public string CTID { get; set; }
        public string EHEALTH_INTERFACE_VERSION { get; set; }
        public string HOSTNAME { get; set; }
        public string IP_ADRESS { get; set; }
        public string IS_PHYSICAL { get; set; }
        public string MAC_ADRESS { get; set; }
        public string PRODUCTINFORMATION_CENTRAL { get; set; }
        /// <summary>
        /// The double underscores in the PRODUCTINFORMATION__ names are part of the property names,
        /// and keys bind only to these names as written.
        /// </summary>
        public string PRODUCTINFORMATION__HERSTELLER { get; set; }
        public string PRODUCTINFORMATION__INFODATE { get; set; }
        public string PRODUCTINFORMATION__NAME { get; set; }
        public string PRODUCTINFORMATION__PRODUKTTYP { get; set; }
        public string PRODUCTINFORMATION__VERSION { get; set; }
        public string SLOTCOUNT { get; set; }
        public string[] SLOTS_USED { get; set; }
        public string SMKT_AUT { get; set; }
        public string TCP_PORT { get; set; }
        public string VALID_VERSION { get; set; }
        /// <summary>
        /// INDEX is the only int field and reads as 0 when unset.
        /// </summary>
        public int INDEX { get; set; }
	}
}
