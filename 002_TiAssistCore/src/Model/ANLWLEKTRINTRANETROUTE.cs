/*
 * Holds one route entry, pairing a SEGMENT string with a HOP string.
 */
namespace TiAssist.Core.Model
{
    public class ANLWLEKTRINTRANETROUTE
    {
        public string SEGMENT { get; set; }
        public string HOP { get; set; }
    }
}
