#pragma warning disable 1591

namespace TiAssist.Core.Schema.CardTerminalService {
    using System.Xml.Serialization;
    using Utils;
}

#pragma warning restore 1591
