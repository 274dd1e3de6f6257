/*
 * Handles the "syncvisitorremarkname" message from the HTML UI for a chat session and keeps a
 * visitor's edited field in step with the server. The owner element's Tag holds a CustomItem or a
 * WXUser, and the parent element's Tag holds the SessionItem. For a WXUser on access way 4 or 6, a
 * background task posts the user's details to the server, caches the returned visitor, renames the
 * contact through its ChatService, and pushes the card on the UI thread. Independently,
 * SyncSessionRemarkName passes the change to SynchCommonData for access ways 3, 4, 6 and 7.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using System.Windows.Forms;
using WCClient.Code;
using WCClient.Code.Common;
using WCClient.Code.Models;
using Newtonsoft.Json.Linq;
using Newtonsoft.Json;
using Net.HtmlUI;
using WCClient.Code.Common.Encode;
using WCClient.Code.WeiXin;
using WCClient.Code.WeiXin.Services;
using System.Media;
using System.Web;
using System.Threading.Tasks;

namespace WCClient.Forms
{
    public partial class frmMain : Formium
    {
        private void frmMain_OnMessage(HtmlElement sender, MessageEventArgs e)
        {
            // Only this message code is handled; any other code is ignored.
            if (e.Code == "syncvisitorremarkname")
            {
                dynamic value = e.Message;
                SessionItem currentsession = sender.Owner.ParentElement.Tag as SessionItem;
                // Without a SessionItem on the parent element, neither sync runs.
                if (currentsession == null) return;
                WCClient.Code.Models.CustomItem baseinfo = sender.Owner.Tag as WCClient.Code.Models.CustomItem;
                WCClient.Code.WeiXin.Models.WXUser wx = sender.Owner.Tag as WCClient.Code.WeiXin.Models.WXUser;
                if (wx != null && (currentsession.accessway == 6 || currentsession.accessway == 4))
                {
                    string column = value.column;
                    string remark = value.value;
                    string tagact = value.tagact;
                    // A missing tagid becomes 0; a non-numeric one makes Convert.ToInt64 throw out
                    // of this handler.
                    long tagid = value.tagid == null ? 0L : Convert.ToInt64(value.tagid);
                    // The HTTP call runs off the UI thread, and SyncSessionRemarkName below runs
                    // at once without waiting for it.
                    Task.Factory.StartNew(() => SyncWeiXinVisitor(wx, column, remark, tagact, tagid));
                }
                SyncSessionRemarkName(currentsession, baseinfo, value, true);
            }
        }

        private void SyncSessionRemarkName(SessionItem currentsession, WCClient.Code.Models.CustomItem baseinfo, dynamic value, bool success)
        {
            // When success is false nothing happens; the only caller shown passes true.
            if (!success) return;
            if (currentsession.accessway == 3 || currentsession.accessway == 4 || currentsession.accessway == 6 || currentsession.accessway == 7)
            {
                if (baseinfo != null)
                {
                    // With a CustomItem, its stored name, group and tags are synced when the
                    // column is 备注名称 or 备注前缀, or when no tag action was sent.
                    if (string.Compare((string)value.column, "备注名称") == 0 || string.IsNullOrEmpty((string)value.tagact) || string.Compare((string)value.column, "备注前缀") == 0)
                    {
                        SynchCommonData.SynchVisitorRemarkName(currentsession.accessway, currentsession.appid, currentsession.openid, baseinfo.name, baseinfo.groupid.ToString(), baseinfo.tags);
                    }
                }
                else if (string.Compare((string)value.column, "备注名称") == 0)
                {
                    SynchCommonData.SynchVisitorRemarkName(currentsession.accessway, currentsession.appid, currentsession.openid, (string)value.value, null, null);
                }
            }
        }

        private void SyncWeiXinVisitor(WCClient.Code.WeiXin.Models.WXUser wx, string column, string value, string tagact, long tagid)
        {
            try
            {
                WCClient.Code.Models.CustomItem visitor = null;
                bool success = false;
                Dictionary<string, string> p = new Dictionary<string, string>();
                p.Add("seq", wx.Seq.ToString());
                p.Add("uin", wx.Owner);
                p.Add("column", column);
                // Only the edited value is URL-encoded; the other fields are sent as they are.
                p.Add("remarkname", HttpUtility.UrlEncode(value));
                p.Add("province", wx.Province);
                p.Add("city", wx.City);
                p.Add("nickname", wx.NickName);
                p.Add("sex", wx.Sex);
                // The uid joins owner and Seq, so owner "u1" with Seq 5 gives "u1_5".
                p.Add("uid", string.Concat(wx.Owner, "_", wx.Seq));
                // Tag fields are sent only when a tag action exists, and tagid is then sent even
                // if it is 0.
                if (!string.IsNullOrEmpty(tagact))
                {
                    p.Add("tags", tagact);
                    p.Add("tagid", tagid.ToString());
                }
                p.Add("type", "weixin");
                // The current ticks make each request URL differ.
                string params1 = string.Format("{0}/global.ashx?_type=itfweixin&_eid=getvisitor&accessway=3&accid={1}&ticks={2}", Config.ServerURL, Config.AccountID, DateTime.Now.Ticks);
                string txtInfo = RequestCommon.HttpGetData(params1, "api/customapi.ashx", p);
                // An empty response skips parsing, leaving success false so no card is pushed.
                if (string.Compare("", txtInfo) != 0)
                {
                    Newtonsoft.Json.Linq.JObject objJson = Newtonsoft.Json.JsonConvert.DeserializeObject(txtInfo) as Newtonsoft.Json.Linq.JObject;
                    if (!CheckData.Check_Bool(objJson["success"]))
                    {
                        success = true;
                        // If the reply lacks data.visitor, indexing throws and the catch below
                        // logs it.
                        visitor = Newtonsoft.Json.JsonConvert.DeserializeObject<WCClient.Code.Models.CustomItem>(objJson["data"]["visitor"].ToString());
                        if (visitor != null)
                        {
                            CRMCacheManager.AddCacheModel(visitor);
                            // A rename is sent only for a non-empty 備注名称 value that differs from
                            // the current remark, and RemarkName changes locally only when
                            // WxEditRemark returns true.
                            if (!string.IsNullOrEmpty(value) && string.Compare(column, "备注名称") == 0 && string.Compare(wx.RemarkName, value) != 0)
                            {
                                ChatService service = (ChatService)GlobalService.GetService(wx.Owner);
                                if (service != null && service.WxEditRemark(wx.UserName, value))
                                {
                                    wx.RemarkName = value;
                                }
                            }
                        }
                    }
                }

                // The form may close while the request runs, and BeginInvoke on a disposed or
                // handle-less form throws.
                if (!IsHandleCreated || IsDisposed) return;
                BeginInvoke(new Action(() =>
                {
                    if (success && visitor != null)
                    {
                        // PushCardData runs on the UI thread through BeginInvoke.
                        CustomDataAccess.PushCardData(visitor);
                    }
                }));
            }
            catch (Exception ex)
            {
                // Any failure, including JSON parse errors, is logged and swallowed, so the UI
                // gets no update.
                LogHelper.Log("SyncWeiXinVisitor:" + ex.ToString());
            }
        }
    }
}
