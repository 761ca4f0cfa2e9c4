/*
 * Result with a single OK flag, held as a public field rather than a property.
 */
namespace TiAssist.Core.Model
{
    public class LogLevelResponseModel
    {
        public bool OK;
    }
}
