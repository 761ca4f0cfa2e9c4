/*
 * Combines the AssiningMode flag with a pairing response object.
 */
namespace TiAssist.Core.Model
{
    public class CTPairingStatusModel
    {
        public bool AssiningMode { get; set; }
        public CTPairingResponseModel PairingResponse { get; set; }
    }
}
