/*
 * Result carrying only an OK flag; it has the same shape as OKModel.
 */
namespace TiAssist.Core.Model
{
    public class PostResponseModel
    {
        public bool OK { get; set; }
    }
}
