/*
 * Pairs two IDs. The two-argument constructor stores mandant in ID_L and smb in ID_R, the reverse
 * of its parameter order.
 */
namespace TiAssist.Core.Model
{
    public class SMB2M
    {
        public string ID_L { get; set; }
        public string ID_R { get; set; }

        public SMB2M()
        {

        }

        public SMB2M(string smb, string mandant)
        {
            ID_L = mandant;
            ID_R = smb;
        }
    }
}
