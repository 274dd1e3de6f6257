using System;
using System.Drawing;
using System.Drawing.Imaging;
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
    /// The chat desk as the main page drives it: the page functions of jsMainObject and jsMainRightObject.
    /// </summary>
    [Collection("UI")]
    public class DeskPageTests : IDisposable
    {
        private readonly StandInServer server = new StandInServer();
        private readonly string cacheDir = Path.Combine(Path.GetTempPath(), "wcc-page-" + Guid.NewGuid().ToString("N"));
        private readonly long picSizeMax = Config.Send_Pic_Size_Max;
        private readonly frmMain frm;

        public DeskPageTests()
        {
            int port = server.Start(0);
            StartTests.UseStandIn(port, cacheDir);
            frm = StartTests.StartMain(cacheDir);
        }

        public void Dispose()
        {
            Config.Send_Pic_Size_Max = picSizeMax;
            StartTests.CloseMains();
            server.Stop();
        }

        private string Scripts()
        {
            return string.Join("\n", JSRegistry.Scripts(frm));
        }

        /// <summary>Offers a session and waits until the sync has put it in the session cache.</summary>
        private JObject OfferAndSync(string visitorid)
        {
            JObject session = server.Offer(new JObject { ["visitorid"] = visitorid });
            Assert.True(StartTests.Pump(() => SessionCacheManager.GetCacheModel<SessionItem>("visitorid = '" + visitorid + "'") != null), Scripts());
            return session;
        }

        /// <summary>The page passes its arguments as JSON text, which the handlers parse.</summary>
        private object Call(string path, JObject data)
        {
            return JSRegistry.Call(frm, path, data.ToString());
        }

        [Fact]
        public void OfferedSessionIsInThePagesSessionList()
        {
            OfferAndSync("vList");
            string json = (string)JSRegistry.Call(frm, "jsMainObject.getSessionCacheJsonString");
            Assert.Contains(JArray.Parse(json), s => (string)s["visitorid"] == "vList");
        }

        [Fact]
        public void OpeningChatSelectsTheVisitorInThePage()
        {
            OfferAndSync("vOpen");
            Call("jsMainObject.openChat", new JObject { ["id"] = "vOpen" });
            Assert.True(StartTests.Pump(() => JSRegistry.Scripts(frm).Contains("app.vOpen")), Scripts());
        }

        [Fact]
        public void MessageSentFromPageReachesServer()
        {
            JObject session = OfferAndSync("vText");
            Call("jsMainObject.sendMessage", new JObject { ["userName"] = "vText", ["msgType"] = 1, ["content"] = "hello from the page" });
            Assert.True(StartTests.Pump(() => server.Rows("message").Any(r => (string)r["content"] == "hello from the page" && (long)r["sessionid"] == (long)session["sessionid"])));
        }

        [Fact]
        public void FileSentFromPageReachesServer()
        {
            OfferAndSync("vFile");
            string file = Path.Combine(cacheDir, "offer.txt");
            File.WriteAllText(file, "price list");
            Call("jsMainObject.doSendFile", new JObject { ["userName"] = "vFile", ["files"] = new JArray(file) });
            Assert.True(StartTests.Pump(() => server.Rows("file").Any(r => (string)r["name"] == "offer.txt" && (long)r["size"] == 10)));
        }

        [Fact]
        public void PictureTooLargeFromPageIsRefused()
        {
            OfferAndSync("vShot");
            string file = Path.Combine(cacheDir, "shot.bmp");
            using (var bmp = new Bitmap(40, 40))
                bmp.Save(file, ImageFormat.Bmp);
            Config.Send_Pic_Size_Max = 10;
            Call("jsMainObject.doSendFile", new JObject { ["userName"] = "vShot", ["files"] = new JArray(file) });
            Assert.True(StartTests.Pump(() => JSRegistry.Scripts(frm).Any(s => s.Contains("NB2hQnQZ0I"))), Scripts());
            Assert.Empty(server.Rows("file"));
        }

        [Fact]
        public void VisitorIsBlacklistedAndUnblockedFromPage()
        {
            OfferAndSync("vBlack");
            Call("jsMainRightObject.AddVisitorBlack", new JObject { ["visitorid"] = "vBlack" });
            Assert.True(StartTests.Pump(() => server.Rows("block").Any(r => (string)r["visitorid"] == "vBlack")));
            Call("jsMainRightObject.DeleteVisitorBlack", new JObject { ["visitorid"] = "vBlack" });
            Assert.True(StartTests.Pump(() => !server.Rows("block").Any(r => (string)r["visitorid"] == "vBlack")));
        }
    }
}
