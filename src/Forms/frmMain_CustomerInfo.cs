/*
 * Sends a WeChat visitor's profile, plus an optional column/value edit and tag action, to the
 * server's visitor-collection command and parses the JSON reply into a CustomItem. When the reply
 * yields a visitor, it is stored in the CRM cache. A "visitor" column edit that differs from the
 * current remark name is pushed to WeChat through the owner's ChatService. The card is then shown
 * on the UI thread, and any exception is logged and swallowed, so callers get nothing back.
 */
using System;
using System.Collections.Generic;
using System.Web;
using Net.HtmlUI;
using WCClient.Code;
using WCClient.Code.Common;
using WCClient.Code.Models;
using Newtonsoft.Json.Linq;
using Newtonsoft.Json;
using WCClient.Code.WeiXin.Services;
using WCClient.Code.WeiXin.Models;

namespace WCClient.Forms
{
    public partial class frmMain : Formium
    {
         /// <summary>
        /// 请求客户信息
        /// </summary>
        /// <param name="wx"></param>
        /// <param name="column"></param>
        /// <param name="value"></param>
        /// <param name="tagid"></param>
        /// <param name="tagact"></param>
        private void RequestCustomerData(WXUser wx,string column = "", string value = "", int tagid = 0, string tagact = null)
        {
            string url = null;
            JObject json = null;
            string result = null;

            try
            {
                bool success = false;
                CustomItem visitor = null;
                Dictionary<String, String> map = new Dictionary<string, string>();
                map.Add("seq", wx.Seq + "");
                map.Add("openid", wx.Owner);
                map.Add("column", column);
                // Only value is passed through HttpUtility.UrlEncode here; the other map entries
                // are added as they are.
                map.Add("value", HttpUtility.UrlEncode(value));
                map.Add("province", wx.Province);
                map.Add("city", wx.City);
                map.Add("name", wx.NickName);
                map.Add("sex", wx.Sex + "");
                // The session id joins owner and sequence, e.g. owner "abc" with Seq 3 gives
                // "abc_3".
                map.Add("sessionid", wx.Owner + "_" + wx.Seq);

                // Tag fields are sent only when an action is given, so a tagid without tagact is
                // dropped.
                if (!string.IsNullOrEmpty(tagact))
                {
                    map.Add("tagact", tagact);
                    map.Add("tagid", tagid.ToString());
                }
                map.Add("source", "client");

                // Appending DateTime.Now.Ticks makes the URL differ on every call.
                url = Config.ServerURL + "?opt=wxcmd&project=mixwx&code=mixwx2.visitors.trytocollectuserinfo&format=json"
                    + "&user=" + WCClient.Code.Config.AccountID
                    + "&t=" + DateTime.Now.Ticks;
                result = RequestCommon.HttpGetData(url, "", map);
                success = false;
                json = null;
                visitor = null;
                // An empty response counts as an error and skips parsing entirely.
                bool haserror = (string.Compare("", result) == 0);

                if (!haserror)
                {
                    // A reply that is valid JSON but not an object yields null here, and indexing
                    // it throws into the catch block.
                    json = JsonConvert.DeserializeObject(result) as JObject;
                    haserror = CheckData.Check_Bool(json["success"]);
                    if (!haserror)
                    {
                        success = true;
                        JToken dataitemvisitor = json["data"]["visitor"];
                        visitor = JsonConvert.DeserializeObject<CustomItem>(dataitemvisitor.ToString());
                        if (visitor != null)
                        {
                            CRMCacheManager.AddCacheModel(visitor);
                            // wx.RemarkName changes only when WxEditRemark reports success, so a
                            // failed edit leaves the local name as it was.
                            if (!string.IsNullOrEmpty(value) && string.Compare(column, "visitor") == 0
                                && string.Compare(wx.RemarkName, value) != 0)
                            {
                                ChatService chatService = (ChatService)GlobalService.GetService(wx.Owner);
                                if (chatService != null && chatService.WxEditRemark(wx.UserName, value))
                                {
                                    wx.RemarkName = value;
                                }
                            }
                        }
                    }
                }

                // BeginInvoke needs a live window handle; without one the card push is skipped.
                // The action is queued without waiting for it to run.
                if (this.IsHandleCreated && !this.IsDisposed)
                {
                    this.BeginInvoke(new Action(() =>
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
                // Network, parsing and remark-edit failures all end here and are not rethrown.
                LogHelper.Log("RequestCustomerData: " + ex.ToString());
            }
        }
    }
}
