using System.Collections.Generic;

namespace TiAssist.Core.Model
{
    /// <summary>
    /// Groups ID lists and link lists in one object. Every list property starts as an empty list
    /// rather than null, so callers can add to any of them right away. RPINKTS is held as a list of
    /// object.
    /// </summary>
    public class InfoModel
    {
        public List<CSAP> CSAPS { get; set; } = new List<CSAP>();
        public List<SMBEN> SMBEN { get; set; } = new List<SMBEN>();
        public List<KARTENTERMINAL> KARTENTERMINALS { get; set; } = new List<KARTENTERMINAL>();
        public List<KT2M> KT2M { get; set; } = new List<KT2M>();
        public List<MANDANTEN> MANDANTEN { get; set; } = new List<MANDANTEN>();
        public List<object> RPINKTS { get; set; } = new List<object>();
        public List<CLIENTSYSTEME> CLIENTSYSTEME { get; set; } = new List<CLIENTSYSTEME>();
        public List<CS2M> CS2M { get; set; } = new List<CS2M>();
        public List<AP2M> AP2M { get; set; } = new List<AP2M>();
        public List<SMB2M> SMB2M { get; set; } = new List<SMB2M>();
        public List<ARBEITSPLAETZE> ARBEITSPLAETZE { get; set; } = new List<ARBEITSPLAETZE>();
        public List<KTE2AP> KTE2AP { get; set; } = new List<KTE2AP>();
        public List<KT2AP> KT2AP { get; set; } = new List<KT2AP>();
        /// <summary>
        /// These shared defaults supply one mandant, one client system and one workplace ID. The
        /// fields are static and not readonly, so reassigning one, or changing its ID, affects
        /// every user of InfoModel.
        /// </summary>
        public static MANDANTEN DEFAULT_MANDANT = new MANDANTEN("M_TI-Assist");
        public static CLIENTSYSTEME DEFAULT_CLIENTSYSTEM = new CLIENTSYSTEME("CS_TI-Assist");
        public static ARBEITSPLAETZE DEFAULT_ARBEITSPLATZ = new ARBEITSPLAETZE("Konnektor");
    }
}
