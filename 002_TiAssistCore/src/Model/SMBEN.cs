/*
 * Pairs an ICCSN with an ID. Its constructor keeps parameter order: iccsn first, then id.
 */
namespace TiAssist.Core.Model
{
    public class SMBEN
    {
        public string ICCSN { get; set; }
        public string ID { get; set; }

        public SMBEN()
        {

        }

        public SMBEN(string iccsn, string id)
        {
            ICCSN = iccsn;
            ID = id;
        }
    }
}
