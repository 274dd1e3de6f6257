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
using WCClient.Forms;
using WCClient.Properties;
using Xunit;

namespace WCClient.Tests
{
    /// <summary>
    /// The windows the main window opens, driven through their own classes.
    /// </summary>
    [Collection("UI")]
    public class WindowsTests : IDisposable
    {
        private readonly string dir = Path.Combine(Path.GetTempPath(), "wcc-windows-" + Guid.NewGuid().ToString("N"));

        public WindowsTests()
        {
            Directory.CreateDirectory(dir);
        }

        public void Dispose()
        {
            try
            {
                Directory.Delete(dir, true);
            }
            catch (IOException)
            {
            }
        }

        private static T FindControl<T>(Control parent) where T : Control
        {
            foreach (Control c in parent.Controls)
            {
                if (c is T found)
                    return found;
                T inner = FindControl<T>(c);
                if (inner != null)
                    return inner;
            }
            return null;
        }

        private static System.Collections.Generic.IEnumerable<Control> AllControls(Control parent)
        {
            foreach (Control c in parent.Controls)
            {
                yield return c;
                foreach (Control inner in AllControls(c))
                    yield return inner;
            }
        }

        [Fact]
        public void PictureIsOpenedRotatedLeftAndSaved()
        {
            string file = Path.Combine(dir, "wide.png");
            using (var bmp = new Bitmap(40, 20))
                bmp.Save(file, System.Drawing.Imaging.ImageFormat.Png);
            string saved = Path.Combine(dir, "saved.jpg");

            var viewer = new frmPictureViewer();
            try
            {
                viewer.ShowLocalPicture(file);
                Application.DoEvents();
                PictureBox box = FindControl<PictureBox>(viewer);
                Assert.Equal(new Size(40, 20), box.Image.Size);

                // The context menu of the picture: save, rotate left, separator, rotate right.
                ToolStripItem[] items = box.ContextMenuStrip.Items.Cast<ToolStripItem>().ToArray();
                items[1].PerformClick();
                Assert.Equal(new Size(20, 40), box.Image.Size);

                // The save dialog is modal: the file name is typed into it once it is open.
                // If it is still open 5 s later it is closed, so the test fails instead of hanging.
                int ticks = 0;
                bool typed = false;
                var timer = new Timer { Interval = 500 };
                timer.Tick += (s, e) =>
                {
                    ticks++;
                    Form dialog = Application.OpenForms.Cast<Form>().FirstOrDefault(f => f != viewer && f.Visible);
                    if (!typed && dialog != null)
                    {
                        typed = true;
                        ComboBox name = AllControls(dialog).OfType<ComboBox>().First(c => c.DropDownStyle == ComboBoxStyle.DropDown && c.GetType() == typeof(ComboBox));
                        name.Text = saved;
                        AllControls(dialog).OfType<Button>().First(b => b.Text.IndexOf("Save", StringComparison.OrdinalIgnoreCase) >= 0).PerformClick();
                    }
                    else if (ticks > 10)
                    {
                        timer.Stop();
                        foreach (Form f in Application.OpenForms.Cast<Form>().Where(f => f != viewer).ToList())
                            f.Close();
                    }
                };
                timer.Start();
                items[0].PerformClick();
                timer.Dispose();

                Assert.True(File.Exists(saved));
                using (var img = Image.FromFile(saved))
                    Assert.Equal(new Size(20, 40), img.Size);
            }
            finally
            {
                viewer.Dispose();
            }
        }

        [Fact]
        public void MarketingPageEventListsTasksFromTheServer()
        {
            var server = new StandInServer();
            int port = server.Start(0);
            string oldUrl = Config.ServerURL;
            Config.ServerURL = "http://127.0.0.1:" + port + "/";
            var frm = new frmMarketing();
            try
            {
                using (var web = new System.Net.WebClient())
                    web.UploadValues(Config.ServerURL + "_test/add", new System.Collections.Specialized.NameValueCollection { { "family", "task" }, { "name", "t1" } });
                frm.Show();
                Application.DoEvents();

                // The page's event to C#: a server command, its data and no file.
                string reply = JSRegistry.Call(frm, "CSharpEvent", "get_tasks", "{}", "").StringValue;

                JObject result = JObject.Parse(reply);
                Assert.True((bool)result["success"]);
                Assert.Contains(result["rows"], r => (string)r["name"] == "t1");
            }
            finally
            {
                frm.Close();
                Config.ServerURL = oldUrl;
                server.Stop();
            }
        }

