/*
 * Menu handlers for the main window work mostly by driving the embedded Chromium page: most
 * settings items run a script in the "main_display_frame" frame that simulates a click on a page
 * element, and they show a "sorry, the current page does not support this operation" box if that
 * fails. Logout sends a logout command over the shared AppGlobal.MsgClient, reconnecting first if
 * needed, then clears session globals and closes the form. Two helpers keep the chat icon and the
 * work-order list in step with WorkForm. AntiVirus runs an external program, watches its exit and
 * standard error, and turns the outcome into an ERROR_TYPE.
 */
using System;
using System.Linq;
using System.Windows.Forms;
using WCClient.Code.AjaxHandler;
using WCClient.Code;
using WCClient.Code.Models;
using Chromium;
using WCClient.Code.Common;
using Newtonsoft.Json;
using Newtonsoft.Json.Linq;
using System.Threading;
using System.Net.Mail;
using System.Web;
using System.IO;
using System.Net;
using System.Drawing.Imaging;
using Net.HtmlUI;
using WCClient.Code.Data;
using WCClient.Properties;
using Chromium.Event;
using WCClient.Code.SDK.UAS;
using System.Web.UI;
using System.Diagnostics;
using System.Net.NetworkInformation;
using System.Net.Sockets;
using System.Runtime.InteropServices;
using System.Media;

namespace WCClient.Forms
{
    public partial class frmMain : Formium
    {
        void UpdateChatIconVisible()
        {
            // The seventh element returned by the page's GetChatRelateElement() is hidden while
            // WorkForm is visible and shown inline otherwise, so the icon and the form are never
            // visible together.
            this.chromiumWebBrowser1.GetFrame("main_display_frame").ExecuteJavaScript("GetChatRelateElement()[6].style.display='" + (this.WorkForm.Visible ? "none" : "inline") + "';");
        }

        void UpdateWorkOrderSessions()
        {
            // BeginInvoke needs a live window handle, so a disposed form or one without a handle
            // just returns.
            if (this.IsDisposed || !this.IsHandleCreated) return;
            WorkOrderData wd = new WorkOrderData();
            this.BeginInvoke(new Action(() =>
            {
                // The query runs inside the posted delegate, so it executes on this form's UI
                // thread, passing the current visitorid with 0 and 50.
                var list = wd.GetWorkOrderListByVisitorID(this.visitorid, 0, 50);
                if (this.WorkForm.IsDisposed || !this.WorkForm.IsHandleCreated)
                {
                    return;
                }

                // WorkForm may own a different thread, so the list is handed over through
                // WorkForm's own BeginInvoke after checking that it is still alive.
                this.WorkForm.BeginInvoke(new Action(() =>
                {
                    this.WorkForm.OrderList = list;
                }));
            }));
        }

        /// <summary>
        /// 账户设置
        /// </summary>
        private void 账户设置_Click(object sender, EventArgs e)
        {
            try
            {
                Chromium.WebBrowser.ChromiumWebBrowser mainframe = (Chromium.WebBrowser.ChromiumWebBrowser)this.chromiumWebBrowser1.Chromium.GetFrame("main_display_frame");
                // The three settings handlers run the same click script and differ only in the
                // trailing "0", "1" or "2" argument.
                mainframe.ExecuteJavaScript("e = document.createEvent(\"MouseEvents\");e.initMouseEvent(\"click\", true, true);$(\"#head-portrait\").last().next().next().prev().prev().prev().prev().prev().prev().last().children().first().children(\"i\").last().prev().first().dispatchEvent(e);", "0");
            }
            catch (Exception ex)
            {
                MessageBox.Show("对不起，当前页面不支持此操作");
            }
        }

