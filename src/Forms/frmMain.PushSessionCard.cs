/*
 * Sends one custom field value for a WeChat contact to the server as a GET request, and stores the
 * returned custom item locally through CRMData when the reply reports no error. When the field is
 * "remark" and the value differs from the contact's current remark name, it also asks the owner's
 * chat service to rename the contact, and it updates wx.RemarkName only if that call returns true.
 * The stored item is then pushed to the card display on the form's UI thread. Any exception is
 * logged rather than thrown.
 */
using System;
using System.Collections.Generic;
using System.Windows.Forms;
using Net.HtmlUI;
using System.Web;
using Newtonsoft.Json;
using Newtonsoft.Json.Linq;
using WCClient.Code;
using WCClient.Code.WeiXin;

namespace WCClient.Forms
{
    public partial class frmMain : Formium
    {
        /// <summary>
        /// 推送会话卡片
        /// </summary>
        public void PushSessionCard(WCClient.Code.WeiXin.Models.WXUser wx, string value, string column, string tagact, int tagid)
        {
            try
            {
                // The current tick count makes each request URL differ from the previous one.
                string url = WCClient.Code.Config.ServerURL + "api/DataInCustomItems?orgid=" + WCClient.Code.Config.AccountID + "&time=" + DateTime.Now.Ticks;
                Dictionary<string, string> list = new Dictionary<string, string>();
                list.Add("platformid", (wx.Seq).ToString());
                list.Add("bkaccount", wx.Owner);  //拥有者,登录账号
                list.Add("itemname", column);
                // Only the value is URL-encoded here; the other fields are passed as they stand.
                list.Add("itemvalu", HttpUtility.UrlEncode(value));
                list.Add("province", wx.Province);
                list.Add("city", wx.City);
                list.Add("nickname", wx.NickName);
                list.Add("sex", wx.Sex);
                list.Add("remarkname", wx.Owner + "_" + wx.Seq);
                // Tag fields are sent only when an action is given, so tagid is ignored when
                // tagact is empty.
                if (!string.IsNullOrEmpty(tagact))
                {
                    list.Add("tagact", tagact);
                    list.Add("tagid", tagid.ToString());
                }
                list.Add("platform", "wechat");
                string data = WCClient.Code.RequestCommon.HttpGetData(url, "", list);
                bool success = false;
                WCClient.Code.Models.CustomItem visitor = null;
                // An empty reply leaves success false and skips parsing entirely.
                if (string.Compare("", data) != 0)
                {
                    JObject jobj = JsonConvert.DeserializeObject(data) as JObject;
                    // Parsing continues only when Check_Bool on the error field returns false.
                    if (!WCClient.Code.Common.CheckData.Check_Bool(jobj["error"]))
                    {
                        success = true;
                        // success is set before deserializing, so a null customItem still counts
                        // as success but is neither stored nor pushed.
                        visitor = JsonConvert.DeserializeObject<WCClient.Code.Models.CustomItem>(jobj["data"]["customItem"].ToString());
                        if (visitor != null)
                        {
                            WCClient.Code.Data.CRMData crm = new WCClient.Code.Data.CRMData();
                            crm.UpdateCustomItem(visitor);
                            if (!string.IsNullOrEmpty(value) && string.Compare(column, "remark") == 0 && string.Compare(wx.RemarkName, value) != 0)
                            {
                                WCClient.Code.WeiXin.Services.ChatService serv = (WCClient.Code.WeiXin.Services.ChatService)WCClient.Code.WeiXin.Services.GlobalService.GetService(wx.Owner);
                                if (serv != null)
                                {
                                    bool res = serv.WxEditRemark(wx.UserName, value);
                                    if (res)
                                        wx.RemarkName = value;
                                }
                            }
                        }
                    }
                }

                // BeginInvoke queues the push onto the UI thread without waiting, and the handle
                // check avoids invoking on a form not yet shown or already closed.
                if (this.IsHandleCreated && !this.IsDisposed)
                {
                    this.BeginInvoke(new Action(() =>
                    {
                        if (success && visitor != null)
                            WCClient.Code.CustomDataAccess.PushCardData(visitor);
                    }));
                }

            }
            catch (Exception ex)
            {
                // Any failure, such as malformed JSON or a missing data.customItem path, ends here
                // and is only logged.
                WCClient.Code.Common.LogHelper.Log("PushSessionCard>>错误描述:" + ex.ToString());
            }

        }

    }
}