        // The marketing page's start config: the server's domain and the avatar upload address of
        // the signed-in account.
        [Fact]
        public void MarketingPageGetsServerDomainAndAvatarUrl()
        {
            string oldWeb = Config.WebURL, oldServer = Config.ServerURL;
            long oldAccount = Config.AccountID;
            var oldSetting = Config.UserSetting;
            Config.WebURL = "http://web.example.com/wc/";
            Config.ServerURL = "http://127.0.0.1:1/";
            Config.AccountID = 123456;
            Config.UserSetting = oldSetting ?? new WCClient.Code.Models.SettingItem();
            var frm = new frmMarketing();
            try
            {
                frm.Show();
                Application.DoEvents();
                string script = JSRegistry.Scripts(frm).Last(s => s.StartsWith("initConfig("));
                JObject config = JObject.Parse(script.Substring("initConfig(".Length, script.Length - "initConfig(".Length - 1));
                Assert.Equal("web.example.com", (string)config["serverProvider"]);
                Assert.Equal("http://127.0.0.1:1/upload/upload.php?accountid=123456", (string)config["avatarURL"]);
            }
            finally
            {
                frm.Close();
                Config.WebURL = oldWeb;
                Config.ServerURL = oldServer;
                Config.AccountID = oldAccount;
                Config.UserSetting = oldSetting;
            }
        }

        [Fact]
        public void NotificationIsListedAndMarkedRead()
        {
            var server = new StandInServer();
            int port = server.Start(0);
            string oldUrl = Config.ServerURL;
            Config.ServerURL = "http://127.0.0.1:" + port + "/";
            var frm = new frmNews();
            try
            {
                frm.Show();
                Application.DoEvents();
                // A "notify" row as the message centre would hold it.
                new System.Net.WebClient().UploadValues(Config.ServerURL + "_test/add",
                    new System.Collections.Specialized.NameValueCollection { { "family", "notify" }, { "read", "0" }, { "title", "n1" } });
                string id = server.Rows("notify").Single()["id"].ToString();

                JSRegistry.Call(frm, "jsNewsObject.notify_statistics", new JObject { ["read"] = -1, ["type"] = 3, ["txt"] = "" }.ToString());
                Assert.True(StartTests.Pump(() => JSRegistry.Scripts(frm).Any(s => s.StartsWith("update_notify_count("))), string.Join("\n", JSRegistry.Scripts(frm)));
                Assert.Contains(JSRegistry.Scripts(frm), s => s.StartsWith("update_notify_count(") && s.Contains("\"read\":0"));

                JSRegistry.Call(frm, "jsNewsObject.read_notify", new JObject { ["id"] = id }.ToString());
                Assert.True(StartTests.Pump(() => (int)server.Rows("notify").Single()["read"] == 1));
            }
            finally
            {
                frm.Close();
                Config.ServerURL = oldUrl;
                server.Stop();
            }
        }

        [Fact]
        public void NotificationRangeOverNinetyDaysIsRefusedWithATip()
        {
            var frm = new frmNews();
            try
            {
                frm.Show();
                Application.DoEvents();
                // A chosen range (type 0) of 100 days: the page is told, nothing is asked of the server.
                JSRegistry.Call(frm, "jsNewsObject.notify_statistics", new JObject { ["read"] = -1, ["type"] = 0, ["begin"] = "2026-01-01", ["end"] = "2026-04-11", ["txt"] = "" }.ToString());

                Assert.True(StartTests.Pump(() => JSRegistry.Scripts(frm).Any(s => s.StartsWith("message("))));
                Assert.Contains(JSRegistry.Scripts(frm), s => s == "message('" + QueryTips.DateRangeTooLong() + "')");
                Assert.DoesNotContain(JSRegistry.Scripts(frm), s => s.StartsWith("update_notify_count("));
            }
            finally
            {
                frm.Close();
            }
        }

