/*
 * Log settings with preset defaults: 180 days for both retention fields, DEBUG as the syslog
 * level, and DISABLE for crypto op logging.
 */
namespace TiAssist.Core.Model
{
    public class LogLevelModel
    {
        public int LOG_DAYS = 180;
        public int LOG_DAYS_SECURITY = 180;
        public string LOG_LEVEL_SYSLOG = "DEBUG";
        public string LOG_SUCCESSFUL_CRYPTO_OPS = "DISABLE";
    }
}
