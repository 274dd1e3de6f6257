/*
 * Handles three calls from page script, each passing a JSON string as its first argument, which is
 * parsed into a JObject; the handler returns quietly when there is no argument or the parse gives
 * null. One downloads a URL to a path the user picks and then runs OnFileSaved on the browser
 * control's thread. One opens a share dialog for a file and afterwards calls setShareMaterialfiled
 * in the page. One lets the user pick a local file and checks its size against a per-type limit
 * from Config before calling ckeckMaterialfilleName.
 */
using Chromium.WebBrowser;
using Chromium.Remote.Event;
using Newtonsoft.Json;
using Newtonsoft.Json.Linq;
using WCClient.Code.Handlers;
using WCClient.Forms;
using System;
using System.IO;
using System.Net;
using System.Windows.Forms;

namespace WCClient.Code.JSObjects
{
    public partial class JsWeChatQiyeObject : JSObject
    {
        /// <summary>
        /// 保存文件
        /// </summary>
        void SaveBase64DataToFile(object sender, CfrV8HandlerExecuteEventArgs e)
        {
            try
            {
                if (e.Arguments?.Length > 0)
                {
                    // The first argument is JSON text; a null parse result ends the call before
                    // any dialog is shown.
                    JObject data = JsonConvert.DeserializeObject<JObject>(e.Arguments[0].ToString());
                    SaveFileDialog savefile = null;
                    if (data == null)
                        return;

                    savefile = new SaveFileDialog();
                    savefile.InitialDirectory = Application.StartupPath;
                    savefile.FilterIndex = 0;
                    savefile.RestoreDirectory = true;
                    // The default name comes from Util.GetTime with no extension, and the filter
                    // accepts any file type.
                    savefile.FileName = Util.GetTime();
                    savefile.Filter = "所有文件|*.*";
                    if (savefile.ShowDialog() != DialogResult.OK)
                        return;

                    string filepath = savefile.FileName;

                    //读取数据
                    HttpWebRequest request = WebRequest.Create((string)data["url"]) as HttpWebRequest;

                    // The download URL is the "url" property, and the response body is read in
                    // 512-byte chunks.
                    Stream st = request.GetResponse().GetResponseStream();

                    byte[] by = new byte[512];
                    int len = st.Read(by, 0, by.Length);
                    FileStream stream = File.Create(filepath);
                    // Read returns 0 at end of stream, and each pass writes only the bytes read,
                    // so a 1300-byte body is written as 512, 512 and 276.
                    while (len > 0)
                    {
                        // 写入本地文件 
                        stream.Write(by, 0, len);
                        len = st.Read(by, 0, by.Length);
                    }
                    stream.Close();
                    st.Close();

                    // Invoke needs a live window handle, so the callback is skipped once the
                    // control is gone.
                    if (!BrowserBar.IsHandleCreated || BrowserBar.IsDisposed)
                        return;

                    // Invoke blocks until OnFileSaved has run on the control's UI thread.
                    BrowserBar.Invoke(new Action(OnFileSaved));
                }

            }
            catch (Exception ex)
            {
                ExceptionHandler.Handle("保存头像", ex.ToString());
            }

        }

        /// <summary>
        /// 发送文件
        /// </summary>
        void SendMyFile(object sender, CfrV8HandlerExecuteEventArgs e)
        {
            try
            {
                if (e.Arguments?.Length > 0)
                {
                    JObject data = JsonConvert.DeserializeObject<JObject>(e.Arguments[0].ToString());

                    if (data == null)
                        return;

                    var frm = new frmQYShareMaterial();
                    // The fileid value may be absent and stay null, while filename and filepath
                    // are read with ToString and must be present.
                    frm.FileId = (string)data["fileid"];
                    frm.FileName = data["filename"].ToString();
                    frm.FilePath = data["filepath"].ToString();
                    if (frm.ShowDialog() != DialogResult.OK)
                        return;

                    if (!BrowserBar.IsHandleCreated || BrowserBar.IsDisposed)
                        return;

                    // The page is notified only after the share dialog closes with OK.
                    BrowserBar.Invoke(new Action(() =>
                    {
                        string js = "setShareMaterialfiled()";

                        BrowserBar.MainFrame.ExecuteJavaScript(js);
                    }));
                }

            }
            catch (Exception ex)
            {
                ExceptionHandler.Handle("分享素材", ex.ToString());
            }
        }

        /// <summary>
        /// 选择文件
        /// </summary>
        void SelectMyFile(object sender, CfrV8HandlerExecuteEventArgs e)
        {
            try
            {
                if (e.Arguments?.Length > 0)
                {
                    JObject data = JsonConvert.DeserializeObject<JObject>(e.Arguments[0].ToString());
                    if (data == null)
                        return;

                    // A missing or empty fileid ends the call before the file picker opens.
                    if (string.IsNullOrEmpty((string)data["fileid"]))
                        return;

                    var ofd = new OpenFileDialog();
                    ofd.InitialDirectory = Environment.CurrentDirectory;
                    if (ofd.ShowDialog() != DialogResult.OK)
                        return;

                    string type = (string)data["type"];
                    string filename = (string)ofd.FileName;
                    FileInfo info = new FileInfo(filename);
                    // The "kf" type uses KF_Size_Max, and any other type, including a missing one,
                    // uses App_Size_Max; the test is strictly greater, so a file exactly at the
                    // limit is accepted.
                    if (type == "kf")
                    {
                        if (info.Length > Config.KF_Size_Max)
                        {
                            // The tip text is placed inside a showTip string literal, and
                            // returning here skips the name check.
                            BrowserBar.MainFrame.ExecuteJavaScript("showTip(\"" + Config.KF_Size_Tip + "\")");
                            return;
                        }
                    }
                    else if (info.Length > Config.App_Size_Max)
                    {
                        BrowserBar.MainFrame.ExecuteJavaScript("showTip(\"" + Config.App_Size_Tip + "\")");
                        return;
                    }

                    // Delegate BeginInvoke queues the script call to run asynchronously on a pool
                    // thread, so this handler returns without waiting for it.
                    new Action(() =>
                    {
                        string js = "ckeckMaterialfilleName()";

                        BrowserBar.MainFrame.ExecuteJavaScript(js);
                    }).BeginInvoke(null, null);
                }
            }
            catch (Exception ex)
            {
                // Any failure in parsing, the dialog or the file lookup is reported under this
                // label.
                ExceptionHandler.Handle("选择文件", ex.ToString());
            }
        }
    }
}
