using System.Collections.Generic;

namespace TiAssist.Core.Model
{
    /// <summary>
    /// Paged card list: a total count plus the card rows.
    /// </summary>
    public class GetCardsResponse
    {
        public int total { get; set; }
        public List<Row> rows { get; set; }
    }
}
