using System;
using System.IO;
using WCClient.Code.Common;
using WCClient.Properties;
using Xunit;

namespace WCClient.Tests
{
    public class CoreTests
    {
        private static string NewTempDir()
        {
            string dir = Path.Combine(Path.GetTempPath(), "wcclient-core-" + Guid.NewGuid().ToString("N"));
            Directory.CreateDirectory(dir);
            return dir;
        }

        [Fact]
        public void SettingsAreSavedAndReadBack()
        {
            string old = SettingsFileProvider.FilePath;
            try
            {
                SettingsFileProvider.FilePath = Path.Combine(NewTempDir(), "WCClient.settings.xml");
                var settings = new Settings();
                Assert.Equal(30, settings.SessionTimeout);
                settings.PrivateHost = "127.0.0.1:8123";
                settings.PrivateSsl = 1;
                settings.Save();

                var reread = new Settings();
                Assert.Equal("127.0.0.1:8123", reread.PrivateHost);
                Assert.Equal(1, reread.PrivateSsl);
                Assert.Equal(30, reread.SessionTimeout);
            }
            finally
            {
                SettingsFileProvider.FilePath = old;
            }
        }
    }
}
