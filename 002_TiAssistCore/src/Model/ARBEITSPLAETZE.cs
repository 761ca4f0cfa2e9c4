/*
 * Holds a single ID, set either through the constructor or through the property.
 */
namespace TiAssist.Core.Model
{
    public class ARBEITSPLAETZE
    {
        public string ID { get; set; }

        public ARBEITSPLAETZE()
        {

        }

        public ARBEITSPLAETZE(string id)
        {
            ID = id;
        }
    }
}
