/*
 * Holds three IDs. Unlike the two-ID link classes, its constructor keeps parameter order: cs, ap
 * and m go into ID_CS, ID_AP and ID_M.
 */
namespace TiAssist.Core.Model
{
    public class CSAP
    {
        public string ID_CS { get; set; }
        public string ID_AP { get; set; }
        public string ID_M { get; set; }

        public CSAP()
        {

        }

        public CSAP(string cs, string ap, string m)
        {
            ID_CS = cs;
            ID_AP = ap;
            ID_M = m;
        }
    }
}
