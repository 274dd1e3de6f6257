using System;
using System.IO;
using System.Linq;
using System.Windows.Forms;
using Net.HtmlUI;
using Newtonsoft.Json.Linq;
using ServerStandIn;
using WCClient.Code;
using WCClient.Code.Models;
using WCClient.Code.WeiXin;
using WCClient.Forms;
using Xunit;

namespace WCClient.Tests
{
    /// <summary>
    /// The main window's left panel as its page drives it: the functions of jsMainLeftObject. Their names are
    /// hidden strings, so the page calls them by the lookup's tokens ("s" + id), as do the keys of their arguments.
    /// </summary>
    [Collection("UI")]
    public class DeskLeftTests : IDisposable
    {
        private readonly StandInServer server = new StandInServer();
        private readonly string cacheDir = Path.Combine(Path.GetTempPath(), "wcc-left-" + Guid.NewGuid().ToString("N"));
        private readonly int chatListStyle = Properties.Settings.Default.ChatListStyle;
        private readonly frmMain frm;

        public DeskLeftTests()
        {
            int port = server.Start(0);
            StartTests.UseStandIn(port, cacheDir);
            frm = StartTests.StartMain(cacheDir);
        }

        public void Dispose()
        {
            Environment.SetEnvironmentVariable("HTMLUI_PAGE_SCRIPT", null);
            Properties.Settings.Default.ChatListStyle = chatListStyle;
            StartTests.CloseMains();
            server.Stop();
        }

        private Chromium.Remote.CfrV8Value Call(string function, params object[] args)
        {
            return JSRegistry.Call(frm, "jsMainLeftObject." + function, args);
        }

        private bool PageGot(Func<string, bool> script)
        {
            return StartTests.Pump(() => JSRegistry.Scripts(frm).Any(script));
        }

        private string Scripts()
        {
            return string.Join("\n", JSRegistry.Scripts(frm));
        }

        [Fact]
        public void OperatorsAndGroupsAreReturnedToThePage()
        {
            JObject data = JObject.Parse((string)Call("s167512"));
            Assert.Equal(new[] { 1001L, 1002L, 1003L }, data["s39294"].Select(o => (long)o["operatorid"]).OrderBy(i => i).ToArray());
            Assert.Equal("kefu2", (string)data["s39294"].Single(o => (long)o["operatorid"] == 1003)["operatorname"]);
            Assert.NotEmpty(data["s22278"]);
        }

        [Fact]
        public void AcceptFromThePanelTakesTheOfferedSession()
        {
            server.Offer(new JObject { ["visitorid"] = "vLeft" });
            Assert.True(StartTests.Pump(() => SessionCacheManager.GetCacheModel<SessionItem>("visitorid = 'vLeft'") != null), Scripts());
            Call("s162154", "vLeft");
            Assert.True(StartTests.Pump(() => server.Rows("session").Any(r => (string)r["visitorid"] == "vLeft" && (long)r["operatorid"] == Config.OperatorID)));
        }

        [Fact]
        public void TransferListIsSentToThePage()
        {
            SessionCacheManager.AddCacheModel(new TransferItem { ID = 1, sessionid = 4242 });
            Call("s167548");
            Assert.True(PageGot(s => s.StartsWith("s28546") && s.Contains("4242")), Scripts());
        }

        [Fact]
        public void InnerChatWithAnOperatorIsOpenedInThePage()
        {
            Call("s162384", 1003);
            Assert.True(PageGot(s => s == "app.startInnerChat(1003)"), Scripts());
        }

        /// <summary>The tabs of the chat list: style 0 lists only the operator and the followed operators (none: null);
        /// any other style adds All (0), Others (1) and Unassigned (2). Ids that are no number, repeated or unknown drop out.</summary>
        [Theory]
        [InlineData(0, "", null)]
        [InlineData(0, "1003|1003|x|9999", "1002,1003")]
        [InlineData(1, "", "0,1002,1,2")]
        [InlineData(1, "1001", "0,1002,1001,1,2")]
        public void RefreshSendsTheChatListTabs(int style, string friendly, string keys)
        {
            Properties.Settings.Default.ChatListStyle = style;
            Config.UpdateSetting("FriendlyObjects", friendly);
            Call("s167624");
            Assert.True(PageGot(s => s.StartsWith("app.refreshChatList(")), Scripts());
            string json = JSRegistry.Scripts(frm).Last(s => s.StartsWith("app.refreshChatList(")).Substring("app.refreshChatList(".Length).TrimEnd(')');
            Assert.Equal(keys ?? "null", keys == null ? json : string.Join(",", JObject.Parse(json).Properties().Select(p => p.Name)));
        }

