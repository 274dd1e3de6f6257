/*
 * Exports CRM clues to an Excel file when the page asks for it. The page's call reaches
 * OnExportClues, which passes its JSON filter text to ExportClues. ExportClues enforces a
 * per-process cap on distinct filters kept in the static global_, asks for a file name, then
 * starts a worker thread. The thread fetches the server list 500 rows at a time, turns each row
 * into a display item with channel, state and owner text, and saves the items through NPOIHelper.
 * The result goes back to the page on the form's UI thread as a tip box, followed by
 * hideLoading().
 */
using Chromium.Remote;
using Chromium.Remote.Event;
using Chromium.WebBrowser;
using ICSharpCode.SharpZipLib.Zip;
using Newtonsoft.Json;
using Newtonsoft.Json.Linq;
using System;
using System.Collections.Generic;
using System.Drawing.Imaging;
using System.Linq;
using System.Threading;
using System.Timers;
using System.Web;
using System.Windows.Forms;
using WCClient.Code.Common;
using WCClient.Code.Models;
using WCClient.Properties;

namespace WCClient.Code.JSObjects
{
    public partial class JsSCrmObject : JSObject
    {
        /// <summary>
        /// 导出记录：本次运行已导出过的条件（FileCountCache），及显示提示的窗体（chromiumUi，打开着的线索窗口）
        /// </summary>
        private sealed class ExportGlobal
        {
            /// <summary>
            /// Holds each distinct filter text exported in this process; since global_ is static,
            /// the list is shared by every JsSCrmObject and is never cleared here.
            /// </summary>
            public readonly List<string> FileCountCache = new List<string>();

            public WCClient.Forms.frmSCRM chromiumUi
            {
                // Looks the form up on every read, so it yields null when no frmSCRM is open.
                get { return Application.OpenForms.OfType<WCClient.Forms.frmSCRM>().FirstOrDefault(); }
            }
        }

        private static readonly ExportGlobal global_ = new ExportGlobal();

        /// <summary>
        /// 页面提示
        /// </summary>
        private static class iframeFunction
        {
            /// <summary>
            /// 在页面上显示提示（页面的 showTipBox 只显示提示文字）
            /// </summary>
            public static void ShowPopup(BrowserCore browser, string title, string content, string button)
            {
                // Only content reaches the page, placed as is inside a single-quoted JavaScript
                // literal; title and button are accepted but not used.
                browser.ExecuteJavascript("showTipBox('" + content + "')");
            }
        }

        /// <summary>
        /// 导出线索的窗体（即 scrmForm）
        /// </summary>
        private WCClient.Forms.frmSCRM hostForm
        {
            get { return scrmForm; }
        }

        /// <summary>
        /// 导出线索（参数：条件的JSON文本）
        /// </summary>
        private void OnExportClues(object sender, CfrV8HandlerExecuteEventArgs e)
        {
            // A call with no arguments does nothing; only the first argument is used, converted to
            // text.
            if (e.Arguments == null || e.Arguments.Length == 0)
                return;
            ExportClues(e.Arguments[0].ToString());
        }

