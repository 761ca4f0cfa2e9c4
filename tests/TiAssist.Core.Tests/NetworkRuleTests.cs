/*
 * Pins the address rules of NetworkUtils with these cases. ValidateIPv4 wants four dot-separated
 * decimal parts, each 0 to 255, and returns false for null, blank, too few, too many, empty,
 * negative or non-numeric parts. IsInternal accepts 10/8, 172.16/12 and 192.168/16, and
 * IsFallbackIP matches the resx fallback address.
 */
using TiAssist.Core.Utils;
using Xunit;

namespace TiAssist.Core.Tests
{
    public class NetworkRuleTests
    {
        [Fact]
        public void LoginAddressRules()
        {
            Assert.True(NetworkUtils.ValidateIPv4("192.168.0.1"));
            Assert.True(NetworkUtils.ValidateIPv4("0.0.0.0"));
            Assert.True(NetworkUtils.ValidateIPv4("255.255.255.255"));
            Assert.False(NetworkUtils.ValidateIPv4(null));
            Assert.False(NetworkUtils.ValidateIPv4(" "));
            Assert.False(NetworkUtils.ValidateIPv4("256.1.1.1"));
            Assert.False(NetworkUtils.ValidateIPv4("1.2.3"));
            Assert.False(NetworkUtils.ValidateIPv4("1.2.3.4.5"));
            Assert.False(NetworkUtils.ValidateIPv4("1..3.4"));
            Assert.False(NetworkUtils.ValidateIPv4("1.2.3.-4"));
            Assert.False(NetworkUtils.ValidateIPv4("a.b.c.d"));

            Assert.True(NetworkUtils.IsInternal("10.0.0.1"));
            Assert.True(NetworkUtils.IsInternal("172.16.0.1"));
            Assert.True(NetworkUtils.IsInternal("172.31.255.255"));
            Assert.True(NetworkUtils.IsInternal("192.168.1.1"));
            Assert.False(NetworkUtils.IsInternal("172.15.0.1"));
            Assert.False(NetworkUtils.IsInternal("172.32.0.1"));
            Assert.False(NetworkUtils.IsInternal("192.169.0.1"));
            Assert.False(NetworkUtils.IsInternal("8.8.8.8"));
            // IPv6 loopback and non-address text give false rather than an exception.
            Assert.False(NetworkUtils.IsInternal("::1"));
            Assert.False(NetworkUtils.IsInternal("kein"));

            var fallback = ResourceUtil.GetExp(() => TiAssistCore.FallbackIpAddress);
            Assert.True(NetworkUtils.IsFallbackIP(fallback));
            Assert.False(NetworkUtils.IsFallbackIP("192.168.1.1"));
            // Null gives false instead of throwing.
            Assert.False(NetworkUtils.IsFallbackIP(null));
        }
    }
}
