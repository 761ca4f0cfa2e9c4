namespace TiAssist.Core.Model
{
    /// <summary>
    /// Pairs two IDs. The two-argument constructor stores ap in ID_L and kt in ID_R, the reverse of
    /// its parameter order.
    /// </summary>
    public class KT2AP
    {
        public string ID_L { get; set; }
        public string ID_R { get; set; }

        public KT2AP()
        {

        }

        public KT2AP(string kt, string ap)
        {
            ID_L = ap;
            ID_R = kt;
        }
    }
}
