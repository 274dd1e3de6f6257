using System;
using System.Drawing;
using System.IO;
using System.Linq;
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
    /// The windows the main window opens (issue 14), driven through their own classes.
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
    }
}
