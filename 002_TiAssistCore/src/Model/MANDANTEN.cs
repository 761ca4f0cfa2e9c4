/*
 * Holds a single ID. InfoModel.DEFAULT_MANDANT is built through the ID constructor.
 */
namespace TiAssist.Core.Model
{
    public class MANDANTEN
    {
        public string ID { get; set; }  

        public MANDANTEN()
        {

        }

        public MANDANTEN(string id)
        {
            ID = id;
        }
    }
}