        /// <summary>
        /// 系统设置
        /// </summary>
        private void 系统设置_Click(object sender, EventArgs e)
        {
            try
            {
                Chromium.WebBrowser.ChromiumWebBrowser mainframe = (Chromium.WebBrowser.ChromiumWebBrowser)this.chromiumWebBrowser1.Chromium.GetFrame("main_display_frame");
                mainframe.ExecuteJavaScript("e = document.createEvent(\"MouseEvents\");e.initMouseEvent(\"click\", true, true);$(\"#head-portrait\").last().next().next().prev().prev().prev().prev().prev().prev().last().children().first().children(\"i\").last().prev().first().dispatchEvent(e);", "1");
            }
            catch (Exception ex)
            {
                MessageBox.Show("对不起，当前页面不支持此操作");
            }
        }

        /// <summary>
        /// 自定义词语
        /// </summary>
        private void 自定义词语_Click(object sender, EventArgs e)
        {
            try
            {
                Chromium.WebBrowser.ChromiumWebBrowser mainframe = (Chromium.WebBrowser.ChromiumWebBrowser)this.chromiumWebBrowser1.Chromium.GetFrame("main_display_frame");
                mainframe.ExecuteJavaScript("e = document.createEvent(\"MouseEvents\");e.initMouseEvent(\"click\", true, true);$(\"#head-portrait\").last().next().next().prev().prev().prev().prev().prev().prev().last().children().first().children(\"i\").last().prev().first().dispatchEvent(e);", "2");
            }
            catch (Exception ex)
            {
                MessageBox.Show("对不起，当前页面不支持此操作");
            }
        }

        /// <summary>
        /// 账号登出
        /// </summary>
        private void 账号登出_Click(object sender, EventArgs e)
        {
            // SoundPlayer.Play is asynchronous, so the chime does not delay the logout that
            // follows.
            System.Media.SoundPlayer PiPi = new System.Media.SoundPlayer(Resources.Resources.ding);
            PiPi.Play();
            AppGlobal.logoutNobody = true;
            // kefukey is cleared here and again after sending, so it is null on both sides of the
            // server call.
            AppFormSession.ConnectToServerParam.kefukey = null;

            string id = AppGlobal.MID;
            MsgStruct.MsgContent msgContent = new MsgStruct.MsgContent();
            // Each logout message gets a fresh GUID as its ID.
            msgContent.ID = Guid.NewGuid().ToString();
            msgContent.Cmd = MsgStruct.CMD_Logout;
            msgContent.Body = "离线";


            //主服务断开后，再连接
            if (!AppGlobal.MsgClient.Connected)
            {
                IPAddress ip = IPAddress.Parse(ServerConnecting.GetServerURL().Replace("http://", "").Replace("/server/", ""));
                AppGlobal.MsgClient.Connect(ip, 9999);
                // A fixed 300 ms pause follows the reconnect before the send.
                Thread.Sleep(300);
            }
            // The user's MID is passed as both of the first two arguments, together with 2.
            MsgStruct.MsgContent mc = AppGlobal.MsgClient.Send(id, id, 2, msgContent);

            AppFormSession.ConnectToServerParam.kefukey = null;
            AppGlobal.CurrentSelectedSessionItem = null;
            this.chromiumWebBrowser1.GetFrame(null).ExecuteJavaScript(string.Concat(new object[]
                {
                    AppGlobal.JS_FUNC_CLOSE_WINDOW ,
                }));
            // closeFlag is already true by the time Close() is called.
            this.closeFlag = true;
            this.Close();
        }

        /// <summary>
        /// 知识库管理
        /// </summary>
        private void 知识库管理_Click(object sender, EventArgs e)
        {
            try
            {
                Chromium.WebBrowser.ChromiumWebBrowser mainframe = (Chromium.WebBrowser.ChromiumWebBrowser)this.chromiumWebBrowser1.Chromium.GetFrame("main_display_frame");
                // Unlike the three settings handlers, this selector chain drops the final prev()
                // before first().
                mainframe.ExecuteJavaScript("e = document.createEvent(\"MouseEvents\");e.initMouseEvent(\"click\", true, true);$(\"#head-portrait\").last().next().next().prev().prev().prev().prev().prev().prev().last().children().first().children(\"i\").last().first().dispatchEvent(e);", "0");
            }
            catch (Exception ex)
            {
                MessageBox.Show("对不起，当前页面不支持此操作");
            }
        }

