using System;
using System.Collections.Generic;
using System.Runtime.CompilerServices;
using System.Web;
using Net.HtmlUI;
using Newtonsoft.Json;
using Newtonsoft.Json.Linq;
using WCClient.Code;
using WCClient.Code.Common;
using WCClient.Code.Models;
using WCClient.Code.WeiXin.Models;
using WCClient.Code.WeiXin.Services;

namespace WCClient.Forms
{
    /// <summary>
    /// 访客面板的客户信息(备注、标签等)：页面对象 JsMainRightObject 的 SaveCustomInfo 交来一列的值，提交到服务器
    /// (微信联系人的由 SaveWeChatCustomInfo 交来，按联系人提交，见 frmMain_CustomerInfo.cs 的 RequestCustomerData)
    /// </summary>
    public partial class frmMain : Formium
    {
        [MethodImpl(MethodImplOptions.NoInlining)]
        public void SaveCustomInfo(JObject data)
        {
            try
            {
                if (data == null)
                {
                    return;
                }
                string visitorid = (string) data["visitorid"];
                EnumSelectedKind kind = (EnumSelectedKind) Convert.ToInt32(data["kind"]);
                string column = (string) data["column"];
                // The page sends the value URL-encoded, so it is decoded before saving.
                string value = HttpUtility.UrlDecode((string) data["value"]);
                string tagact = string.Empty;
                long tagid = 0L;
                // Without "tagact" the save goes out with an empty action and tagid 0; "tagid" is
                // only read when "tagact" is present.
                if (data["tagact"] != null)
                {
                    tagact = (string) data["tagact"];
                    tagid = Convert.ToInt64(data["tagid"]);
                }
                new Action(() => this.SaveCustomInfoToServer(visitorid, column, value, tagact, tagid)).BeginInvoke(null, null);
            }
            catch (Exception exception)
            {
                LogHelper.WriteLog("保存客户信息时发生异常:" + exception.ToString());
            }
        }

        [MethodImpl(MethodImplOptions.NoInlining)]
        public void SaveWeChatCustomInfo(JObject data)
        {
            try
            {
                if (data == null)
                {
                    return;
                }
                // visitorid has the form "accountId|openId", and any further segments are ignored.
                // A value with no '|' makes split[1] throw, and the catch below logs it.
                string visitorId = data["visitorid"].ToString();
                string[] split = visitorId.Split(new char[] { '|' });
                string accountId = split[0];
                string openId = split[1];
                ChatContext context = GlobalContext.GetChatContext(accountId);
                // An unknown account or contact ends the save silently, with no log entry.
                if (context == null)
                {
                    return;
                }
                WXUser wx = context.GetContactInAll(openId) as WXUser;
                if (wx == null)
                {
                    return;
                }
                string column = (string) data["column"];
                string value = HttpUtility.UrlDecode((string) data["value"]);
                string tagact = string.Empty;
                long tagid = 0L;
                if (data["tagact"] != null)
                {
                    tagact = (string) data["tagact"];
                    tagid = Convert.ToInt64(data["tagid"]);
                }
                new Action(() => this.RequestCustomerData(wx, column, value, (int) tagid, tagact)).BeginInvoke(null, null);
            }
            catch (Exception exception)
            {
                LogHelper.WriteLog("保存微信客户信息时发生异常:" + exception.ToString());
            }
        }

        /// <summary>
        /// 把访客的一列客户信息提交到服务器：字段与 frmMain.UpdateVisitorInfo.cs 的 UpdateVisitorInfo(微信用户)相同，
        /// 按访客编号提交到访客接口(同 frmMain.VisitorApi.cs)
        /// </summary>
        private void SaveCustomInfoToServer(string visitorid, string column, string value, string tagact, long tagid)
        {
            try
            {
                var param = new Dictionary<string, string>();
                param.Add("visitorid", visitorid);
                param.Add("column", column);
                param.Add("value", HttpUtility.UrlEncode(value));
                // 标签只在有标签动作时成对提交
                if (!string.IsNullOrEmpty(tagact))
                {
                    param.Add("tagact", tagact);
                    param.Add("tagid", tagid.ToString());
                }
                param.Add("act", "update");

                string url = Config.ServerURL + "/api/visitor?customtoken=" + Config.AccountID + "&_=" + DateTime.Now.Ticks;
                string result = RequestCommon.HttpGetData(url, "/API/CRM/cancel.do", param);

                JObject json = string.Compare("", result) == 0 ? null : JsonConvert.DeserializeObject(result) as JObject;
                if (json == null || CheckData.Check_Bool(json["error"]))
                {
                    LogHelper.Log("SaveCustomInfoToServer 保存客户信息失败:" + result);
                }
            }
            catch (Exception ex)
            {
                LogHelper.Log("SaveCustomInfoToServer error:" + ex.ToString());
            }
        }
    }
}