        /// <summary>
        /// 导出线索
        /// </summary>
        /// <param name="filter"></param>
        public void ExportClues(string filter)
        {
            string filename = null;

            // The cap is checked before the filter is recorded, so once the count reaches
            // Config.MaxFileCount every export is refused, even one whose filter is already
            // cached.
            if (global_.FileCountCache.Count >= Config.MaxFileCount)
            {
                iframeFunction.ShowPopup(global_.chromiumUi.Chromium, "提示", "文件下载数量已达上限", "确定");
                return;
            }
            // A repeated filter does not grow the count; a new one is counted even if the save
            // dialog below is then cancelled.
            if (!global_.FileCountCache.Contains(filter))
            {
                global_.FileCountCache.Add(filter);
            }

            //选择保存的文件
            SaveFileDialog dsave = new SaveFileDialog();
            dsave.Filter = "Excel(*.xls)|*.xls|Excel(*.xlsx)|*.xlsx";
            // The dialog runs on the calling thread before any data is fetched; cancelling ends
            // the export with no message.
            if (dsave.ShowDialog() != DialogResult.OK)
            {
                return;
            }
            filename = dsave.FileName;

            // The fetch and the save run on a new foreground thread; success and list are read
            // afterwards by the UI callback at the end.
            var thread = new Thread(() =>
            {
                var success = false;
                var list = new List<DisplayClueItem>();

                try
                {
                    var filterData = JsonConvert.DeserializeObject<Dictionary<string, string>>(filter);
                    filterData["startindex"] = "1"; //设置起始索引

                    //循环请求数据
                    List<ClueItem> cluelist = null;
                    var channels = new[] { "无", "百度SEM", "百度信息流", "搜狗SEM", "360SEM", "神马SEM", "头条信息流", "腾讯信息流", "新浪微博", "抓取数据", "微信内容营销" };
                    var states = new[] { "未处理", "未联系", "跟进中", "已预约", "无效线索", "已到访", "已成交" };

                    // At most 20 pages of 500 rows, 10000 rows in all, are fetched. Example: with
                    // memCount 1200 the loop stops after i = 2, since 3 × 500 = 1500 ≥ 1200, so
                    // three requests are made.
                    for (var i = 0; i < 20; i++) //默认循环20次
                    {
                        // Each pass sends i + 1 in "startindex" with a "pagesize" of 500.
                        filterData["startindex"] = (i + 1).ToString();
                        filterData["pagesize"] = "500";

                        string url = Config.ServerURL + "operator/GetClueAndCustomerList/" + Config.AccountID + "?acctoken=" + DateTime.Now.Ticks;
                        if (!PermissionHelper.CheckPermission(Config.Permission, EnumOperatorPermission.APIDEBUG))
                        {
                            // Without the clue permission the list uses (APIDEBUG, JsSCrmObject.Submit.cs),
                            // every pass overwrites any owner in the filter with the current operator.
                            filterData["owner"] = Config.OperatorID.ToString(); //仅查询自己的数据
                        }

                        string recvData = RequestCommon.HttpGetData(url, "POST", filterData);

                        // An empty response skips both the parsing and the stop check, so the loop
                        // moves on to the next page.
                        if (recvData != "")
                        {
                            JObject jobj = JsonConvert.DeserializeObject<JObject>(recvData);
                            if (!CheckData.Check_Bool(jobj["isSuccess"]))
                            {
                                cluelist = JsonConvert.DeserializeObject<List<ClueItem>>(jobj["listMember"].ToString());
                                if (cluelist != null && cluelist.Count > 0)
                                {
                                    foreach (var item in cluelist)
                                    {
                                        var dItem = new DisplayClueItem
                                        {
                                            name = item.name,
                                            phone = item.phone,
                                            link = item.pageurl,
                                            createtime = item.createtime.ToString("g"),
                                            address = $"{CheckData.Check_String(item.country)}{CheckData.Check_String(item.province)}{CheckData.Check_String(item.city)}",
                                            owner = "",
                                        };
                                        // Owner stays empty when operatorid is not positive or the
                                        // operator is not in the cache.
                                        if (item.operatorid > 0)
                                        {
                                            var operatorItem = OperatorCacheManager.GetCacheModel<OperatorItem>("operator_" + item.operatorid.ToString(), "");
                                            if (operatorItem != null)
                                            {
                                                dItem.owner = operatorItem.operatorname;
                                            }
                                        }
                                        // Channel codes map by position into channels; a code at
                                        // or past its length shows as 未知.
                                        if (item.channel < channels.Length)
                                        {
                                            dItem.channel = channels[item.channel];
                                        }
                                        else
                                        {
                                            dItem.channel = "未知";
                                        }
                                        // A state code outside states throws here; the catch below
                                        // logs it, and the page then gets the failure text, or the
                                        // no-data text if list is still empty.
                                        dItem.state = states[item.state];
                                        list.Add(dItem);
                                    }
                                }
                            }
                            if ((i + 1) * 500 >= CheckData.Check_Int(jobj["memCount"]))
                                break;
                        }
                    }
                    // Nothing is saved when no rows came back, leaving success false.
                    if (list.Count > 0)
                    {
                        // Keys are the DisplayClueItem property names set above; values are the
                        // column titles.
                        var header = new Dictionary<string, string>();
                        header.Add("name", "姓名");
                        header.Add("phone", "手机号");
                        header.Add("address", "地址");
                        header.Add("owner", "归属人");
                        header.Add("channel", "渠道");
                        header.Add("state", "状态");
                        header.Add("link", "来源");
                        header.Add("createtime", "创建时间");
                        success = NPOIHelper.ChartDataSaveToXls(filename, list, header);
                    }
                }
                catch (Exception ex)
                {
                    // Any failure, from JSON parsing to the save, ends here with success still
                    // false.
                    LogHelper.Log("[导出线索失败]" + ex.ToString());
                }

                // The tip is sent only while the form's handle exists and the form is not
                // disposed; BeginInvoke queues the page calls onto the form's UI thread without
                // blocking this worker.
                if (hostForm.IsHandleCreated && !hostForm.IsDisposed)
                {
                    hostForm.BeginInvoke(new Action(() =>
                    {
                        if (success)
                        {
                            hostForm.Chromium.ExecuteJavascript($"showTipBox('{I18NHelper.ExportSuccessMsg()}')");
                        }
                        else
                        {
                            // Rows without a successful save give the download-failed text; no
                            // rows give the no-data warning.
                            hostForm.Chromium.ExecuteJavascript($"showTipBox('{(list.Count == 0 ? I18NHelper.NoDataWarningMsg() : I18NHelper.DownloadFailedMsg())}')");
                        }
                        hostForm.Chromium.ExecuteJavascript("hideLoading()");
                    }));
                }
            });
            thread.Start();
        }
    }
}
