/*
 * Exposes named functions to page JavaScript in the recent-chat form's embedded Chromium browser
 * and routes each call to a handler. The handlers shown read the first JS argument as a JSON
 * object and stop silently if it is missing or null. All but the material-sharing handler also
 * stop when "isqy" is true. Each shows a modal Windows dialog, checks the chosen file against
 * Config limits (raising a JS alert on failure), then hands the slow work to a thread-pool
 * delegate or to the form's UI thread. Exceptions before that hand-off are logged, not returned to
 * script.
 */
using System;
using Newtonsoft.Json;
using Newtonsoft.Json.Linq;
using Chromium.WebBrowser;
using Chromium.Remote;
using Chromium.Remote.Event;
using System.Drawing;
using System.Windows.Forms;
using WCClient.Forms;
using WCClient.Code.Common;
using ICSharpCode.SharpZipLib;
using ICSharpCode.SharpZipLib.Zip;
using System.IO;

namespace WCClient.Code.JSObjects
{
    /// <summary>
    /// 用于将最近聊天JS事件绑定。
    /// </summary>
    public partial class JsRecentChatOperationObject : JSObject
    {
        /// <summary>
        /// 主调界面
        /// </summary>
        private frmRecentChat frm;


        /// <summary>
        /// 用于将最近聊天JS事件绑定。
        /// </summary>
        /// <param name="frm">主调界面</param>
        internal JsRecentChatOperationObject(frmRecentChat frm)
        {
            this.frm = frm;
            // The string given to AddFunction is the name page script calls, and Execute fires
            // with that call's arguments in e.Arguments.
            AddFunction("OpenSaveFileDialog").Execute += OpenSaveFileDialog;
            AddFunction("GetFileData").Execute += GetFileData; 
            AddFunction("GetImageData").Execute += GetImageData; 
            AddFunction("DirectGetImageData").Execute += DirectGetImageData;
            AddFunction("CutPicSecond").Execute += CutPicSecond; 

            
            AddFunction("DirectGetFileData").Execute += DirectGetFileData;
            AddFunction("ChangeFriendRemarkName").Execute += ChangeFriendRemarkName;

            AddFunction("SearchFriend").Execute += SearchFriend; 
            
            AddFunction("DirectSendPicMessage").Execute += DirectSendPicMessage; 
            AddFunction("ShowQYShareMaterial").Execute += ShowQYShareMaterial;
            AddFunction("DownExtFile").Execute += DownExtFile;
            AddFunction("ExportSqliteToExcel").Execute += ExportSqliteToExcel;
            AddFunction("GetQYApp").Execute += GetQYApp;
            AddFunction("SendFileMessage").Execute += SendFileMessage;
        }

        /// <summary>
        /// 选择文件后在后台处理所选文件。
        /// </summary>
        /// <param name="sender">事件产生对象</param>
        /// <param name="e">事件参数</param>
        private void DirectGetFileData(object sender, CfrV8HandlerExecuteEventArgs e)
        {
            try
            {
                if (e.Arguments != null && e.Arguments.Length > 0)
                {
                    var obj = JsonConvert.DeserializeObject<JObject>(e.Arguments[0].ToString());
                    if (obj == null)
                    {
                        return;
                    }
                    // A missing "isqy" key gives a null string, which Convert.ToBoolean treats as
                    // false, so the flow continues. "true" ends the call here. Text other than
                    // true or false throws FormatException, which the catch below logs.
                    if (Convert.ToBoolean((string)obj["isqy"]))
                    {
                        return;
                    }
                    OpenFileDialog ofd = new OpenFileDialog();
                    ofd.Filter = Config.File_Filter;
                    // Cancelling the dialog ends the call with nothing sent back to the page.
                    if (ofd.ShowDialog() != DialogResult.OK)
                    {
                        return;
                    }
                    Action act = new Action(() =>
                    {
                        ReturnSelectedFile(obj, ofd);
                    });
                    // The delegate runs on a thread-pool thread with no callback, so the
                    // surrounding catch covers only the work up to this point, not
                    // ReturnSelectedFile itself.
                    act.BeginInvoke(null, null);
                }
            }
            catch (Exception exp)
            {
                LogHelper.WriteError("DirectGetFileData Error:" + exp.ToString());
            }
        }

