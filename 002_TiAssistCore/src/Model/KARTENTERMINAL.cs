using System.Collections.Generic;

namespace TiAssist.Core.Model
{
    /// <summary>
    /// Card terminal entry with an ID, a physical flag and a list of int slot numbers.
    /// </summary>
    public class KARTENTERMINAL
    {
        public List<int> SLOT_LIST { get; set; }
        public bool PHYSICAL { get; set; }
        public string ID { get; set; }
    }
}
