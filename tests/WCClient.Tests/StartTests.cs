using System;
using System.IO;
using System.Linq;
using System.Reflection;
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
    /// The program's start: login against the server stand-in through the private-host setting.
    /// </summary>
    [Collection("UI")]
    public class StartTests : IDisposable
    {
        private readonly StandInServer server = new StandInServer();
        private readonly string cacheDir = Path.Combine(Path.GetTempPath(), "wcc-start-" + Guid.NewGuid().ToString("N"));

        public StartTests()
        {
            int port = server.Start(0);
            UseStandIn(port, cacheDir);
        }

        public void Dispose()
        {
            CloseMains();
            server.Stop();
        }

        /// <summary>
        /// Points the program at a stand-in server and a cache folder, as the settings file beside it would; the
        /// first-run guide is a modal window no page script closes, so it is off.
        /// </summary>
        internal static void UseStandIn(int port, string cacheDir)
        {
            Properties.Settings.Default.PrivateHost = "127.0.0.1:" + port;
            Properties.Settings.Default.CacheFolder = cacheDir;
            Properties.Settings.Default.ShowGuidePage = false;
        }

        /// <summary>
        /// Lines of today's program log that contain the text. The log is read sharing it for writing, so the program's
        /// own log writes (which give up on a sharing violation) aren't lost while a test waits on it.
        /// </summary>
        internal static int LoggedLines(string text)
        {
            string file = Path.Combine(WCClient.Code.Common.LogHelper.LogDir, DateTime.Now.ToString("yyyy-MM-dd") + ".log");
            if (!File.Exists(file)) return 0;
            using (var reader = new StreamReader(new FileStream(file, FileMode.Open, FileAccess.Read, FileShare.ReadWrite)))
            {
                return reader.ReadToEnd().Split('\n').Count(l => l.Contains(text));
            }
        }

        /// <summary>
        /// Answers the next save-file dialog (Mono's managed dialog) with the given path, as a user
        /// typing a file name and pressing Save.
        /// </summary>
        internal static void AnswerSaveDialog(string path)
        {
            System.Windows.Forms.Timer timer = new System.Windows.Forms.Timer { Interval = 100 };
            timer.Tick += (s, e) =>
            {
                foreach (Form f in Application.OpenForms)
                {
                    FieldInfo ownerField = f.GetType().GetField("owner", BindingFlags.NonPublic | BindingFlags.Instance);
                    FileDialog dialog = ownerField == null ? null : ownerField.GetValue(f) as FileDialog;
                    if (dialog == null)
                    {
                        continue;
                    }
                    timer.Stop();
                    ComboBox name = (ComboBox)typeof(FileDialog).GetField("fileNameComboBox", BindingFlags.NonPublic | BindingFlags.Instance).GetValue(dialog);
                    Button save = (Button)typeof(FileDialog).GetField("openSaveButton", BindingFlags.NonPublic | BindingFlags.Instance).GetValue(dialog);
                    name.Text = path;
                    save.PerformClick();
                    return;
                }
            };
            timer.Start();
        }

        /// <summary>Closes the main windows a test opened, as the operator would (logout); a main window left open
        /// would meet the stopped server and show its error box to later tests.</summary>
        internal static void CloseMains()
        {
            foreach (var frm in Application.OpenForms.OfType<frmMain>().ToList())
            {
                Config.UserSetting.CloseDotExit = false;
                frm.Close();
                Pump(() => frm.IsDisposed);
            }
        }

        internal static bool Pump(Func<bool> until, int timeoutMs = 15000)
        {
            DateTime end = DateTime.Now.AddMilliseconds(timeoutMs);
            while (!until() && DateTime.Now < end)
            {
                Application.DoEvents();
                System.Threading.Thread.Sleep(10);
            }
            return until();
        }

        private static frmLogin LoginWith(string operatorName, string password, long accountId = 100001)
        {
            var frm = new frmLogin();
            frm.Show();
            Application.DoEvents();
            JSRegistry.Call(frm, "login", new JObject
            {
                ["AccountID"] = accountId,
                ["OperatorName"] = operatorName,
                ["Password"] = password,
                ["LoginStatus"] = 1
            });
            return frm;
        }

        /// <summary>The program's start as Program.Main runs it: the main window's constructor, with a page script that
        /// logs in on the login page.</summary>
        internal static frmMain StartMain(string cacheDir)
        {
            string script = Path.Combine(cacheDir, "pagescript.txt");
            Directory.CreateDirectory(cacheDir);
            File.WriteAllText(script, "frmLogin login [{\"AccountID\":100001,\"OperatorName\":\"kefu1\",\"Password\":\"123456\",\"LoginStatus\":1}]\n");
            Environment.SetEnvironmentVariable("HTMLUI_PAGE_SCRIPT", script);
            try
            {
                var frm = new frmMain();
                Assert.False(frm.SysShutDown);
                frm.Show();
                Application.DoEvents();
                return frm;
            }
            finally
            {
                Environment.SetEnvironmentVariable("HTMLUI_PAGE_SCRIPT", null);
            }
        }

        private frmMain StartMain()
        {
            return StartMain(cacheDir);
        }

        [Fact]
        public void LoginOpensMainWindow()
        {
            var frm = StartMain();
            Assert.True(Pump(() => JSRegistry.Scripts(frm).Any(s => s.StartsWith("app.onlineState("))), string.Join("\n", JSRegistry.Scripts(frm)));
            Assert.NotNull(JSRegistry.Find("frmMain"));
        }

        [Fact]
        public void QuickRepliesKeptOnTheServerLandInTheReplyDatabaseAndReachThePage()
        {
            // a shared reply and one of kefu1 (1002), kept on the server before the program starts
            using (var web = new System.Net.WebClient())
            {
                foreach (long owner in new[] { 0L, 1002L })
                    web.UploadValues("http://127.0.0.1:" + server.Port + "/_test/add", new System.Collections.Specialized.NameValueCollection
                    {
                        { "family", "reply" }, { "ownerid", owner.ToString() }, { "title", "t" + owner }, { "content", "reply of " + owner }
                    });
            }
            var frm = StartMain();
            Assert.True(Pump(() => JSRegistry.Scripts(frm).Any(s => s.StartsWith("receiveReply(") && s.Contains("reply of 1002"))), string.Join("\n", JSRegistry.Scripts(frm)));
            Assert.Equal("reply of 0", new WCClient.Code.Data.ReplyData().GetReplyItemList(0).Single().content);
            Assert.Equal("reply of 1002", new WCClient.Code.Data.ReplyData().GetReplyItemList(1002).Single().content);
        }

        [Fact]
        public void StatusChangeReachesServer()
        {
            var frm = StartMain();
            frm.ChangeStatus(EnumOperatorStatus.busy);
            Assert.True(Pump(() => server.Rows("status").Any(r => (int)r["status"] == (int)EnumOperatorStatus.busy)));
            Assert.True(Pump(() => Config.LoginStatus == (int)EnumOperatorStatus.busy));
        }

        [Fact]
        public void ClosingMainWindowLogsOut()
        {
            var frm = StartMain();
            Config.UserSetting.CloseDotExit = false;
            frm.Close();
            Assert.True(Pump(() => server.Rows("logout").Count > 0));
            Assert.True(frm.SysShutDown);
            Assert.True(Pump(() => frm.IsDisposed));
        }

        [Fact]
        public void LoginWithAccountFromFileSucceeds()
        {
            var frm = LoginWith("kefu1", "123456");
            Assert.True(Pump(() => frm.DialogResult == DialogResult.OK), string.Join("\n", JSRegistry.Scripts(frm)));
            Assert.Equal("kefu1", Config.OperatorName);
            Assert.Contains("127.0.0.1", Config.ServerURL);
            frm.Close();
        }

        [Fact]
        public void DeleteAccountRemovesItsCachedLogin()
        {
            var frm = LoginWith("kefu1", "123456");
            Assert.True(Pump(() => frm.DialogResult == DialogResult.OK));
            string dir = Path.Combine(Config.CacheDir, "100001");
            Assert.True(Directory.Exists(dir));
            JSRegistry.Call(frm, "deleteAccount", 100001);
            Assert.True(Pump(() => !Directory.Exists(dir)));
            frm.Close();
        }

        [Theory]
        [InlineData("kefu2", "wrong", 100001, "password-error")]
        [InlineData("expired", "123456", 100002, "expired")]
        [InlineData("oldver", "123456", 100002, "version-expired")]
        [InlineData("stopped", "123456", 100002, "service-stopped")]
        [InlineData("kefu1", "123456", 100001, "network-error")]
        public void RefusedLoginShowsLoginFailedAndStaysOnLogin(string operatorName, string password, long accountId, string code)
        {
            if (code == "network-error")
                server.Stop();
            var frm = LoginWith(operatorName, password, accountId);
            Assert.True(Pump(() => JSRegistry.Scripts(frm).Any(s => s.StartsWith("LoginFailed("))), string.Join("\n", JSRegistry.Scripts(frm)));
            Assert.Contains(JSRegistry.Scripts(frm), s => s.Contains("\"" + code + "\""));
            Assert.NotEqual(DialogResult.OK, frm.DialogResult);
            frm.Close();
        }

        // A login answer the client cannot read (a plain page instead of the packed answer) ends
        // the attempt with LoginFailed, so the login page does not wait forever.
        [Fact]
        public void UnreadableLoginAnswerShowsLoginFailed()
        {
            var probe = new System.Net.Sockets.TcpListener(System.Net.IPAddress.Loopback, 0);
            probe.Start();
            int port = ((System.Net.IPEndPoint)probe.LocalEndpoint).Port;
            probe.Stop();
            var listener = new System.Net.HttpListener();
            listener.Prefixes.Add("http://127.0.0.1:" + port + "/");
            listener.Start();
            new System.Threading.Thread(() =>
            {
                try
                {
                    while (listener.IsListening)
                    {
                        var context = listener.GetContext();
                        byte[] page = System.Text.Encoding.UTF8.GetBytes("<html>Service Unavailable</html>");
                        context.Response.OutputStream.Write(page, 0, page.Length);
                        context.Response.Close();
                    }
                }
                catch (Exception)
                {
                }
            }) { IsBackground = true }.Start();
            try
            {
                UseStandIn(port, cacheDir);
                var frm = LoginWith("kefu1", "123456");
                Assert.True(Pump(() => JSRegistry.Scripts(frm).Any(s => s.StartsWith("LoginFailed("))), string.Join("\n", JSRegistry.Scripts(frm)));
                Assert.NotEqual(DialogResult.OK, frm.DialogResult);
                frm.Close();
            }
            finally
            {
                listener.Close();
            }
        }
    }
}
