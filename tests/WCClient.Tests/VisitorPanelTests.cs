using System;
using System.Collections.Specialized;
using System.IO;
using System.Linq;
using System.Net;
using System.Windows.Forms;
using Net.HtmlUI;
using Newtonsoft.Json.Linq;
using ServerStandIn;
using WCClient.Code;
using WCClient.Code.Common;
using WCClient.Code.Models;
using WCClient.Forms;
using Xunit;

namespace WCClient.Tests
{
    /// <summary>
    /// The visitor panel beside the chat (tracks, session tag) and message translation, from the program's start.
    /// </summary>
    [Collection("UI")]
    public partial class VisitorPanelTests : IDisposable
    {
        private readonly StandInServer server = new StandInServer();
        private readonly string cacheDir = Path.Combine(Path.GetTempPath(), "wcc-visitor-" + Guid.NewGuid().ToString("N"));
        private readonly int port;

        public VisitorPanelTests()
        {
            port = server.Start(0);
            StartTests.UseStandIn(port, cacheDir);
            // sessions cached by earlier tests' windows carry the same stand-in session ids
            SessionCacheManager.Clear();
        }

        public void Dispose()
        {
            StartTests.CloseMains();
            if (Config.UserSetting != null)
            {
                Config.UserSetting.TranslateURL = string.Empty;
            }
            server.Stop();
        }

        /// <summary>The main window after a login played by the page script (as StartTests does).</summary>
        private frmMain StartMain()
        {
            var frm = StartTests.StartMain(cacheDir);
            Assert.True(StartTests.Pump(() => JSRegistry.Scripts(frm).Any(s => s.StartsWith("app.onlineState("))), string.Join("\n", JSRegistry.Scripts(frm)));
            return frm;
        }

        private static int ClosedPort()
        {
            var probe = new System.Net.Sockets.TcpListener(IPAddress.Loopback, 0);
            probe.Start();
            int free = ((IPEndPoint)probe.LocalEndpoint).Port;
            probe.Stop();
            return free;
        }

        /// <summary>Keeps a row in the stand-in; called before the main window starts (a blocking request on the UI
        /// thread while the window's workers Invoke onto it starves the stand-in's answering threads).</summary>
        private void Seed(string family, NameValueCollection fields)
        {
            fields["family"] = family;
            using (var web = new WebClient())
            {
                web.UploadValues("http://127.0.0.1:" + port + "/_test/add", fields);
            }
        }

        [Fact]
        public void SessionTagIsToldToPageAndSentToServer()
        {
            var frm = StartMain();
            frm.SetSessionTag(42);
            Assert.True(StartTests.Pump(() => server.Rows("cancelshortsession").Any(r => (string)r["X-UserID"] == "42")));
            Assert.True(StartTests.Pump(() => JSRegistry.Scripts(frm).Contains("frmMain.saveSessionTag(\"\")")), string.Join("\n", JSRegistry.Scripts(frm)));
        }

        private static bool Cached(string visitorid)
        {
            return SessionCacheManager.GetCacheModel<SessionItem>("visitorid = '" + visitorid + "'") != null;
        }

        [Fact]
        public void VisitorIsBlacklistedAndUnblocked()
        {
            server.Offer(new JObject { ["visitorid"] = "vBlack", ["visitorname"] = "guest" });
            var frm = StartMain();
            Assert.True(StartTests.Pump(() => Cached("vBlack")));
            // a visitor without a cached session sends nothing
            frm.AddVisitorBlack("vNobody");
            frm.AddVisitorBlack("vBlack");
            Assert.True(StartTests.Pump(() => server.Rows("block").Any(r => (string)r["visitorid"] == "vBlack" && r["expirekind"].ToString() == "1")));
            Assert.DoesNotContain(server.Rows("block"), r => (string)r["visitorid"] == "vNobody");
            frm.RemoveVisitorBlack("vBlack");
            Assert.True(StartTests.Pump(() => !server.Rows("block").Any(r => (string)r["visitorid"] == "vBlack")));
            Assert.DoesNotContain(JSRegistry.Scripts(frm), s => s.StartsWith("ShowConnectionError("));
        }

        [Fact]
        public void SessionIsEvaluatedFromPanel()
        {
            server.Offer(new JObject { ["visitorid"] = "vEval" });
            var frm = StartMain();
            Assert.True(StartTests.Pump(() => Cached("vEval")));
            long sessionid = SessionCacheManager.GetCacheModel<SessionItem>("visitorid = 'vEval'").sessionid;
            // a session the cache does not hold sends nothing
            JSRegistry.Call(frm, "jsMainRightObject.MainRightFunctionD", new JObject { ["visitorid"] = "vEval", ["sessionid"] = (sessionid + 1000).ToString(), ["evaluateid"] = 2 }.ToString());
            JSRegistry.Call(frm, "jsMainRightObject.MainRightFunctionD",
                new JObject { ["visitorid"] = "vEval", ["sessionid"] = sessionid.ToString(), ["evaluateid"] = 3, ["evaluateremark"] = "快", ["evaluate"] = "good" }.ToString());
            Assert.True(StartTests.Pump(() => JSRegistry.Scripts(frm).Any(s => s.StartsWith("SubmitEvaluate(") && s.Contains("vEval"))), string.Join("\n", JSRegistry.Scripts(frm)));
            var sent = Assert.Single(server.Rows("evaluate"));
            Assert.Equal(sessionid.ToString(), (string)sent["sessionid"]);
            Assert.Equal("3", sent["evaluateid"].ToString());
            Assert.Equal("快", Uri.UnescapeDataString((string)sent["remark"]));
        }

