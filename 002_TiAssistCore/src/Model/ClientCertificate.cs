namespace TiAssist.Core.Model
{
    /// <summary>
    /// Holds raw certificate bytes together with their password.
    /// </summary>
    public class ClientCertificate
    {
        public string Password { get; set; }
        public byte[] Certificate { get; set; }
    }
}
