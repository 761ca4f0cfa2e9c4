using System.Security.Cryptography.X509Certificates;

namespace TiAssist.Core.Model
{
    /// <summary>
    /// Holds the details of one client system certificate, keyed by CS_ID: the certificate text,
    /// SHA-256 fingerprint, DN, issuer and validity period, all as strings.
    /// </summary>
    public class ClientCertificateResult
    {
        public string CERTIFICATE { get; set; }
        public string CERTIFICATE_SHA256_FINGERPRINT { get; set; }
        public string CERTIFICATE_DN { get; set; }
        public string CERTIFICATE_ISSUER { get; set; }
        public string CERTIFICATE_VALIDITY_PERIOD { get; set; }
        public string CS_ID { get; set; }
    }
}
