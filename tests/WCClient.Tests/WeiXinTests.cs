using System;
using System.Drawing;
using System.IO;
using System.Linq;
using System.Windows.Forms;
using Net.HtmlUI;
using Newtonsoft.Json.Linq;
using ServerStandIn;
using WCClient.Code;
using WCClient.Code.Common;
using WCClient.Code.Models;
using WCClient.Code.WeiXin;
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
            server.Start();
            // as the WeiXinHost setting beside the program does
            HttpService.UseHost(server.BaseUrl);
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
        /// From the program's start, for an operator the accounts file binds to personal WeChat: the main window's start
        /// fetches the link's settings (its server is the stand-in), the main page's QR login reports the QR code, the
        /// phone's scan and its confirmation, and hands the signed-in account on, so the panel's customer card of one of
        /// its contacts (kept in the local CRM cache under its customid) and a message to another reach the stand-ins.
        /// </summary>
        [Fact]
        public void QRLoginFromTheMainPageSignsTheAccountIn()
        {
            StandInServer main = new StandInServer();
            string cacheDir = Path.Combine(Path.GetTempPath(), "wcc-weixin-" + Guid.NewGuid().ToString("N"));
            StartTests.UseStandIn(main.Start(0), cacheDir);
            string script = Path.Combine(cacheDir, "pagescript.txt");
            Directory.CreateDirectory(cacheDir);
            File.WriteAllText(script, "frmLogin login [{\"AccountID\":100003,\"OperatorName\":\"wxkefu\",\"Password\":\"123456\",\"LoginStatus\":1}]\n");
            frmMain frm = null;
            try
            {
                Environment.SetEnvironmentVariable("HTMLUI_PAGE_SCRIPT", script);
                frm = new frmMain();
                Environment.SetEnvironmentVariable("HTMLUI_PAGE_SCRIPT", null);
                Assert.True(Config.TelsaRenBind);
                frm.Show();
                Assert.True(StartTests.Pump(() => WeiXinApp.ServerURL == "http://127.0.0.1:" + main.Port));

                JSRegistry.Call(frm, "jsMainObject.login");
                Func<int[]> states = () => JSRegistry.Scripts(frm).Where(s => s.StartsWith("callScanstate("))
                    .Select(s => (int)JObject.Parse(s.Substring(14, s.Length - 15))["state"]).ToArray();
                Assert.True(StartTests.Pump(() => states().Contains(5)), string.Join("\n", JSRegistry.Scripts(frm)));
                Assert.Equal(new[] { 0, 1, 5 }, states());

                string contacts = JSRegistry.Call(frm, "jsMainObject.syncInitContact").ToString();
                Assert.Equal(new[] { "@friend01", "@friend02" }, JArray.Parse(contacts).Select(c => (string)c["UserName"]).ToArray());
                // an account or contact not signed in gets no card
                JSRegistry.Call(frm, "jsMainRightObject.SaveWeChatCustomInfo", new JObject { ["visitorid"] = "nosuchuin|@friend01", ["column"] = "remark", ["value"] = "x" }.ToString());
                JSRegistry.Call(frm, "jsMainRightObject.SaveWeChatCustomInfo", new JObject { ["visitorid"] = WeiXinServer.Uin + "|@nobody", ["column"] = "remark", ["value"] = "y" }.ToString());
                JSRegistry.Call(frm, "jsMainRightObject.SaveWeChatCustomInfo", new JObject { ["visitorid"] = WeiXinServer.Uin + "|@friend01", ["column"] = "remark", ["value"] = "vip%20customer", ["tagact"] = "add", ["tagid"] = 5 }.ToString());
                string card = null;
                Assert.True(StartTests.Pump(() => (card = JSRegistry.Scripts(frm).FirstOrDefault(s => s.StartsWith("app.pushCardData("))) != null));
                JObject sent = Assert.Single(main.Rows("customercard"));
                Assert.Equal(WeiXinServer.Uin, (string)sent["openid"]);
                Assert.Equal("Friend One", (string)sent["name"]);
                Assert.Equal(5, (int)sent["tagid"]);
                Assert.Equal("vip customer", (string)JObject.Parse(card.Substring(17, card.Length - 18))["remark"]);
                // a second save of the contact's card: the same customer, kept once in the local CRM cache
                JSRegistry.Call(frm, "jsMainRightObject.SaveWeChatCustomInfo", new JObject { ["visitorid"] = WeiXinServer.Uin + "|@friend01", ["column"] = "tel", ["value"] = "12345" }.ToString());
                string[] cards = null;
                Assert.True(StartTests.Pump(() => (cards = JSRegistry.Scripts(frm).Where(s => s.StartsWith("app.pushCardData(")).ToArray()).Length == 2));
                string[] customids = cards.Select(s => (string)JObject.Parse(s.Substring(17, s.Length - 18))["customid"]).Distinct().ToArray();
                Assert.False(string.IsNullOrEmpty(Assert.Single(customids)));
                Assert.Single(main.Rows("customercard"));
                CustomItem cached = Assert.Single(CRMCacheManager.GetCacheList<CustomItem>("customid='" + customids[0] + "'"));
                Assert.Equal("vip customer", cached.remark);
                Assert.Equal("12345", cached.tel);

                JSRegistry.Call(frm, "jsMainObject.sendMessage", new JObject { ["userName"] = WeiXinServer.Uin + "|@friend02", ["msgType"] = 1, ["content"] = "hello from the page" }.ToString());
                Assert.True(StartTests.Pump(() => server.Sent.Count > 0));
                Assert.Equal("@friend02", (string)server.Sent.Single()["ToUserName"]);
                Assert.Equal("hello from the page", (string)server.Sent.Single()["Content"]);
            }
            finally
            {
                Environment.SetEnvironmentVariable("HTMLUI_PAGE_SCRIPT", null);
                GlobalContext.RemoveChatContext(WeiXinServer.Uin);
                GlobalService.RemoveService(WeiXinServer.Uin);
                Config.TelsaRenBind = false;
                StartTests.CloseMains();
                main.Stop();
            }
        }
    }
}
