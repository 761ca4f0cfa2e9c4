namespace TiAssist.Core.Model
{
    public class KTE2AP
    {
        public string ID_L { get; set; }
        public string ID_R { get; set; }

        public KTE2AP()
        {

        }

        /// <summary>
        /// Argument order is (kte, ap); the AP goes to ID_L.
        /// </summary>
        public KTE2AP(string kte, string ap)
        {
            ID_L = ap;
            ID_R = kte;
        }

        /// <summary>
        /// Same hash-only equality as KT2M, with the same null and collision behaviour.
        /// </summary>
        public override bool Equals(object obj)
        {
            return GetHashCode() == obj.GetHashCode();
        }

        public override int GetHashCode()
        {
            return ((91 + (ID_L.GetHashCode())) * 7 + (ID_R.GetHashCode()));
        }
    }
}
