/*
 * One card row of GetCardsResponse, with terminal host and ID, slot, handle, type and holder data.
 * Dates and times are strings, and SLOTNO is the only int.
 */
namespace TiAssist.Core.Model
{
    public class Row
    {
        public string ICCSN { get; set; }
        public string CT_HOSTNAME { get; set; }
        public string CARDHOLDERNAME { get; set; }
        public string CARDVERSION { get; set; }
        public string CERTEXPIRATIONDATE { get; set; }
        public string INSERTTIME { get; set; }
        public int SLOTNO { get; set; }
        public string TYPE { get; set; }
        public string CARDHANDLE { get; set; }
        public string CT_ID { get; set; }
    }

}
