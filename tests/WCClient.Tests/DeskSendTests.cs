using System;
using System.Drawing;
using System.Drawing.Imaging;
using System.IO;
using System.Linq;
using System.Windows.Forms;
using Net.HtmlUI;
using ServerStandIn;
using WCClient.Code;
using WCClient.Code.Models;
using WCClient.Forms;
using Xunit;

namespace WCClient.Tests
{
    /// <summary>
    /// Sending from the chat desk: text and files posted by the main window reach the server stand-in.
    /// </summary>
    [Collection("UI")]
    public class DeskSendTests : IDisposable
    {
        private readonly StandInServer server = new StandInServer();
        private readonly string cacheDir = Path.Combine(Path.GetTempPath(), "wcc-send-" + Guid.NewGuid().ToString("N"));
        private readonly long picSizeMax = Config.Send_Pic_Size_Max;
        private readonly SessionItem session = new SessionItem { sessionid = 7001, visitorid = "v7001", accessway = 1 };

        public DeskSendTests()
        {
            int port = server.Start(0);
            StartTests.UseStandIn(port, cacheDir);
        }

        public void Dispose()
        {
            Config.Send_Pic_Size_Max = picSizeMax;
            StartTests.CloseMains();
            server.Stop();
        }

        private frmMain StartMain()
        {
            return StartTests.StartMain(cacheDir);
        }

        [Fact]
        public void TextSentReachesServer()
        {
            var frm = StartMain();
            frm.SendMaterialMsg("hello from the desk", 1, session, null);
            Assert.True(StartTests.Pump(() => server.Rows("message").Any(r => (string)r["content"] == "hello from the desk" && (long)r["sessionid"] == 7001)));
        }

        [Fact]
        public void FileSentReachesServer()
        {
            var frm = StartMain();
            string file = Path.Combine(cacheDir, "offer.txt");
            File.WriteAllText(file, "price list");
            frm.uploadFile(new[] { file }, session, session.visitorid);
            Assert.Contains(server.Rows("file"), r => (string)r["name"] == "offer.txt" && (long)r["size"] == 10);
        }

        [Fact]
        public void PictureTooLargeIsRefused()
        {
            var frm = StartMain();
            string file = Path.Combine(cacheDir, "shot.bmp");
            using (var bmp = new Bitmap(40, 40))
                bmp.Save(file, ImageFormat.Bmp);
            Config.Send_Pic_Size_Max = 10;
            frm.uploadFile(new[] { file }, session, session.visitorid);
            Assert.True(StartTests.Pump(() => JSRegistry.Scripts(frm).Any(s => s.Contains("NB2hQnQZ0I"))), string.Join("\n", JSRegistry.Scripts(frm)));
            Assert.Empty(server.Rows("file"));
        }
    }
}
