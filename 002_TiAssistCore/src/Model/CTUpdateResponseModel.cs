/*
 * Update result with a KONNEKTOR_ERROR string and a list of traces. Since it has no JsonProperty
 * attribute, the key binds as KONNEKTOR_ERROR.
 */
using System.Collections.Generic;

namespace TiAssist.Core.Model
{
    public class CTUpdateResponseModel
    {
        public string KONNEKTOR_ERROR { get; set; }
        public List<UpdateModelTrace> TRACES { get; set; }
    }
}
