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
        /// Equal when obj is a KTE2AP with the same ID_L and ID_R.
        /// </summary>
        public override bool Equals(object obj)
        {
            var other = obj as KTE2AP;
            return other != null && ID_L == other.ID_L && ID_R == other.ID_R;
        }

        public override int GetHashCode()
        {
            return ((91 + (ID_L.GetHashCode())) * 7 + (ID_R.GetHashCode()));
        }
    }
}
