/*
 * Read shape for eight settings. TLS_VerdUpdateModel has the same fields and a constructor that
 * copies from this type. Log level, performance logging and context info are strings, while days,
 * counts and timeouts are ints.
 */
namespace TiAssist.Core.Model
{
    /// <summary>
    /// ePA settings as read, including the default context info.
    /// </summary>
    public class TLS_VerdModel
    {
        public string FM_EPA_LOG_LEVEL { get; set; }
        public int FM_EPA_LOG_DAYS { get; set; }
        public string FM_EPA_LOG_PERF { get; set; }
        public int FM_EPA_KEEP_ALIVE_TRY_COUNT { get; set; }
        public int FM_EPA_REQUEST_TIMEOUT { get; set; }
        public int FM_EPA_SERVER_TIMEOUT { get; set; }
        public string FM_EPA_DEFAULT_KONTEXT_INFO { get; set; }
        public int FM_EPA_TLS_HS_TIMEOUT { get; set; }
    }
}