        /// <summary>
        /// The program's start as Program.Main runs it: the main window, logged in by the page script on the login page.
        /// </summary>
        private frmMain StartMain(StandInServer server, bool showGuide)
        {
            Settings.Default.PrivateHost = "127.0.0.1:" + server.Start(0);
            // the logged-in program keeps using its cache folder after the test: it is not deleted
            Settings.Default.CacheFolder = Path.Combine(Path.GetTempPath(), "wcc-windows-cache-" + Guid.NewGuid().ToString("N"));
            Settings.Default.ShowGuidePage = showGuide;
            return StartTests.StartMain(dir);
        }

        private static void CloseMain(frmMain main, StandInServer server)
        {
            if (main != null)
            {
                Config.UserSetting.CloseDotExit = false;
                main.Close();
                StartTests.Pump(() => main.IsDisposed);
            }
            server.Stop();
            Settings.Default.ShowGuidePage = false;
        }

        /// <summary>
        /// From the program's start: the main window opens each window from its menu handler (the page's
        /// jsMainTopObject) or from the frmMain method the menu calls.
        /// </summary>
        [Theory]
        [InlineData("jsMainTopObject.ShowHistory", typeof(frmHistory))]
        [InlineData("jsMainTopObject.ShowReport", typeof(frmReport))]
        [InlineData("jsMainTopObject.ShowHelp", typeof(frmHelp))]
        [InlineData("jsMainTopObject.ShowCloudTask", typeof(frmCloudTask))]
        [InlineData("jsMainTopObject.ShowInteractive", typeof(frmInteractive))]
        [InlineData("ShowContacts", typeof(frmContacts))]
        [InlineData("ShowRecentChat", typeof(frmRecentChat))]
        [InlineData("ShowNews", typeof(frmNews))]
        [InlineData("ShowMarketTasks", typeof(frmMarketing))]
        [InlineData("ShowPersonalSetting", typeof(frmPersonalSetting))]
        [InlineData("ShowAbout", typeof(frmAbout))]
        public void MainWindowMenuOpensWindow(string menu, Type window)
        {
            var server = new StandInServer();
            frmMain main = null;
            try
            {
                main = StartMain(server, false);

                if (menu.StartsWith("jsMainTopObject."))
                    JSRegistry.Call(main, menu);
                else
                    typeof(frmMain).GetMethod(menu).Invoke(main, null);

                Assert.True(StartTests.Pump(() => Application.OpenForms.Cast<Form>().Any(f => f.GetType() == window && f.Visible)));
            }
            finally
            {
                foreach (Form f in Application.OpenForms.Cast<Form>().Where(f => f.GetType() == window).ToList())
                    f.Close();
                CloseMain(main, server);
            }
        }

        [Fact]
        public void FirstStartShowsTheGuidePageUntilItIsClosed()
        {
            var server = new StandInServer();
            frmMain main = null;
            // The guide is modal: it is closed from a timer once it is open (or after 10 s, so the test fails instead of hanging).
            bool seen = false;
            int ticks = 0;
            var timer = new Timer { Interval = 200 };
            timer.Tick += (s, e) =>
            {
                Form guide = Application.OpenForms.OfType<frmGuidePage>().FirstOrDefault(f => f.Visible);
                seen |= guide != null;
                if (guide != null || ++ticks > 50)
                {
                    timer.Stop();
                    guide?.Close();
                }
            };
            timer.Start();
            try
            {
                main = StartMain(server, true);
                Assert.True(StartTests.Pump(() => seen));
            }
            finally
            {
                timer.Dispose();
                CloseMain(main, server);
            }
        }

        [Fact]
        public void ProxySettingIsSavedAndReadBackAfterRestart()
        {
            string oldFile = SettingsFileProvider.FilePath;
            string oldAddress = Settings.Default.ProxyAddress;
            int oldPort = Settings.Default.ProxyPort, oldUse = Settings.Default.UseProxy;
            SettingsFileProvider.FilePath = Path.Combine(dir, "WCClient.settings.xml");
            var frm = new frmPersonalSetting();
            try
            {
                frm.Show();
                Application.DoEvents();
                // UseProxy 0 keeps requests of later tests off the proxy.
                JSRegistry.Call(frm, "SetProxy", new JObject
                {
                    ["UseProxy"] = 0, ["ProxyAddress"] = "10.0.0.8", ["ProxyPort"] = 8080,
                    ["ProxyUsername"] = "u1", ["ProxyPassword"] = "p1"
                }.ToString());
                Assert.True(StartTests.Pump(() => JSRegistry.Scripts(frm).Any(s => s.StartsWith("CallbackSaveSetting("))));

                var reread = new Settings();
                Assert.Equal("10.0.0.8", reread.ProxyAddress);
                Assert.Equal(8080, reread.ProxyPort);
                Assert.Equal("u1", reread.ProxyUsername);
            }
            finally
            {
                frm.Close();
                Settings.Default.ProxyAddress = oldAddress;
                Settings.Default.ProxyPort = oldPort;
                Settings.Default.UseProxy = oldUse;
                SettingsFileProvider.FilePath = oldFile;
            }
        }

