namespace TiAssist.Core.Model
{
    public class KT2M
    {
        public string ID_L { get; set; }
        public string ID_R { get; set; }

        public KT2M()
        {

        }

        /// <summary>
        /// Argument order is (kt, m); the Mandant goes to ID_L.
        /// </summary>
        public KT2M(string kt, string m)
        {
            ID_L = m;
            ID_R = kt;
        }

        /// <summary>
        /// Equal when obj is a KT2M with the same ID_L and ID_R.
        /// </summary>
        public override bool Equals(object obj)
        {
            var other = obj as KT2M;
            return other != null && ID_L == other.ID_L && ID_R == other.ID_R;
        }

        /// <summary>
        /// Example: the hash is (91 + h(ID_L)) * 7 + h(ID_R), computed unchecked so it may wrap.
        /// </summary>
        public override int GetHashCode()
        {
            return ((91 + (ID_L.GetHashCode())) * 7 + (ID_R.GetHashCode()));
        }
    }
}
