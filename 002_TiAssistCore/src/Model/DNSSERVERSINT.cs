namespace TiAssist.Core.Model
{
    /// <summary>
    /// Wraps one DNS server IP. The parameterless constructor leaves IP null.
    /// </summary>
    public class DNSSERVERSINT
    {
        public string IP { get; set; }
        public DNSSERVERSINT()
        {

        }

        public DNSSERVERSINT(string ip)
        {
            IP = ip;
        }
    }
}
