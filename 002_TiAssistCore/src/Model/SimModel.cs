/*
 * Pairs a card info object with a PIN status response from the card service schema.
 */
namespace TiAssist.Core.Model
{
    public class SimModel
    {
        public TiAssist.Core.Schema.SystemInformationService.CardInfoType Card { get; set; }
        public TiAssist.Core.Schema.CardService.GetPinStatusResponse Pin { get; set; }
    }
}
