using System;
using System.Drawing;
using System.IO;
using System.Linq;
using System.Reflection;
using System.Windows.Forms;
using Net.HtmlUI;
using Newtonsoft.Json;
using WCClient.Code;
using WCClient.Controls.CaptureImage;
using WCClient.Forms;
using Xunit;

namespace WCClient.Tests
{
    // The screenshot hotkey opens the capture tool over the desktop; the area the operator selects is saved
    // as a png in the image cache and its path handed to the chat page.
    public partial class VisitorPanelTests
    {
        /// <summary>The screenshot hotkey's message into the main window; while the capture tool is open (modal), the
        /// operator's steps run on it.</summary>
        private static void PressScreenShotKey(frmMain frm, Action<CaptureImageTool> user)
        {
            Exception failed = null;
            var timer = new System.Windows.Forms.Timer { Interval = 50 };
            timer.Tick += (s, e) =>
            {
                CaptureImageTool tool = Application.OpenForms.OfType<CaptureImageTool>().FirstOrDefault();
                if (tool != null && tool.Visible)
                {
                    timer.Stop();
                    try
                    {
                        user(tool);
                    }
                    catch (Exception ex)
                    {
                        // a failed step must not leave the modal tool open over the later tests
                        failed = ex;
                        tool.DialogResult = DialogResult.Abort;
                    }
                }
            };
            timer.Start();
            Message hotkey = Message.Create(frm.Handle, 0x0312, (IntPtr)0x0C01, IntPtr.Zero);
            typeof(frmMain).GetMethod("WndProc", BindingFlags.NonPublic | BindingFlags.Instance).Invoke(frm, new object[] { hotkey });
            timer.Dispose();
            Assert.Null(failed);
        }

        private static void Mouse(CaptureImageTool tool, string on, MouseButtons button, int x, int y)
        {
            typeof(CaptureImageTool).GetMethod(on, BindingFlags.NonPublic | BindingFlags.Instance, null, new[] { typeof(MouseEventArgs) }, null)
                .Invoke(tool, new object[] { new MouseEventArgs(button, on == "OnMouseDoubleClick" ? 2 : 1, x, y, 0) });
            // the repaint between the user's steps
            tool.Update();
        }

        private static void Drag(CaptureImageTool tool, int x1, int y1, int x2, int y2)
        {
            Mouse(tool, "OnMouseDown", MouseButtons.Left, x1, y1);
            Mouse(tool, "OnMouseMove", MouseButtons.Left, x2, y2);
            Mouse(tool, "OnMouseUp", MouseButtons.Left, x2, y2);
        }

        private static void ClickTool(CaptureImageTool tool, string button)
        {
            ((Button)tool.Controls.Find(button, true).Single()).PerformClick();
        }

        private static string[] ScreenShots()
        {
            return Directory.GetFiles(Config.CacheImageDir, "*.png");
        }

        [Theory]
        [InlineData(100, 50, 300, 130)]
        // dragged up-left: the same area
        [InlineData(300, 130, 100, 50)]
        public void ScreenShotOfAreaIsSavedAndHandedToPage(int x1, int y1, int x2, int y2)
        {
            var frm = StartMain();
            PressScreenShotKey(frm, tool =>
            {
                Drag(tool, x1, y1, x2, y2);
                Mouse(tool, "OnMouseDoubleClick", MouseButtons.Left, 150, 80);
            });
            string png = Assert.Single(ScreenShots());
            using (Image image = Image.FromFile(png))
            {
                Assert.Equal(new Size(200, 80), image.Size);
            }
            Assert.Contains("app.onScreenShot(" + JsonConvert.SerializeObject(png) + ")", JSRegistry.Scripts(frm));
        }

        [Fact]
        public void CornerGripResizesArea()
        {
            var frm = StartMain();
            PressScreenShotKey(frm, tool =>
            {
                Drag(tool, 100, 50, 300, 130);
                // the bottom-right grip, dragged out
                Drag(tool, 300, 130, 340, 150);
                Mouse(tool, "OnMouseDoubleClick", MouseButtons.Left, 150, 80);
            });
            using (Image image = Image.FromFile(ScreenShots().Single()))
            {
                Assert.Equal(new Size(240, 100), image.Size);
            }
        }

        [Fact]
        public void RightClickDropsAreaThenCancelsWithoutFile()
        {
            var frm = StartMain();
            var open = new System.Collections.Generic.List<bool>();
            PressScreenShotKey(frm, tool =>
            {
                Drag(tool, 100, 50, 300, 130);
                Mouse(tool, "OnMouseUp", MouseButtons.Right, 150, 80);
                open.Add(tool.DialogResult == DialogResult.None);
                // no area now: a double-click only starts over, the next right-click cancels
                Mouse(tool, "OnMouseDoubleClick", MouseButtons.Left, 150, 80);
                open.Add(tool.DialogResult == DialogResult.None);
                Mouse(tool, "OnMouseUp", MouseButtons.Right, 150, 80);
                open.Add(tool.DialogResult == DialogResult.None);
            });
            Assert.Equal(new[] { true, true, false }, open);
            Assert.Empty(ScreenShots());
            Assert.DoesNotContain(JSRegistry.Scripts(frm), s => s.StartsWith("app.onScreenShot("));
        }

        [Theory]
        [InlineData(false)]
        [InlineData(true)]
        public void DrawnRectangleIsInScreenShotUnlessUndone(bool undo)
        {
            var frm = StartMain();
            PressScreenShotKey(frm, tool =>
            {
                Drag(tool, 100, 50, 300, 130);
                ClickTool(tool, "Rectangle");
                Drag(tool, 120, 60, 200, 100);
                if (undo)
                {
                    ClickTool(tool, "Undo");
                }
                Mouse(tool, "OnMouseDoubleClick", MouseButtons.Left, 150, 80);
            });
            using (Bitmap image = new Bitmap(ScreenShots().Single()))
            {
                // the default color is red; the desktop under Xvfb has none
                bool red = Enumerable.Range(0, image.Width).Any(x => Enumerable.Range(0, image.Height).Any(y =>
                {
                    Color c = image.GetPixel(x, y);
                    return c.R > 200 && c.G < 80 && c.B < 80;
                }));
                Assert.Equal(!undo, red);
            }
        }
    }
}