        /// <summary>
        /// The message-list timeout the page saves: above 2880 it is saved as 720, else as given.
        /// </summary>
        [Theory]
        [InlineData(3000, 720)]
        [InlineData(2880, 2880)]
        public void ChatListTimeoutIsSavedWithItsUpperRule(int given, int saved)
        {
            string oldFile = SettingsFileProvider.FilePath;
            int oldTimeout = Settings.Default.ChatListTimeout;
            SettingsFileProvider.FilePath = Path.Combine(dir, "WCClient.settings.xml");
            var frm = new frmPersonalSetting();
            try
            {
                frm.Show();
                Application.DoEvents();
                JSRegistry.Call(frm, "SaveExeclipMessage", new JObject { ["paramname"] = "ChatListTimeout", ["val"] = given }.ToString());

                Assert.Contains(JSRegistry.Scripts(frm), s => s.StartsWith("CallbackSaveSetting("));
                Assert.Equal(saved, new Settings().ChatListTimeout);
            }
            finally
            {
                frm.Close();
                Settings.Default.ChatListTimeout = oldTimeout;
                SettingsFileProvider.FilePath = oldFile;
            }
        }

        [Fact]
        public void InteractiveHomeSendsClientParametersAndOpensAnActivityModule()
        {
            string oldHost = Config.IPlatformHost;
            // No platform host: no token is fetched and the page gets the client parameters.
            Config.IPlatformHost = "";
            var frm = new frmInteractive();
            try
            {
                frm.Show();
                Application.DoEvents();

                JSRegistry.Call(frm, "$REQUEST.GetClientParameter");
                Assert.True(StartTests.Pump(() => JSRegistry.Scripts(frm).Any(s => s.StartsWith("$REQUEST.receiveFormClient("))), string.Join("\n", JSRegistry.Scripts(frm)));
                Assert.Contains(JSRegistry.Scripts(frm), s => s.StartsWith("$REQUEST.receiveFormClient(") && s.Contains("\"accountId\":" + Config.AccountID));

                JSRegistry.Call(frm, "$REQUEST.LoadPresence", "redpack");
                Assert.Contains("js/lwred/activity.html", frm.Chromium.Url);
                Assert.False(JSRegistry.Has(frm, "$REQUEST.LoadPresence"));
            }
            finally
            {
                frm.Close();
                Config.IPlatformHost = oldHost;
            }
        }
        /// <summary>
        /// From the program's start: the recent-chat window (frmMain.ShowRecentChat) lists the recent chats the server
        /// keeps and exports one to an Excel file. The page's keys and the list's frame and call are hidden-string
        /// tokens, as the object reads and writes them.
        /// </summary>
        [Fact]
        public void RecentChatsAreListedAndOneExported()
        {
            var server = new StandInServer();
            frmMain main = null;
            try
            {
                main = StartMain(server, false);
                using (var web = new System.Net.WebClient())
                {
                    foreach (string name in new[] { "n1", "n2" })
                        web.UploadValues("http://127.0.0.1:" + server.Port + "/_test/add", new System.Collections.Specialized.NameValueCollection { { "family", "recentchat" }, { "visitorname", name } });
                }
                main.ShowRecentChat();
                frmRecentChat frm = null;
                Assert.True(StartTests.Pump(() => (frm = Application.OpenForms.OfType<frmRecentChat>().FirstOrDefault(f => f.Visible)) != null));

                // page 1, one chat a page
                JSRegistry.Call(frm, "jsRecentChatOperationObject.SearchFriend", new JObject { ["s117090"] = 1, ["s37488"] = 1 }.ToString());
                Assert.True(StartTests.Pump(() => JSRegistry.Scripts(frm).Any(s => s.StartsWith("s420238"))), string.Join("\n", JSRegistry.Scripts(frm)));
                string script = JSRegistry.Scripts(frm).Last(s => s.StartsWith("s420238"));
                JObject page = JObject.Parse(script.Substring("s420238".Length, script.Length - "s420238".Length - "s702".Length));
                Assert.Equal(2, (int)page["s187812"]);
                Assert.Equal(2, (int)page["s390020"]);
                JArray rows = (JArray)page["s69438"];
                Assert.Equal("n2", (string)rows.Single()["visitorname"]);

                string file = Path.Combine(dir, "recent.xls");
                Assert.Equal(file, JSRegistry.Call(frm, "jsRecentChatOperationObject.ExportSqliteToExcel", rows.ToString(), file).StringValue);
                using (FileStream fs = File.OpenRead(file))
                {
                    NPOI.SS.UserModel.ISheet sheet = new NPOI.HSSF.UserModel.HSSFWorkbook(fs).GetSheetAt(0);
                    Assert.Equal(1, sheet.LastRowNum);
                    Assert.Contains(sheet.GetRow(1).Cells, c => c.ToString() == "n2");
                }
                // a file that can't be written: nothing is saved and the page gets no file name
                string unwritable = Path.Combine(dir, "no-such-folder", "recent.xls");
                Assert.Equal("", JSRegistry.Call(frm, "jsRecentChatOperationObject.ExportSqliteToExcel", rows.ToString(), unwritable).StringValue);
                Assert.False(File.Exists(unwritable));
            }
            finally
            {
                foreach (Form f in Application.OpenForms.OfType<frmRecentChat>().ToList())
                    f.Close();
                CloseMain(main, server);
            }
        }

