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
        /// Equality compares only hash codes, so two different pairs that collide count as equal. A
        /// null obj, or a null ID_L or ID_R, throws.
        /// </summary>
        public override bool Equals(object obj)
        {
            return GetHashCode() == obj.GetHashCode();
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
