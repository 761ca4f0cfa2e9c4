namespace TiAssist.Core.Model
{
    /// <summary>
    /// Carries mandant, client system, workplace and user IDs as public fields.
    /// </summary>
    public class ContextModel
    {
        public string MandantId;
        public string ClientSystemId;
        public string WorkplaceId;
        public string UserId;
    }
}