        /// <summary>
        /// From the program's start: the cloud-task window (jsMainTopObject.ShowCloudTask) adds a task, lists it and
        /// deletes it through the server.
        /// </summary>
        [Fact]
        public void CloudTaskIsAddedListedAndDeleted()
        {
            var server = new StandInServer();
            frmMain main = null;
            try
            {
                main = StartMain(server, false);
                JSRegistry.Call(main, "jsMainTopObject.ShowCloudTask");
                frmCloudTask frm = null;
                Assert.True(StartTests.Pump(() => (frm = Application.OpenForms.OfType<frmCloudTask>().FirstOrDefault(f => f.Visible)) != null));

                JSRegistry.Call(frm, "jsMPCloudTaskObject.addTask", new JObject { ["appid"] = "a1", ["openid"] = "o1", ["title"] = "t1" }.ToString());
                Assert.True(StartTests.Pump(() => JSRegistry.Scripts(frm).Any(s => s.StartsWith("MpCloudTask_AddTaskFinish("))), string.Join("\n", JSRegistry.Scripts(frm)));
                long id = (long)server.Rows("task").Single()["id"];

                JSRegistry.Call(frm, "jsMPCloudTaskObject.getTaskList", new JObject { ["appid"] = "a1", ["openid"] = "o1", ["apptype"] = 1, ["kind"] = 2 }.ToString());
                Assert.True(StartTests.Pump(() => JSRegistry.Scripts(frm).Any(s => s.StartsWith("MpCloudTask_GetTaskListFinish("))), string.Join("\n", JSRegistry.Scripts(frm)));
                string list = JSRegistry.Scripts(frm).Last(s => s.StartsWith("MpCloudTask_GetTaskListFinish("));
                JObject task = (JObject)JArray.Parse(list.Substring("MpCloudTask_GetTaskListFinish(".Length).TrimEnd(')')).Single();
                Assert.Equal(id, (long)task["id"]);
                Assert.Equal("t1", (string)JObject.Parse((string)task["ConfigModel"])["title"]);

                JSRegistry.Call(frm, "jsMPCloudTaskObject.delTask", new JObject { ["id"] = id }.ToString());
                Assert.True(StartTests.Pump(() => JSRegistry.Scripts(frm).Any(s => s.StartsWith("MpCloudTask_DelTaskFinish("))));
                Assert.Empty(server.Rows("task"));
            }
            finally
            {
                foreach (Form f in Application.OpenForms.OfType<frmCloudTask>().ToList())
                    f.Close();
                CloseMain(main, server);
            }
        }
    }
}