        [Fact]
        public void RemarkIsSavedFromPanel()
        {
            var frm = StartMain();
            JSRegistry.Call(frm, "jsMainRightObject.SaveCustomInfo",
                new JObject { ["visitorid"] = "vRemark", ["kind"] = 0, ["column"] = "remark", ["value"] = Uri.EscapeDataString("老客户 vip") }.ToString());
            Assert.True(StartTests.Pump(() => server.Rows("custominfo").Any()));
            var sent = Assert.Single(server.Rows("custominfo"));
            Assert.Equal("vRemark", (string)sent["visitorid"]);
            Assert.Equal("remark", (string)sent["column"]);
            Assert.Equal("老客户 vip", Uri.UnescapeDataString(((string)sent["value"]).Replace('+', ' ')));
            Assert.Null(sent["tagid"]);
        }

        [Fact]
        public void UnblockRefusedByServerShowsNetworkError()
        {
            server.Offer(new JObject { ["visitorid"] = "vFree" });
            var frm = StartMain();
            Assert.True(StartTests.Pump(() => Cached("vFree")));
            frm.RemoveVisitorBlack("vFree");
            Assert.True(StartTests.Pump(() => JSRegistry.Scripts(frm).Contains("ShowConnectionError('Propt_NetworkError')")), string.Join("\n", JSRegistry.Scripts(frm)));
        }

        [Fact]
        public void DialogueTextIsTranslatedOnRequest()
        {
            Seed("translation", new NameValueCollection { { "dst", "Good morning" } });
            var frm = StartMain();
            Config.UserSetting.TranslateURL = "http://127.0.0.1:" + port + "/translate";
            JSRegistry.Call(frm, "jsMainDialogueObject.TranslateText", "早上好", "auto", "en");
            Assert.True(StartTests.Pump(() => JSRegistry.Scripts(frm).Any(s => s.StartsWith("setTrslate(") && s.Contains("Good morning"))), string.Join("\n", JSRegistry.Scripts(frm)));
        }

        [Theory]
        [InlineData("no-setting")]
        [InlineData("no-answer")]
        [InlineData("unreachable")]
        public void TranslationFailureIsReportedAndNothingShown(string failure)
        {
            var frm = StartMain();
            // "unreachable": a port nobody listens on (the main window keeps its server)
            Config.UserSetting.TranslateURL = failure == "no-setting" ? string.Empty
                : "http://127.0.0.1:" + (failure == "unreachable" ? ClosedPort() : port) + "/translate";
            JSRegistry.Call(frm, "jsMainDialogueObject.TranslateText", "早上好", "auto", "en");
            Assert.True(StartTests.Pump(() => JSRegistry.Scripts(frm).Any(s => s.Contains("alert("))), string.Join("\n", JSRegistry.Scripts(frm)));
            Assert.DoesNotContain(JSRegistry.Scripts(frm), s => s.StartsWith("setTrslate("));
        }

        [Fact]
        public void TracksOfSessionAreShownInOrderWithLastTicks()
        {
            long sessionid = DateTime.Now.Ticks;
            foreach (long ticks in new long[] { 30, 10, 20 })
            {
                Assert.True(TrackCacheManager.AddCacheModel(new TmpTrackItem { sessionid = sessionid, trackid = "t" + ticks, pageurl = "http://site/p" + ticks, ticks = ticks }));
            }
            long maxticks = 15;
            var tracks = TrackCacheManager.GetDisplayTracks("sessionid=" + sessionid + " AND ticks>" + maxticks, ref maxticks);
            Assert.Equal(new[] { "t20", "t30" }, tracks.Select(t => t.trackid).ToArray());
            Assert.Equal(30, maxticks);
            Assert.Equal(30, TrackCacheManager.GetMaxTicks<TmpTrackItem>("sessionid=" + sessionid));

            // nothing newer, or a filter the cache cannot read: no tracks, ticks kept
            Assert.Empty(TrackCacheManager.GetDisplayTracks("sessionid=" + sessionid + " AND ticks>" + maxticks, ref maxticks));
            Assert.Empty(TrackCacheManager.GetDisplayTracks("nosuchcolumn=1", ref maxticks));
            Assert.Equal(30, maxticks);

            Assert.True(TrackCacheManager.RemoveCacheModel<TmpTrackItem>("sessionid=" + sessionid));
            Assert.Empty(TrackCacheManager.GetCacheList<TmpTrackItem>("sessionid=" + sessionid));
            Assert.False(TrackCacheManager.RemoveCacheModel<TmpTrackItem>("sessionid=" + sessionid));
        }
    }
}
