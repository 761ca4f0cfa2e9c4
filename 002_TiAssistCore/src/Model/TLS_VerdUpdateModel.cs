/*
 * Writable counterpart of TLS_VerdModel with identical fields. The parameterless constructor
 * leaves strings null and ints 0. The copying constructor takes every value from a read model, so
 * one can change some fields and keep the rest as read.
 */
namespace TiAssist.Core.Model
{
    public class TLS_VerdUpdateModel
    {
        public TLS_VerdUpdateModel()
        {

        }

        /// <summary>
        /// Copies every field. Throws if data is null.
        /// </summary>
        public TLS_VerdUpdateModel(TLS_VerdModel data)
        {
            // Every field is a string or an int, so changing this copy never alters the source
            // model.
            FM_EPA_LOG_LEVEL = data.FM_EPA_LOG_LEVEL;
            FM_EPA_LOG_DAYS = data.FM_EPA_LOG_DAYS;
            FM_EPA_LOG_PERF = data.FM_EPA_LOG_PERF;
            FM_EPA_KEEP_ALIVE_TRY_COUNT = data.FM_EPA_KEEP_ALIVE_TRY_COUNT;
            FM_EPA_REQUEST_TIMEOUT = data.FM_EPA_REQUEST_TIMEOUT;
            FM_EPA_SERVER_TIMEOUT = data.FM_EPA_SERVER_TIMEOUT;
            FM_EPA_DEFAULT_KONTEXT_INFO = data.FM_EPA_DEFAULT_KONTEXT_INFO;
            FM_EPA_TLS_HS_TIMEOUT = data.FM_EPA_TLS_HS_TIMEOUT;
        }

        /// <summary>
        /// Adding a field to TLS_VerdModel also needs a property here and a line in the copying
        /// constructor, or that value is dropped.
        /// </summary>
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
