/*
 * Holds a single ID. InfoModel.DEFAULT_CLIENTSYSTEM is built through the ID constructor.
 */
namespace TiAssist.Core.Model
{
    public class CLIENTSYSTEME
    {
        public string ID { get; set; }

        public CLIENTSYSTEME()
        {

        }

        public CLIENTSYSTEME(string id)
        {
            ID = id;
        }
    }
}
