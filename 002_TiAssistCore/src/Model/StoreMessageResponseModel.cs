/*
 * Result with a MESSAGE text plus the OK and NOP flags.
 */
namespace TiAssist.Core.Model
{
    public class StoreMessageResponseModel
    {
        public string MESSAGE { get; set; }
        public bool OK { get; set; }
        public bool NOP { get; set; }
    }
}
