/*
 * Pairs two IDs. The two-argument constructor stores mandant in ID_L and cs in ID_R, the reverse
 * of its parameter order.
 */
namespace TiAssist.Core.Model
{
    public class CS2M
    {
        public string ID_L { get; set; }
        public string ID_R { get; set; }

        public CS2M()
        {

        }

        public CS2M(string cs, string mandant)
        {
            ID_L = mandant;
            ID_R = cs;
        }
    }
}
