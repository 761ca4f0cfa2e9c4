/*
 * Two authentication modes as enum values: certificate or password.
 */
namespace TiAssist.Core.Model
{
    public enum AuthMode { CERTIFICATE, PASSWORD };
}
