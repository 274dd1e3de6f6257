/*
 * Two background requests for a cloud task view each attach a cached access token, post to a
 * server endpoint through the control's token-aware HTTP helper, and report back to the page. The
 * message list handler pages through tasks and hands the list and page counts to a page script
 * function. The article read handler forwards the caller's payload and reports only success or
 * failure. Both parse the JSON reply, then marshal every UI callback to the control's thread with
 * BeginInvoke.
 */
using System;
using Chromium;
using Chromium.WebBrowser;
using System.Windows.Forms;
using Newtonsoft.Json;
using Newtonsoft.Json.Linq;
using WCClient.Code.Common;
using WCClient.Code.Models;
using NPOI.SS.UserModel;
using NPOI.XSSF.UserModel;
using NPOI.HSSF.UserModel;

namespace WCClient.Code.JSObjects
{
    public partial class JsMPCloudTaskObject : JSObject
    {
        private void MPCloud_GetMsgList(JObject data)
        {
            int number = CheckData.Check_Int(data["number"]);
            int pagecount = CheckData.Check_Int(data["pagecount"]);
            string aid = CheckData.Check_String(data["aid"]);
            string url = CheckData.Check_String(data["url"]);
            string type = CheckData.Check_String(data["type"]);
            string keyword = CheckData.Check_String(data["keyword"]);
            JObject send_par_data = new JObject();
            // The incoming number is a 1-based page index turned into a row offset: page 3 with
            // pagecount 10 sends number 20.
            send_par_data.Add("number", (number - 1) * pagecount);
            send_par_data.Add("count", pagecount);
            send_par_data.Add("aid", aid);
            send_par_data.Add("url", url);
            send_par_data.Add("type", type);
            send_par_data.Add("keyword", keyword);
            TokenItem token = SettingCacheManager.GetMPAccessToken(true);
            // With no token the request is abandoned silently, and no callback reaches the page.
            if (token == null)
            {
                return;
            }
            send_par_data.Add("token", CheckData.Check_String(token.token));
            string send_output = this.xzUC.WeChat_Token_HttpRequest("Cbash/get_next_tasklist", send_par_data, "");
            // An empty reply also ends without any callback.
            if (string.Compare("", send_output) != 0)
            {
                JObject obj_data = null;
                var send_json_temp = JsonConvert.DeserializeObject(send_output) as JObject;
                // BeginInvoke needs a live window handle, so a closed or not-yet-created control
                // ends the work here.
                if (!this.xzUC.IsHandleCreated || this.xzUC.IsDisposed)
                {
                    return;
                }
                if (send_json_temp == null)
                {
                    this.xzUC.BeginInvoke(new Action(MsgListRequestFailed));
                    return;
                }
                // For this endpoint a true flag marks an error.
                if (Convert.ToBoolean(send_json_temp["flag"]))
                {
                    //错误处理
                    if (send_json_temp["content"].ToString() == "系统错误")
                    {
                        // The system-error content is treated as an expired token: the cached
                        // token is cleared before the page is told.
                        SettingCacheManager.ResetMPAccessToken();
                        this.xzUC.BeginInvoke(new Action(MsgListTokenExpired));
                        return;
                    }
                    this.xzUC.BeginInvoke(new Action(MsgListLoadFailed));
                    return;
                }
                // The entity field holds a nested JSON string that is parsed separately.
                obj_data = JsonConvert.DeserializeObject(CheckData.Check_String(send_json_temp["entity"])) as JObject;
                if (obj_data != null)
                {
                    int total = CheckData.Check_Int(obj_data["total"]);
                    // Rounds up, so total 25 with pagecount 10 gives 3 pages.
                    int totalpage = (int)Math.Ceiling((double)total / (double)pagecount);
                    // The list JSON is spliced unquoted into the script call as an array or object
                    // literal, followed by page count, total and the original 1-based page number.
                    this.xzUC.BeginInvoke(new Action(delegate () { this.xzUC.Chromium.ExecuteJavascript("MpCloudTask_GetMpTaskTraceFinish(" + CheckData.Check_String(obj_data["list"]) + "," + totalpage.ToString() + "," + total.ToString() + "," + number.ToString() + ")"); }));
                }
                else
                {
                    this.xzUC.BeginInvoke(new Action(MsgListDataEmpty));
                }
            }
        }

        private void MPCloud_GetArticleRead(JObject data)
        {
            TokenItem token = SettingCacheManager.GetMPAccessToken(true);
            if (token == null)
            {
                return;
            }
            // This writes into the caller's object, which must not already have a token property,
            // since JObject.Add rejects duplicate names.
            data.Add("token", CheckData.Check_String(token.token));
            string token_result = this.xzUC.WeChat_Token_HttpRequest("cben/get_cbash_token_request", data, "");
            if (string.Compare("", token_result) != 0)
            {
                var token_temp = JsonConvert.DeserializeObject(token_result) as JObject;
                if (!this.xzUC.IsHandleCreated || this.xzUC.IsDisposed)
                {
                    return;
                }
                if (token_temp == null)
                {
                    this.xzUC.BeginInvoke(new Action(ArticleReadRequestFailed));
                    return;
                }
                // Unlike the list request, here a false flag is the failure case.
                bool boo = Convert.ToBoolean(token_temp["flag"]);
                if (!boo)
                {
                    //错误处理
                    this.xzUC.BeginInvoke(new Action(ArticleReadFailed));
                }
                else
                {
                    this.xzUC.BeginInvoke(new Action(ArticleReadFinished));
                }
            }
        }
    }
}
