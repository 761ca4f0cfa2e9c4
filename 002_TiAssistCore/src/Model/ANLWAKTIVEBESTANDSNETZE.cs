/*
 * Holds one network entry with an active flag, an ID, a network address and a name.
 */
namespace TiAssist.Core.Model
{
    public class ANLWAKTIVEBESTANDSNETZE
    {
        public bool ACTIVE { get; set; }
        public string ID { get; set; }
        public string NETWORKADRESS { get; set; }
        public string NAME { get; set; }
    }
}
