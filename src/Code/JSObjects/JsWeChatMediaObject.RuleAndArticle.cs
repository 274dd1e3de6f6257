/*
 * Two script-callable handlers share this form's request data and main window. GetReplyRule pages
 * the cached keyword reply rules and pushes one page as JSON to the menu frame's RefreshReplyRule
 * script. GetArticle gets an access token, posts it to the article endpoint, and shows one of
 * three views depending on the reply. Both post UI work through BeginInvoke and log any exception
 * instead of rethrowing.
 */
using Chromium.WebBrowser;
using Net.HtmlUI;
using Newtonsoft.Json;
using Newtonsoft.Json.Linq;
using System;
using System.Collections.Generic;
using System.ComponentModel.Design;
using System.Linq;
using System.Windows.Forms;
using WCClient.Code.Common;
using WCClient.Code.Models;

namespace WCClient.Code.JSObjects
{
    public partial class JsWeChatMediaObject : JSObject
    {
        public void GetReplyRule()
        {
            try
            {
                int op = CheckData.Check_Int(this.data[JsSend.key_Op]);
                // Only the get operation is handled; any other op value does nothing.
                if (op == JsSend.key_Op_Get)
                {
                    int curPage = CheckData.Check_Int(this.data["cur_page"]);
                    int itemCount = CheckData.Check_Int(this.data["item_count"]);
                    // With no cached rules, no page is sent, so the script is not called at all.
                    if (this.keyReplyRules != null && this.keyReplyRules.Count > 0)
                    {
                        int cout = this.keyReplyRules.Count;
                        JObject replyobj = new JObject();

                        // Ceiling gives a partial last page, e.g. 23 rules at 10 per page gives 3
                        // pages.
                        int maxPage = (int)Math.Ceiling(cout / (itemCount * 1.0));

                        // Pages are 1-based: page 3 of 10 skips 20 and takes the remaining 3.
                        IEnumerable<ReplyRuleItem> query = this.keyReplyRules.Skip((curPage - 1) * itemCount).Take(itemCount);
                        replyobj.Add("rule_list", JToken.FromObject(query));
                        replyobj.Add("cur_page", curPage);
                        replyobj.Add("item_count", itemCount);
                        replyobj.Add("max_page", maxPage);
                        replyobj.Add("total_count", cout);

                        // BeginInvoke throws if the window handle does not exist yet, so the call
                        // is skipped until the form is live and not disposed.
                        if (this.m_Main.IsHandleCreated && !this.m_Main.IsDisposed)
                        {
                            this.m_Main.BeginInvoke((Action)(() =>
                            {
                                this.m_Main.Chromium.Browser.GetFrame("wechat16-menu").ExecuteJavaScript("RefreshReplyRule(" + replyobj.ToString() + ")");
                            }));
                        }
                    }
                }
            }
            catch (Exception ex)
            {
                LogHelper.Log("执行函数GetReplyRule出现错误:" + ex.ToString());
            }
        }

        public void GetArticle()
        {
            try
            {
                TokenItem token = SettingCacheManager.GetMPAccessToken(true);
                // Without a token, nothing is requested or shown.
                if (token == null)
                {
                    return;
                }

                JObject data = new JObject();
                data.Add("token", CheckData.Check_String(token.token));

                string dataRes = this.m_Main.WeChat_Token_HttpRequest(URLMgr.WXMPHost + URLMgr.KeyReplyArticleGetURL, data, "");
                // A reply equal to Config.ErrorCode.请求成功 ends the method with no view change.
                if (string.Compare(Config.ErrorCode.请求成功, dataRes) == 0)
                {
                    return;
                }
                // A reply that is JSON but not an object gives null here and shows the network
                // hint; malformed JSON throws and is only logged.
                JObject payload = JsonConvert.DeserializeObject(dataRes) as JObject;
                if (m_Main.IsHandleCreated && !m_Main.IsDisposed)
                {
                    if (null == payload)
                    {
                        m_Main.BeginInvoke(new Action(this.ShowNetworkErrorHint));
                        return;
                    }

                    // A missing "result" converts to false, which shows the no-right hint.
                    bool dataResult = Convert.ToBoolean(payload["result"]);

                    if (dataResult)
                    {
                        m_Main.BeginInvoke(new Action(this.ShowMediaCenter));
                    }
                    else
                    {
                        m_Main.BeginInvoke(new Action(this.ShowNoAddRightHint));
                    }
                }
            }
            catch (Exception ex)
            {
                LogHelper.Log("执行函数GetArticle出现错误:" + ex.ToString());
            }
        }
    }
}
