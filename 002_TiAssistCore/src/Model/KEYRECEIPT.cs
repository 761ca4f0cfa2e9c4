namespace TiAssist.Core.Model
{
    /// <summary>
    /// Pairs a MANDANT_ID with a KEY string.
    /// </summary>
    public class KEYRECEIPT
    {
        public string MANDANT_ID { get; set; }
        public string KEY { get; set; }
    }
}
