/*
 * Client system connection settings to save. Each field is an enum, and StringEnumConverter writes
 * each value as its member name rather than its number, so renaming an enum member changes the
 * JSON sent.
 */
using Newtonsoft.Json;
using Newtonsoft.Json.Converters;

namespace TiAssist.Core.Model
{
    public class SaveClientSystemConnectionInput
    {
        [JsonConverter(typeof(StringEnumConverter))]
        public EnableEnum ANCL_CAUT_MANDATORY { get; set; }
        [JsonConverter(typeof(StringEnumConverter))]
        public AuthMode ANCL_CAUT_MODE { get; set; }
        [JsonConverter(typeof(StringEnumConverter))]
        public EnableEnum ANCL_TLS_MANDATORY { get; set; }
        [JsonConverter(typeof(StringEnumConverter))]
        public EnableEnum ANCL_DVD_OPEN { get; set; }
    }
}
