/*
 * Two-valued switch; ENABLE comes first, so it is the default zero value.
 */
namespace TiAssist.Core.Model
{
    public enum EnableEnum { ENABLE, DISABLE };
}
