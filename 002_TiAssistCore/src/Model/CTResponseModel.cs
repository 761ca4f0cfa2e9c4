/*
 * Paged result shape: a list of card terminal rows plus a total count.
 */
using System.Collections.Generic;

namespace TiAssist.Core.Model
{
    public class CTResponseModel
    {
        public List<CardTerminalModel> rows { get; set; }
        public int total { get; set; }
    }
}