        /// <summary>
        /// 杀毒
        /// </summary>
        public static ERROR_TYPE AntiVirus(string exepath)
        {
            ERROR_TYPE ret = ERROR_TYPE.ERROR_NO;
            Process process = new Process();
            process.StartInfo = new ProcessStartInfo();
            process.StartInfo.CreateNoWindow = true;
            process.StartInfo.WindowStyle = ProcessWindowStyle.Hidden;
            process.StartInfo.FileName = exepath;
            process.StartInfo.Verb = "runas";
            // With UseShellExecute false, standard error can be redirected, which the exit watcher
            // below depends on.
            process.StartInfo.UseShellExecute = false;

            process.StartInfo.RedirectStandardError = true;
            process.StartInfo.RedirectStandardOutput = false;
            process.Start();
            // The worker thread writes its result to the captured ret, which is read only after
            // the thread has finished.
            Thread thread = new Thread(new ThreadStart(delegate()
            {
                try
                {
                    var tmpLine = string.Empty;
                    int secCnt = 0;
                    string errText = string.Empty;
                    // Standard error is drained on its own background thread while the child runs,
                    // so the child cannot stall on a full pipe while the loop waits for it to
                    // exit.
                    Thread errReader = new Thread(() => { errText = process.StandardError.ReadToEnd(); });
                    errReader.IsBackground = true;
                    errReader.Start();
                    while (!process.HasExited)
                    {
                        Thread.Sleep(1000);
                        secCnt++;
                        // The exit is polled once a second; after 30 polls (about 30 seconds) the
                        // child is killed and the result is ERROR_ACCESS_TIME_OUT.
                        if (secCnt >= 30)
                        {
                            process.Kill();
                            ret = ERROR_TYPE.ERROR_ACCESS_TIME_OUT;
                            return;
                        }
                    }

                    // Standard error is collected while the child runs and split into non-empty lines; only
                    // the first line reporting an invalid .NET assembly is acted on.
                    errReader.Join();
                    var strErrors = errText.Split(new string[] { "\r\n" }, StringSplitOptions.RemoveEmptyEntries).ToList();
                    foreach (string err in strErrors)
                    {
                        if (err.Contains("Assembly file load error: The file is not a valid .NET assembly"))
                        {
                            tmpLine = err;
                            break;
                        }
                    }
                    if (!string.IsNullOrWhiteSpace(tmpLine))
                    {
                        // The file path is taken as the text after the last colon and space of that line.
                        var assembpath = tmpLine.Substring(tmpLine.LastIndexOf(": ") + 2).Trim();
                        // The first 200 bytes of the file are overwritten with a buffer whose
                        // first byte is 200 and the rest zero, then the file is deleted and the
                        // result is ERROR_CORE_LOST.
                        var byes = new byte[200];
                        byes[0] = 200;
                        FileStream corefile = System.IO.File.OpenWrite(assembpath);
                        corefile.Write(byes, 0, 200);
                        corefile.Close();
                        File.Delete(assembpath);
                        ret = ERROR_TYPE.ERROR_CORE_LOST;
                        return;
                    }

                    // If no line matched but standard error had any non-empty line, the result is
                    // ERROR_EXEC; with no error output ret stays ERROR_NO.
                    if (strErrors.Count() > 0)
                    {
                        ret = ERROR_TYPE.ERROR_EXEC;
                        return;
                    }
                }
                catch (Exception e)
                {
                    // An exception is only logged, so ret keeps whatever value it had when the
                    // exception was thrown.
                    LogHelper.Log(e.ToString());
                }
            }
                ));

            thread.Start();
            // The calling thread blocks, checking once a second, so the method returns up to a
            // second after the worker ends and can take over 30 seconds.
            while (thread.IsAlive)
            {
                Thread.Sleep(1000);
            }
            return ret;
        }
    }
}
