/*
 * Holds a pairing result with a fingerprint, a certificate and an OK flag.
 */
namespace TiAssist.Core.Model
{
    public class CTPairingResponseModel
    {
        public string FINGERPRINT { get; set; }
        public string CERT { get; set; }
        /// <summary>
        /// Binds the hyphenated JSON key ACTION-ID, which is not a valid C# name.
        /// </summary>
        [Newtonsoft.Json.JsonProperty("ACTION-ID")]
        public string ACTION_ID { get; set; }
        public bool OK { get; set; }
    }
}
