/*
 * Holds three IDs. Unlike the two-ID link classes, its constructor keeps parameter order: ap, kt
 * and m go into ID_AP, ID_KT and ID_M.
 */
namespace TiAssist.Core.Model
{
    public class RPINKTS
    {
        public string ID_AP { get; set; }
        public string ID_KT { get; set; }
        public string ID_M { get; set; }

        public RPINKTS()
        {

        }

        public RPINKTS(string ap, string kt, string m)
        {
            ID_AP = ap;
            ID_KT = kt;
            ID_M = m;
        }
    }
}
