using System.Collections.Generic;

namespace TiAssist.Core.Model
{
    /// <summary>
    /// TRACES has no access modifier, so it is private and Newtonsoft.Json does not fill it by
    /// default.
    /// </summary>
    public class CTUpdateResponseModel
    {
        public string KONNEKTOR_ERROR { get; set; }
        List<UpdateModelTrace> TRACES { get; set; }
    }
}
