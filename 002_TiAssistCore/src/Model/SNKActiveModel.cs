/*
 * Has the same four fields as ANLWAKTIVEBESTANDSNETZE. VPNModel lists its active networks with
 * this type.
 */
namespace TiAssist.Core.Model
{
    public class SNKActiveModel
    {
        public bool ACTIVE { get; set; }
        public string ID { get; set; }
        public string NETWORKADRESS { get; set; }
        public string NAME { get; set; }
    }
}
