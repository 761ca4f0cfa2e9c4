/*
 * Result with an OK flag and a list of ICCSN strings, both as public fields.
 */
using System.Collections.Generic;

namespace TiAssist.Core.Model
{
    public class SMBListResponse
    {
        public bool OK;
        public List<string> iccsns;
    }
}