        /// <summary>A followed operator whose id is a fixed tab's key (here the robot, id 2) keeps its tab and the list is still sent.</summary>
        [Fact]
        public void FollowedIdOfAFixedTabStillRefreshesTheChatList()
        {
            string robotId = Config.RobotID;
            try
            {
                Config.RobotID = "2";
                Properties.Settings.Default.ChatListStyle = 1;
                Config.UpdateSetting("FriendlyObjects", "2");
                Call("s167624");
                Assert.True(PageGot(s => s.StartsWith("app.refreshChatList(")), Scripts());
                string json = JSRegistry.Scripts(frm).Last(s => s.StartsWith("app.refreshChatList(")).Substring("app.refreshChatList(".Length).TrimEnd(')');
                Assert.Equal("0,1002,2,1", string.Join(",", JObject.Parse(json).Properties().Select(p => p.Name)));
            }
            finally
            {
                Config.RobotID = robotId;
            }
        }

        [Fact]
        public void FollowedOperatorsAreSavedAndTheListRefreshed()
        {
            string script = Path.Combine(cacheDir, "friendly.txt");
            File.WriteAllText(script, "frmSetFriendlyObject saveFriendlyObjects [\"1001|1003\"]\n");
            Environment.SetEnvironmentVariable("HTMLUI_PAGE_SCRIPT", script);
            Properties.Settings.Default.ChatListStyle = 0;
            // a dialog the page script fails to close is closed after 10 s, so the test fails instead of hanging
            var timer = new Timer { Interval = 10000 };
            timer.Tick += (s, e) => { timer.Stop(); Application.OpenForms.OfType<frmSetFriendlyObject>().ToList().ForEach(f => f.Close()); };
            timer.Start();
            Call("s167586");
            timer.Stop();
            Assert.Equal("1001|1003", Config.UserSetting.FriendlyObjects);
            Assert.True(PageGot(s => s.StartsWith("app.refreshChatList(") && s.Contains("\"1001\"") && s.Contains("\"1003\"")), Scripts());
        }

        /// <summary>Without a logged-in personal WeChat account the page still gets its answer, with no list.</summary>
        [Theory]
        [InlineData("s167694", "{\"s22268\":\"1000001\",\"s134416\":\"friend\"}", "s436050{\"s22268\":\"1000001\",\"s22278\":null}s702")]
        [InlineData("s167658", "1000001", "s385120{\"s22268\":\"1000001\",\"s22278\":null}s702")]
        [InlineData("s167734", "{\"s22268\":\"1000001\"}", "s435992{\"s22268\":\"1000001\"}s702")]
        public void WeChatAccountCallsWithoutAnAccountAnswerEmpty(string function, string arg, string answer)
        {
            Call(function, arg);
            Assert.True(PageGot(s => s == answer), Scripts());
        }

        [Fact]
        public void ContactSearchWithoutTextIsNotAnswered()
        {
            Call("s167694", "{\"s22268\":\"1000001\",\"s134416\":\"\"}");
            Call("s167658", "1000001");
            Assert.True(PageGot(s => s.StartsWith("s385120")), Scripts());
            Assert.DoesNotContain(JSRegistry.Scripts(frm), s => s.StartsWith("s436050"));
        }

        /// <summary>Logging in to personal WeChat asks the link again; the server stand-in has no answer for the link,
        /// so the answer is the login failure.</summary>
        [Fact]
        public void WeChatLoginAsksTheLinkAgain()
        {
            string error = null;
            OnTelsaRenLoginFailHandler failed = e => error = e;
            WeiXinApp.Instance.OnTelsaRenLoginFail += failed;
            try
            {
                Call("s167762");
                Assert.NotNull(error);
            }
            finally
            {
                WeiXinApp.Instance.OnTelsaRenLoginFail -= failed;
            }
        }

        [Theory]
        [InlineData("s167830", typeof(frmRecentChat))]
        [InlineData("s167854", typeof(frmContacts))]
        [InlineData("s167882", typeof(frmMarketing))]
        public void PanelOpensItsWindows(string function, Type window)
        {
            try
            {
                Call(function);
                Assert.True(StartTests.Pump(() => Application.OpenForms.Cast<Form>().Any(f => f.GetType() == window && f.Visible)));
            }
            finally
            {
                Application.OpenForms.Cast<Form>().Where(f => f.GetType() == window).ToList().ForEach(f => f.Close());
            }
        }
    }
}
