/*
 * Result carrying only an OK flag, held as a property.
 */
namespace TiAssist.Core.Model
{
    public class OKModel
    {
        public bool OK { get; set; }
    }
}
