/*
 * Result of a key request: an OK flag plus the KEY string.
 */
namespace TiAssist.Core.Model
{
    public class NewReceiptKeyResponse
    {
        public bool OK { get; set; }
        public string KEY { get; set; }
    }
}
