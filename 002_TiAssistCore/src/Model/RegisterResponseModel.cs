/*
 * Response with a message ID, an error flag and a list of traces.
 */
using Newtonsoft.Json;
using System.Collections.Generic;

namespace TiAssist.Core.Model
{
    public class RegisterResponseModel
    {
        public string MESSAGEID { get; set; }
        /// <summary>
        /// Binds the hyphenated JSON key KONNEKTOR-ERROR, which cannot be a C# name, to a bool.
        /// </summary>
        [JsonProperty("KONNEKTOR-ERROR")]
        public bool KONNEKTOR_ERROR { get; set; }
        public List<Trace> TRACES { get; set; }
    }
}
