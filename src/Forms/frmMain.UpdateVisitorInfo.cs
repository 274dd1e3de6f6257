/*
 * Sends one visitor field update for a WeChat contact to the CRM server, with an optional tag
 * action, on a background task. A returned CustomItem is cached. When the field is the remark, the
 * contact is also renamed through the owner's ChatService. The card data is then pushed back on
 * the form's UI thread. Failures are logged and never reach the caller.
 */
using System;
using System.Collections.Generic;
using System.Windows.Forms;
using System.Security.Cryptography;
using WCClient.Code;
using WCClient.Code.WeiXin.Services;
using WCClient.Code.WeiXin.Models;
using WCClient.Code.Common;
using Net.HtmlUI;
using System.Runtime.InteropServices;
using ICSharpCode.SharpZipLib.Zip;
using ICSharpCode.SharpZipLib.Checksum;
using System.Security.Policy;
using ICSharpCode.SharpZipLib.GZip;
using System.Timers;
using Buffer = System.Buffer;
using Newtonsoft.Json.Linq;
using Newtonsoft.Json;
using WCClient.Code.Models;
using System.Web;


namespace WCClient.Forms
{
    /// <summary>
    /// 微信主UI界面窗口
    /// </summary>
    public partial class frmMain : Formium
    {
        private void UpdateVisitorInfo(WXUser wx, string column, string value, int tagid, string tagact)
        {
            // Runs on a thread-pool task so the HTTP call and remark edit do not block the UI; the
            // caller returns at once and gets no result.
            System.Threading.Tasks.Task.Factory.StartNew(() =>
            {
                try
                {
                    bool success;
                    CustomItem visitor;
                    Dictionary<string, string> param = new Dictionary<string, string>();
                    JObject obj = null;
                    param.Add("seq", wx.Seq.ToString());
                    param.Add("owner", wx.Owner);
                    param.Add("column", column);
                    // Only value is URL-encoded here; the other fields are passed as they are.
                    param.Add("value", HttpUtility.UrlEncode(value));
                    param.Add("province", wx.Province);
                    param.Add("city", wx.City);
                    param.Add("nickname", wx.NickName);
                    param.Add("sex", wx.Sex);
                    // Joins owner and sequence with an underscore, e.g. owner "a" and Seq 5 give
                    // "a_5".
                    param.Add("uid", wx.Owner + "_" + wx.Seq);
                    // Tag fields are sent only when tagact is non-empty, so tagid is otherwise
                    // ignored.
                    if (!string.IsNullOrEmpty(tagact))
                    {
                        param.Add("tagact", tagact);
                        param.Add("tagid", tagid.ToString());
                    }
                    param.Add("act", "update");
                    // The Ticks parameter makes every request URL distinct.
                    string url = WCClient.Code.Config.ServerURL + "?account_id=" + WCClient.Code.Config.AccountID + "&t=" + DateTime.Now.Ticks;
                    var result1 = WCClient.Code.RequestCommon.HttpGetData(url, "/API/CRM/cancel.do", param);
                    success = false;
                    obj = null;
                    visitor = null;
                    // An empty response leaves success false and visitor null, so nothing is
                    // cached, renamed or pushed.
                    if (string.Compare("", result1) != 0)
                    {
                        obj = JsonConvert.DeserializeObject(result1) as JObject;
                        // The visitor is parsed from the nested data.data object only in the
                        // branch where Check_Bool on success returns false.
                        if (!CheckData.Check_Bool(obj["success"]))
                        {
                            success = true;
                            visitor = JsonConvert.DeserializeObject<CustomItem>(obj["data"]["data"].ToString());
                        }
                    }

                    if (visitor != null)
                    {
                        CRMCacheManager.AddCacheModel<CustomItem>(visitor);
                        // Renames only for the "remark" column with a non-empty value that differs
                        // from the current RemarkName; the local name changes only when
                        // WxEditRemark returns true.
                        if (!string.IsNullOrEmpty(value) && string.Compare(column, "remark") == 0 && string.Compare(wx.RemarkName, value) != 0)
                        {
                            ChatService service = (ChatService)GlobalService.GetService(wx.Owner);
                            if (service != null && service.WxEditRemark(wx.UserName, value))
                            {
                                wx.RemarkName = value;
                            }
                        }
                    }

                    // BeginInvoke needs a created, undisposed window handle; otherwise the push is
                    // skipped.
                    if (IsHandleCreated && !IsDisposed)
                    {
                        BeginInvoke(new Action(() =>
                        {
                            if (success && visitor != null)
                            {
                                CustomDataAccess.PushCardData(visitor);
                            }
                        }));
                    }
                }
                catch (Exception ex)
                {
                    // Any error, including missing JSON keys, is logged and swallowed.
                    LogHelper.Log("UpdateVisitorInfo error:" + ex.ToString());
                }
            });
        }
    }
}
