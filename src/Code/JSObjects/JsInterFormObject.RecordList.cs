/*
 * Connects two actions from the embedded Chromium page to background work and back.
 * GetFormRecordList sends paging and search arguments through InvokeMethod. It adds a computed
 * page count to the reply and passes the result to the page's InterFormH5.FormRecordList callback.
 * SaveImageToFile turns an image source string into a path in the cache folder. If the file is not
 * there, it fetches and saves the image through the chat service named by the first segment, then
 * opens it in the shared picture viewer. Both methods run on a task-pool thread, return to the UI
 * thread through frmMain.BeginInvoke, and only log exceptions.
 */
using System;
using System.Collections.Generic;
using System.IO;
using System.Threading.Tasks;
using Net.HtmlUI;
using Newtonsoft.Json;
using Newtonsoft.Json.Linq;
using System.Windows.Forms;
using WCClient.Code.WeiXin;
using WCClient.Code.Common;
using Chromium;
using WCClient.Code.WeiXin.Services;
using WCClient.Forms;
using System.Drawing;

namespace WCClient.Code.JSObjects
{
    /// <summary>
    /// 业务功能，JS对象
    /// </summary>
    public partial class JsInterFormObject : Chromium.WebBrowser.JSObject
    {
        /// <summary>
        /// 获取在线汇报表单记录列表
        /// </summary>
        /// <param name="formid"></param>
        /// <param name="currpage"></param>
        /// <param name="pagesize"></param>
        /// <param name="begin"></param>
        /// <param name="end"></param>
        /// <param name="searchtxt"></param>
        public void GetFormRecordList(string formid, int currpage, int pagesize, DateTime begin, DateTime end, string searchtxt)
        {
            // These are declared outside the task so the lambda captures them. The method returns
            // before they are set, so results reach the page only through the script callback.
            int recordcount = 0;
            JObject data = null;

            Task.Factory.StartNew(() =>
            {
                try
                {
                    Dictionary<string, string> args = new Dictionary<string, string>();
                    args.Add("formid", formid);
                    args.Add("currpage", currpage.ToString());
                    args.Add("pagesize", pagesize.ToString());
                    // Dates are sent as tick counts (100-nanosecond units since 0001-01-01), so
                    // the receiving side must read them as ticks, not as formatted dates.
                    args.Add("begin", begin.Ticks.ToString());
                    args.Add("end", end.Ticks.ToString());
                    args.Add("searchtxt", searchtxt);

                    string json = this.InvokeMethod("GetRecordList", args, "");

                    bool success = false;
                    JObject jo = null;

                    // An empty reply skips parsing and leaves success false, which shows the error
                    // alert.
                    if (string.Compare("", json) != 0)
                    {
                        jo = JsonConvert.DeserializeObject(json) as JObject;

                        if (!CheckData.Check_Bool(jo["error"]))
                        {
                            success = true;

                            recordcount = CheckData.Check_Int(jo["data"]["recordcount"]);

                            data = new JObject();
                            data.Add("currpage", currpage);
                            data.Add("recordcount", recordcount);
                            // This rounds up so that a partial last page counts: 45 records at 10
                            // per page give ceiling(4.5) = 5 pages.
                            data.Add("totalpage", (int)Math.Ceiling((double)recordcount / (double)pagesize));
                            data.Add("rows", jo["data"]["rows"]);
                            data.Add("columns", jo["data"]["columns"]);
                            data.Add("formfields", jo["data"]["formfields"]);
                        }
                    }

                    // BeginInvoke needs a live window handle, so the result is dropped without
                    // notice when the form is disposed or its handle does not exist yet.
                    if (!this.frmMain.IsHandleCreated || this.frmMain.IsDisposed)
                        return;

                    this.frmMain.BeginInvoke(new Action(() =>
                    {
                        if (success)
                            this.frmMain.Chromium.ExecuteJavascript(string.Format("InterFormH5.FormRecordList({0})", JsonConvert.SerializeObject(data, Newtonsoft.Json.Formatting.None)));
                        else
                            this.frmMain.Chromium.ExecuteJavascript("alert('获取记录错误!')");
                    }));
                }
                catch (Exception ex)
                {
                    // A reply that lacks the expected data fields throws and is only logged here.
                    // The page then gets neither the list nor the alert.
                    LogHelper.Log("[GetFormRecordList]" + ex.ToString());
                }
            });
        }

        /// <summary>
        /// 下载图片
        /// </summary>
        /// <param name="src"></param>
        public void SaveImageToFile(string src)
        {
            Task.Factory.StartNew(() =>
            {
                try
                {
                    // Turns HTML-escaped "&amp;" back into "&".
                    src = src.Replace("amp;", "");
                    if (src.IndexOf("/imageMogr2/") > -1)
                    {
                        src = src.Substring(0, src.IndexOf("/imageMogr2/"));
                    }

                    // The source is read as service/filename/extension. "svc/abc/jpg" gives
                    // abc.jpg, and "svc/abc/" with an empty extension gives abc.image. A source
                    // with fewer than three segments throws and is only logged.
                    string[] values = src.Split('/');

                    //获取对应文件名称
                    string filename = values[1];
                    string ext = values[2];
                    string file = Path.Combine(Config.CacheImageDir, filename + (string.Compare(ext, "") == 0 ? ".image" : ".") + ext);

                    bool success = false;

                    // Both the chosen file name and the plain name.ext form must resolve inside
                    // the cache folder. Otherwise the download is refused and the failure alert is
                    // shown.
                    if (!IsInCacheDir(file) || !IsInCacheDir(Path.Combine(Config.CacheImageDir, filename + "." + ext)))
                    {
                        success = false;
                    }
                    else if (File.Exists(file))
                    {
                        // A file that is already cached is shown without contacting the chat
                        // service.
                        success = true;
                    }
                    else
                    {
                        // The first segment selects the service instance, and the cast throws if
                        // that service is not a ChatService.
                        ChatService chat = (ChatService)GlobalService.GetService(values[0]);
                        Image img = chat.GetMsgImg(filename, false);

                        success = WeiXinApp.SaveMsgImage(img, filename + (string.Compare(ext, "") == 0 ? ".image" : ".") + ext);
                    }

                    this.frmMain.BeginInvoke(new Action(() =>
                    {
                        if (!success)
                        {
                            this.frmMain.ExecuteJavascript("alert('下载图片失败!')");
                        }
                        else
                        {
                            // The same viewer instance is reused for every image.
                            frmPictureViewer frm = frmPictureViewer.Instance;
                            frm.ShowImage(file);
                        }
                    }));
                }
                catch (Exception ex)
                {
                    LogHelper.Log("[SaveImageToFile]" + ex.ToString());
                }
            });
        }

        /// <summary>
        /// Resolves both paths to absolute form and checks for a case-insensitive prefix match. The
        /// added trailing separator stops a sibling folder such as "cache2" from matching "cache".
        /// A null or empty cache setting falls back to the current directory.
        /// </summary>
        private static bool IsInCacheDir(string path)
        {
            string baseDir = Config.CacheImageDir;
            string root = Path.GetFullPath(string.IsNullOrEmpty(baseDir) ? "." : baseDir);
            if (!root.EndsWith(Path.DirectorySeparatorChar.ToString()))
                root += Path.DirectorySeparatorChar;
            string full = Path.GetFullPath(path);
            return full.StartsWith(root, StringComparison.OrdinalIgnoreCase);
        }
    }
}