        /// <summary>
        /// 选择图片，检查大小后在后台读取图片数据。
        /// </summary>
        /// <param name="sender">事件产生对象</param>
        /// <param name="e">事件参数</param>
        private void GetImageData(object sender, CfrV8HandlerExecuteEventArgs e)
        {
            try
            {
                if (e.Arguments != null && e.Arguments.Length > 0)
                {
                    var obj = JsonConvert.DeserializeObject<JObject>(e.Arguments[0].ToString());
                    if (obj == null)
                    {
                        return;
                    }
                    if (Convert.ToBoolean((string)obj["isqy"]))
                    {
                        return;
                    }
                    string successCallBack = string.Empty;
                    // The callback name is read before the dialog opens and passed on unchanged.
                    // It stays null if the page did not send it.
                    successCallBack = (string)obj["successCallBack"];
                    OpenFileDialog ofd = new OpenFileDialog();
                    ofd.Filter = Config.File_Filter;
                    if (ofd.ShowDialog() != DialogResult.OK)
                    {
                        return;
                    }
                    string filename = ofd.FileName;
                    FileInfo fileInfo = new FileInfo(filename);
                    // The limit is inclusive: with a limit of 1000 bytes, a 1000-byte file passes
                    // and a 1001-byte file is rejected.
                    if (fileInfo.Length > Config.Pic_Size_Max)
                    {
                        // Alerting through the browser keeps the rejection visible to the page's
                        // user, and returning here means no callback is invoked.
                        this.frm.Browser.ExecuteJavascript("alert('" + Config.GetPicSizeMaxText() + "');");
                        return;
                    }
                    Action act = new Action(() =>
                    {
                        ReturnImageData(obj, filename, successCallBack);
                    });
                    act.BeginInvoke(null, null);
                }
            }
            catch (Exception exp)
            {
                LogHelper.WriteError("GetImageData Error:" + exp.ToString());
            }
        }

        /// <summary>
        /// 选择图片，检查尺寸和大小后在后台发送图片消息。
        /// </summary>
        /// <param name="sender">事件产生对象</param>
        /// <param name="e">事件参数</param>
        private void DirectSendPicMessage(object sender, CfrV8HandlerExecuteEventArgs e)
        {
            try
            {
            if (e.Arguments == null || e.Arguments.Length == 0)
            {
                return;
            }
            var obj = JsonConvert.DeserializeObject<JObject>(e.Arguments[0].ToString());
            if (obj == null)
            {
                return;
            }
            if (Convert.ToBoolean((string)obj["isqy"]))
            {
                return;
            }
            string successCallBack = string.Empty;
            successCallBack = (string)obj["successCallBack"];
            OpenFileDialog ofd = new OpenFileDialog();
            // This uses the image filter, unlike the general file filter used by the other
            // pickers.
            ofd.Filter = Config.GetImageFilter();
            if (ofd.ShowDialog() != DialogResult.OK)
            {
                return;
            }
            string filename = ofd.FileName;
            FileInfo fileInfo = new FileInfo(filename);
            // The bitmap is loaded only to read its size and is disposed at once, so the file is
            // not held open while SendPicMessage reads it. A file that is not a valid image makes
            // the constructor throw, and the catch below logs it.
            Image img = new Bitmap(filename);
            // Each side may be at most 1500 pixels: 1500x1500 passes, while 1501x800 is rejected.
            bool tooLarge = img.Width > 1500 || img.Height > 1500;
            img.Dispose();
            if (tooLarge)
            {
                this.frm.Browser.ExecuteJavascript("alert('" + Config.Send_Pic_Dimension_Tip + "');");
                return;
            }
            // The dimension check runs first, so a file failing both checks shows only the
            // dimension tip.
            if (fileInfo.Length > Config.Send_Pic_Size_Max)
            {
                this.frm.Browser.ExecuteJavascript("alert('" + Config.Send_Pic_Size_Max_Tip + "');");
                return;
            }
            Action act = new Action(() =>
            {
                SendPicMessage(obj, filename, successCallBack);
            });
            act.BeginInvoke(null, null);
            }
            catch (Exception exp)
            {
                LogHelper.WriteError("DirectSendPicMessage Error:" + exp.ToString());
            }
        }

