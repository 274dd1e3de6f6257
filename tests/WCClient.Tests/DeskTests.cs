using System;
using System.IO;
using System.Linq;
using System.Windows.Forms;
using Net.HtmlUI;
using Newtonsoft.Json.Linq;
using ServerStandIn;
using WCClient.Code;
using WCClient.Code.Models;
using WCClient.Forms;
using Xunit;

namespace WCClient.Tests
{
    /// <summary>
    /// The chat desk of the main window: sessions and messages the server stand-in offers reach the caches and the page.
    /// </summary>
    [Collection("UI")]
    public partial class DeskTests : IDisposable
    {
        private readonly StandInServer server = new StandInServer();
        private readonly string cacheDir = Path.Combine(Path.GetTempPath(), "wcc-desk-" + Guid.NewGuid().ToString("N"));
        private readonly frmMain frm;

        public DeskTests()
        {
            int port = server.Start(0);
            StartTests.UseStandIn(port, cacheDir);
            frm = StartTests.StartMain(cacheDir);
        }

        public void Dispose()
        {
            StartTests.CloseMains();
            server.Stop();
        }

        private string Scripts()
        {
            return string.Join("\n", JSRegistry.Scripts(frm));
        }

        [Fact]
        public void OfferedSessionReachesCacheAndPage()
        {
            server.Offer(new JObject { ["visitorid"] = "vOffer", ["visitorname"] = "guest" });
            Assert.True(StartTests.Pump(() => SessionCacheManager.GetCacheModel<SessionItem>("visitorid = 'vOffer'") != null), Scripts());
            Assert.True(StartTests.Pump(() => JSRegistry.Scripts(frm).Any(s => s.StartsWith("app.untreatedCount({\"visitor\":"))), Scripts());
            Assert.Equal("guest", SessionCacheManager.GetCacheModel<SessionItem>("visitorid = 'vOffer'").visitorname);
            // a later offer updates both counts
            server.Offer(new JObject { ["visitorid"] = "vOffer2" });
            Assert.True(StartTests.Pump(() => JSRegistry.Scripts(frm).Any(s => s.StartsWith("app.untreatedNotify({\"visitor\":"))), Scripts());
        }

        [Fact]
        public void DeliveredMessageRaisesAlertAndUnreadCount()
        {
            var session = server.Offer(new JObject { ["visitorid"] = "vMsg" });
            server.Deliver(new JObject { ["sessionid"] = session["sessionid"], ["visitorid"] = "vMsg", ["content"] = "hello" });
            Assert.True(StartTests.Pump(() => JSRegistry.Scripts(frm).Contains("button.action.unreadMessageTotal(1)")), Scripts());
            Assert.Equal("hello", MessageCacheManager.GetCacheList<MessageItem>("visitorid = 'vMsg'").First().content);
            // the tray icon flashes (SyncSessionData alternates its icon while the tag is set)
            var tray = (NotifyIcon)typeof(frmMain).GetField("notifyIcon", System.Reflection.BindingFlags.NonPublic | System.Reflection.BindingFlags.Instance).GetValue(frm);
            Assert.True(StartTests.Pump(() => tray.Tag != null));
            // the operator's reply, cached when sent and brought back by the next sync, is not unread
            JSRegistry.Call(frm, "jsMainObject.sendMessage", new JObject { ["userName"] = "vMsg", ["msgType"] = 1, ["content"] = "hi" }.ToString());
            Assert.True(StartTests.Pump(() => MessageCacheManager.GetCacheList<MessageItem>("content = 'hi'").Count == 2
                && JSRegistry.Scripts(frm).Count(s => s.Contains("unreadMessageTotal")) == 2), Scripts());
            Assert.All(JSRegistry.Scripts(frm).Where(s => s.Contains("unreadMessageTotal")), s => Assert.Contains("unreadMessageTotal(1)", s));
        }

        [Fact]
        public void SavedSettingReachesTheMainPage()
        {
            var settings = new frmPersonalSetting();
            try
            {
                settings.Show();
                Application.DoEvents();
                JSRegistry.Call(settings, "CHANGEQUICKCOMMAND", new JArray { new JObject { ["paramname"] = "SendShortCut", ["val"] = 1 } }.ToString());
                Assert.True(StartTests.Pump(() => JSRegistry.Scripts(frm).Any(s => s.StartsWith("button.action.settingUpdate({\"userSetting\":{") && s.EndsWith("})"))), Scripts());
            }
            finally
            {
                settings.Close();
            }
        }
    }
}
