#pragma warning disable 1591

namespace TiAssist.Core.Schema.CertificateSchema {
    using System.Xml.Serialization;
}

#pragma warning restore 1591