        /// <summary>
        /// 显示企业号相关素材选择界面。
        /// </summary>
        /// <param name="sender">事件产生对象</param>
        /// <param name="e">事件参数</param>
        private void ShowQYShareMaterial(object sender, CfrV8HandlerExecuteEventArgs e)
        {
            try
            {
                if (e.Arguments != null && e.Arguments.Length > 0)
                {
                    var obj = JsonConvert.DeserializeObject<JObject>(e.Arguments[0].ToString());
                    if (obj == null)
                    {
                        return;
                    }
                    // There is no "isqy" early return here: the flag is passed as raw text into
                    // the material form.
                    frmQYShareMaterial frmqy = new frmQYShareMaterial();
                    frmqy.IsQY = (string)obj["isqy"];
                    // A missing "appid" or "material" key makes ToString throw
                    // NullReferenceException before the form opens, and that is logged below.
                    frmqy.AppID = obj["appid"].ToString();
                    frmqy.Material = obj["material"].ToString();
                    if (frmqy.ShowDialog() != DialogResult.OK)
                    {
                        return;
                    }
                    Action act = new Action(() =>
                    {
                        ShareMaterial(obj, frmqy);
                    });
                    // Invoke runs ShareMaterial on the form's UI thread and waits for it. It is
                    // skipped when the form has no window handle yet or has been disposed, so a
                    // confirmed selection can then be dropped without notice.
                    if (this.frm.IsHandleCreated && !this.frm.IsDisposed)
                    {
                        this.frm.Invoke(act);
                    }
                }
            }
            catch (Exception exp)
            {
                LogHelper.WriteError("ShowQYShareMaterial Error:" + exp.ToString());
            }
        }

        /// <summary>
        /// 选择文件，检查大小后在后台读取文件数据。
        /// </summary>
        /// <param name="sender">事件产生对象</param>
        /// <param name="e">事件参数</param>
        private void GetFileData(object sender, CfrV8HandlerExecuteEventArgs e)
        {
            try
            {
                if (e.Arguments != null && e.Arguments.Length > 0)
                {
                    var obj = JsonConvert.DeserializeObject<JObject>(e.Arguments[0].ToString());
                    if (obj == null)
                    {
                        return;
                    }
                    if (Convert.ToBoolean((string)obj["isqy"]))
                    {
                        return;
                    }
                    string successCallBack = string.Empty;
                    successCallBack = (string)obj["successCallBack"];
                    OpenFileDialog ofd = new OpenFileDialog();
                    ofd.Filter = Config.File_Filter;
                    if (ofd.ShowDialog() != DialogResult.OK)
                    {
                        return;
                    }
                    string filename = ofd.FileName;
                    FileInfo fileInfo = new FileInfo(filename);
                    // File uploads are bounded by App_Size_Max, a separate limit from the
                    // Pic_Size_Max used for images, and the limit is inclusive.
                    if (fileInfo.Length > Config.App_Size_Max)
                    {
                        this.frm.Browser.ExecuteJavascript("alert('" + Config.App_Size_Max_Tip + "');");
                        return;
                    }
                    Action act = new Action(() =>
                    {
                        ReturnFileData(obj, filename, successCallBack);
                    });
                    // As with the other pickers, ReturnFileData runs on a pool thread, so the
                    // dialog thread is free once the file has been chosen and checked.
                    act.BeginInvoke(null, null);
                }
            }
            catch (Exception exp)
            {
                LogHelper.WriteError("GetFileData Error:" + exp.ToString());
            }
        }
    }
}
