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
using WCClient.Forms;
using Xunit;

namespace WCClient.Tests
{
    /// <summary>
    /// The interactive window's activities, from the program's start: the main window opens the window
    /// from its menu, the page switches to an activity module and calls its page object, which asks the platform
    /// (the server stand-in) through frmInteractive.Inter_Token_HttpRequest.
    /// </summary>
    [Collection("UI")]
    public class InteractiveTests : IDisposable
    {
        private readonly StandInServer server = new StandInServer();
        private readonly string cacheDir = Path.Combine(Path.GetTempPath(), "wcc-inter-" + Guid.NewGuid().ToString("N"));
        private readonly string host;

        public InteractiveTests()
        {
            int port = server.Start(0);
            host = "127.0.0.1:" + port;
            StartTests.UseStandIn(port, cacheDir);
        }

        public void Dispose()
        {
            foreach (Form f in Application.OpenForms.OfType<frmInteractive>().ToList())
                f.Close();
            StartTests.CloseMains();
            server.Stop();
        }

        /// <summary>Starts the program, opens the interactive window from the main window's menu and loads a module as the home page does.</summary>
        private frmInteractive OpenModule(string module)
        {
            frmMain main = StartTests.StartMain(cacheDir);
            // no token kept from an earlier test: the window fetches the platform's token from the stand-in (Tools/R.aspx)
            SettingCacheManager.ResetIPlatformAccessToken();
            JSRegistry.Call(main, "jsMainTopObject.ShowInteractive");
            frmInteractive frm = null;
            Assert.True(StartTests.Pump(() => (frm = Application.OpenForms.OfType<frmInteractive>().FirstOrDefault(f => f.Visible)) != null));
            JSRegistry.Call(frm, "$REQUEST.LoadPresence", module);
            return frm;
        }

        private static string Script(Form frm, string prefix)
        {
            string found = null;
            StartTests.Pump(() => (found = JSRegistry.Scripts(frm).FirstOrDefault(s => s.StartsWith(prefix))) != null);
            Assert.True(found != null, prefix + " not run; scripts:\n" + string.Join("\n", JSRegistry.Scripts(frm)));
            return found;
        }

        [Fact]
        public void HomePageGetsTheOperatorsParametersWithThePlatformAccount()
        {
            var frm = OpenModule("home");
            Assert.Contains("js/home/activity.html", frm.Chromium.Url);

            // the home page asks the platform for its account (getToken) before handing the page its parameters
            JSRegistry.Call(frm, "$REQUEST.GetClientParameter");

            string script = Script(frm, "$REQUEST.receiveFormClient(");
            JObject parameters = JObject.Parse(script.Substring("$REQUEST.receiveFormClient(".Length).TrimEnd(';', ')'));
            Assert.Equal("kefu1", (string)parameters["operatorName"]);
            Assert.Equal(1002, (long)parameters["operatorId"]);
            Assert.Equal(JTokenType.Object, parameters["gateWayUrl"].Type);
            // the page's key "role-" + id finds the role the login cached (the stand-in's role 1, permission -1)
            Assert.Equal(PermissionHelper.GetOperatorPermissionString(-1), (string)parameters["roleid"]);
            Assert.NotEqual("", (string)parameters["roleid"]);
        }

        [Fact]
        public void TurntableActivitiesThePlatformKeepsAreListedPageByPage()
        {
            // the platform's own activity pages create the activities
            using (var web = new WebClient())
            {
                foreach (string name in new[] { "spring wheel", "summer wheel" })
                    web.UploadValues("http://" + host + "/_test/add", new NameValueCollection { { "family", "activity" }, { "name", name } });
            }
            var frm = OpenModule("turntable");
            Assert.Contains("js/turntable/activity.html", frm.Chromium.Url);

            // the page counts pages from 1: page 2 of one row each is the second activity
            JSRegistry.Call(frm, "$REQUEST.TT_updateGridData", new JObject { ["num"] = 1, ["page"] = 2, ["sort"] = "", ["username"] = "", ["tid"] = "" }.ToString());

            string script = Script(frm, "TurntableActvListCallback(");
            Assert.Contains("summer wheel", script);
            Assert.DoesNotContain("spring wheel", script);
            Assert.Contains(@"\\""total\\"":2", script);
        }

        [Fact]
        public void RedPacketPageListsThePlatformsBatchesAndOpensTheAddForm()
        {
            using (var web = new WebClient())
                web.UploadValues("http://" + host + "/_test/add", new NameValueCollection { { "family", "redgroup" }, { "name", "new year packets" } });
            var frm = OpenModule("redpack");
            Assert.Contains("js/lwred/activity.html", frm.Chromium.Url);

            string groups = JSRegistry.Call(frm, "$REQUEST.getRedGroups", "{}").StringValue;
            Assert.Equal("new year packets", (string)JObject.Parse(groups)["data"][0]["name"]);

            JSRegistry.Call(frm, "$REQUEST.openAddRedDialog", "{}");
            Assert.Contains("js/lwred/form.html", frm.Chromium.Url);
        }

        [Fact]
        public void FormPageListsThePlatformsFormBatches()
        {
            using (var web = new WebClient())
                web.UploadValues("http://" + host + "/_test/add", new NameValueCollection { { "family", "batch" }, { "name", "visitor survey" } });
            var frm = OpenModule("siteform");
            Assert.Contains("js/form/activity.html", frm.Chromium.Url);

            string batches = JSRegistry.Call(frm, "$REQUEST.getBatchList", "{}").StringValue;
            Assert.Equal("visitor survey", (string)JObject.Parse(batches)["data"][0]["name"]);
        }

        [Fact]
        public void TurntableListWithoutPlatformTokenTellsThePageItFailed()
        {
            var frm = OpenModule("turntable");
            // the server hands no token to an account it doesn't know
            SettingCacheManager.ResetIPlatformAccessToken();
            Config.AccountID = 100009;
            try
            {
                JSRegistry.Call(frm, "$REQUEST.TT_updateGridData", new JObject { ["num"] = 10, ["page"] = 1 }.ToString());

                Assert.Equal("TurntableActvListCallback('{\"success\":false}');", Script(frm, "TurntableActvListCallback("));
            }
            finally
            {
                Config.AccountID = 100001;
            }
        }
    }
}
