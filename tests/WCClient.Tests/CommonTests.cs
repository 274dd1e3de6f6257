using WCClient.Code.Common;
using Xunit;

namespace WCClient.Tests
{
    public class CommonTests
    {
        [Fact]
        public void EncryptionRoundTrip()
        {
            string s = Encryption.Encrypt("abc123", "12345678");
            Assert.Equal("abc123", Encryption.Decrypt(s, "12345678"));
        }
    }
}
