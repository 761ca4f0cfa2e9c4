/*
 * Holds five management settings. All five are carried as strings, not as bools or numbers.
 */
namespace TiAssist.Core.Model
{
    public class AdministrationManagementModel
    {
        public string MGM_REMOTE_ALLOWED { get; set; }
        public string MGM_LU_SAK { get; set; }
        public string MGM_LU_ONLINE { get; set; }
        public string MGM_STANDALONE_KON { get; set; }
        public string MGM_LOGICAL_SEPARATION { get; set; }
    }
}
