/*
 * Pairs two IDs. The two-argument constructor stores mandant in ID_L and ap in ID_R, the reverse
 * of its parameter order.
 */
namespace TiAssist.Core.Model
{
    public class AP2M
    {
        public string ID_L { get; set; }
        public string ID_R { get; set; }

        public AP2M()
        {

        }

        public AP2M(string ap, string mandant)
        {
            ID_L = mandant;
            ID_R = ap;
        }
    }
}
