using System;
using System.Drawing;
using System.IO;
using System.Linq;
using System.Windows.Forms;
using Newtonsoft.Json.Linq;
using ServerStandIn;
using WCClient.Code;
using WCClient.Code.Common;
using WCClient.Code.WeiXin.Services;
using WCClient.Forms;
using WeiXinStandIn;
using Xunit;

namespace WCClient.Tests
{
    /// <summary>
    /// The personal WeChat link (ChatService over HttpService) against the WeChat platform stand-in
    /// (stubs/WeiXinServer), its hosts pointed at the stand-in through HttpService's host settings;
    /// and the link's start from the main window.
    /// </summary>
    [Collection("UI")]
    public class WeiXinTests : IDisposable
    {
        private readonly WeiXinServer server = new WeiXinServer();

        public WeiXinTests()
        {
            // Workers the window tests leave behind can hold the pool's threads (likely blocked on Invoke to windows
            // whose thread no longer pumps); the platform calls below need pool threads at once, not after Mono's
            // pool has slowly grown (they hung for 100 s in fresh CI runs without this).
            System.Threading.ThreadPool.SetMinThreads(64, 64);
            server.Start();
            HttpService.sync_host = server.BaseUrl;
            HttpService.login_host = server.BaseUrl;
            HttpService.push_host = server.BaseUrl;
            HttpService.fileup_host = server.BaseUrl;
        }

        public void Dispose()
        {
            server.Dispose();
        }

        /// <summary>QR code, then the status polls until the phone confirms, then the ticket page.</summary>
        private ChatService LogIn()
        {
            ChatService service = new ChatService();
            Assert.NotNull(service.GetQRCode());
            object state = null;
            for (int i = 0; i < 5 && !(state is string); i++)
            {
                state = service.LoginCheck();
            }
            Assert.IsType<string>(state);
            string error = string.Empty;
            Assert.True(service.GetSidUid((string)state, ref error));
            return service;
        }

        [Fact]
        public void QRLoginReachesLoggedInState()
        {
            ChatService service = new ChatService();
            Image qr = service.GetQRCode();
            Assert.NotNull(qr);
            // Waiting, then scanned (an image to show), then confirmed (the ticket page address).
            Assert.Null(service.LoginCheck());
            Assert.IsAssignableFrom<Image>(service.LoginCheck());
            object redirect = service.LoginCheck();
            Assert.IsType<string>(redirect);
            Assert.Contains(server.QRUuid, (string)redirect);
            string error = string.Empty;
            Assert.True(service.GetSidUid((string)redirect, ref error));
            // The session the platform handed over is the one the service now sends.
            Assert.Equal(WeiXinServer.Uin, service.uin);
        }

        [Fact]
        public void ContactSyncReturnsThePlatformsContacts()
        {
            ChatService service = LogIn();
            JObject contacts = service.GetContact(0);
            Assert.NotNull(contacts);
            Assert.Equal(new[] { "@friend01", "@friend02" },
                contacts["MemberList"].Select(c => (string)c["UserName"]).ToArray());
        }

        [Fact]
        public void MessageSyncBringsAnInjectedMessage()
        {
            ChatService service = LogIn();
            server.InjectMessage("@friend01", "@me", "hello from friend");
            JObject sync = service.WxSync();
            Assert.NotNull(sync);
            JToken msg = sync["AddMsgList"].Single();
            Assert.Equal("@friend01", (string)msg["FromUserName"]);
            Assert.Equal("hello from friend", (string)msg["Content"]);
            // Taken once: the next sync has nothing new.
            Assert.Empty(service.WxSync()["AddMsgList"]);
        }

        [Fact]
        public void MessageSentReachesThePlatform()
        {
            ChatService service = LogIn();
            string svrmsgid = null;
            Assert.True(service.SendMsg("hi%20there", "@me", "@friend02", 1, "local1", ref svrmsgid));
            Assert.False(string.IsNullOrEmpty(svrmsgid));
            JObject sent = server.Sent.Single();
            Assert.Equal("@friend02", (string)sent["ToUserName"]);
            Assert.Equal("hi there", (string)sent["Content"]);
        }

        [Fact]
        public void SendFailsWithoutASession()
        {
            string svrmsgid = "unchanged";
            Assert.False(new ChatService().SendMsg("hi", "@me", "@friend02", 1, "local1", ref svrmsgid));
            Assert.Equal("unchanged", svrmsgid);
            Assert.Empty(server.Sent);
        }

        /// <summary>
        /// For an account bound to personal WeChat the main window's start subscribes to the link's events and
        /// starts it; the link asks the server for its settings and its answer reaches the main window's handler
        /// (the server stand-in has no settings answer for the link, so the answer is the login failure).
        /// </summary>
        [Fact]
        public void MainWindowStartsTheLinkForABoundAccount()
        {
            StandInServer main = new StandInServer();
            string cacheDir = Path.Combine(Path.GetTempPath(), "wcc-weixin-" + Guid.NewGuid().ToString("N"));
            StartTests.UseStandIn(main.Start(0), cacheDir);
            string script = Path.Combine(cacheDir, "pagescript.txt");
            Directory.CreateDirectory(cacheDir);
            File.WriteAllText(script, "frmLogin login [{\"AccountID\":100001,\"OperatorName\":\"kefu1\",\"Password\":\"123456\",\"LoginStatus\":1}]\n");
            frmMain frm = null;
            try
            {
                Environment.SetEnvironmentVariable("HTMLUI_PAGE_SCRIPT", script);
                frm = new frmMain();
                Environment.SetEnvironmentVariable("HTMLUI_PAGE_SCRIPT", null);
                Assert.False(frm.SysShutDown);
                // the stand-in signs accounts in unbound (miyunbind 0): bound here as that login answer would set it
                Config.TelsaRenBind = true;
                int before = StartTests.LoggedLines("TelsaRen 登录失败");
                frm.Show();
                Assert.True(StartTests.Pump(() => StartTests.LoggedLines("TelsaRen 登录失败") > before));
            }
            finally
            {
                Environment.SetEnvironmentVariable("HTMLUI_PAGE_SCRIPT", null);
                Config.TelsaRenBind = false;
                StartTests.CloseMains();
                main.Stop();
            }
        }
    }
}
