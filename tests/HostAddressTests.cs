/*
 * Checks that a typed "host:port" is parsed into an IPAddress, and that a bad port or an extra
 * colon gives null.
 */
using Domination.Net;
using Xunit;

namespace Tests
{
    public class HostAddressTests
    {
        [Fact]
        public void TypedServerAddressIsParsedAndMalformedOneRefused()
        {
            var address = NetAddress.TryParse("127.0.0.1:7000");
            Assert.IsType<IPAddress>(address);
            Assert.Equal(7000, address.Port);
            Assert.Equal("127.0.0.1", address.Host);
            Assert.Null(IPAddress.TryParse("127.0.0.1:70x0"));
            Assert.Null(IPAddress.TryParse("127.0.0.1:7000:1"));
        }
    }
}
