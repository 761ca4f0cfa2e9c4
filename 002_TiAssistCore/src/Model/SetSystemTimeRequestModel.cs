/*
 * Request carrying the time to set as a string; no format is enforced here.
 */
namespace TiAssist.Core.Model
{
    public class SetSystemTimeRequestModel
    {
        public string TIME_TO_SET { get; set; }
    }
}
