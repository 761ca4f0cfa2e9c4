/*
 * Paged result shape: a list of terminal update rows plus a total count.
 */
using System.Collections.Generic;

namespace TiAssist.Core.Model
{
    public class CTCardUpdateModel
    {
        public List<CardTerminalUpdateResponse> rows { get; set; }
        public int total { get; set; }
    }
}
