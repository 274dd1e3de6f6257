/*
 * Exposes three functions to the page hosted in the owning form's Chromium browser, each reading
 * its first argument as a JSON object. GetMaterialData and GetMaterialDetails check the form's
 * AppID, then move the work onto a background thread through Action.BeginInvoke. There they attach
 * a cached access token, post through the form's WeChat_Token_HttpRequest, and marshal the result
 * back with frm.BeginInvoke. The page then receives ShowTip, FillList or FillData calls.
 * RefreshToken instead runs synchronously: it copies values from the page onto the form and closes
 * it.
 */
using Chromium.Remote.Event;
using Chromium.WebBrowser;
using Newtonsoft.Json;
using Newtonsoft.Json.Linq;
using System;
using System.Linq.Expressions;
using System.Web;
using WCClient.Code.Common;
using WCClient.Forms;

namespace WCClient.Code.JSObjects
{
    public class JsMPMaterialObject : JSObject
    {
        /// <summary>
        /// Supplies AppID, the HTTP helper and the browser; the background work reads it after the
        /// handler has returned.
        /// </summary>
        private frmMPMaterial frm;

        internal JsMPMaterialObject(frmMPMaterial frm)
           : base()
        {
            this.frm = frm;
            // These names are the function names the page script calls; each Execute event is
            // routed to the matching private handler.
            this.AddFunction("GetMaterialData").Execute += new CfrV8HandlerExecuteEventHandler(GetMaterialData);
            this.AddFunction("GetMaterialDetails").Execute += new CfrV8HandlerExecuteEventHandler(GetMaterialDetails);
            this.AddFunction("RefreshToken").Execute += new CfrV8HandlerExecuteEventHandler(RefreshToken);
        }

        /// <summary>
        /// Posts the page's object to the card endpoint with token and appid added, then hands
        /// dest_url back to the page along with the appMsgStashToken the page sent.
        /// </summary>
        private void GetMaterialDetails(object sender, CfrV8HandlerExecuteEventArgs e)
        {
            try
            {
                if (e.Arguments != null && e.Arguments.Length > 0)
                {
                    JObject data = null;
                    data = Newtonsoft.Json.JsonConvert.DeserializeObject<JObject>(e.Arguments[0].ToString());
                    if (data == null)
                        return;
                    // Without an app id nothing is requested and the page gets no tip.
                    if (frm.AppID == "")
                        return;
                    new Action(delegate ()
                    {
                        JObject jobj = null;
                        // If no token can be obtained the work stops without notifying the page.
                        Models.TokenItem token = SettingCacheManager.GetMPAccessToken(true);
                        if (token == null)
                            return;
                        // JObject.Add throws if the page's object already carries a token or appid
                        // property.
                        data.Add("token", (JToken)token.token);
                        data.Add("appid", (JToken)frm.AppID);
                        string c = frm.WeChat_Token_HttpRequest("https://mp.weixin.qq.com/cgi-bin/operate_appmsg_card?sub=get",
                                                                       data,
                                                                       "");
                        // An empty response leaves jobj null, which is reported below as a load
                        // failure.
                        if (string.Compare("", c) != 0)
                            jobj = JsonConvert.DeserializeObject(c) as JObject;
                        // The form may have closed while the request ran; invoking onto a disposed
                        // or handle-less control would throw, so the result is dropped.
                        if (!frm.IsHandleCreated || frm.IsDisposed)
                            return;
                        if (jobj == null)
                        {
                            frm.BeginInvoke(new Action(delegate ()
                            {
                                frm.Chromium.ExecuteJavascript("ShowTip('" + TipText.LoadFailed() + "')");
                            }));
                            return;
                        }
                        // A missing flag makes the indexer return null, and Convert.ToBoolean of
                        // null is false, so the response counts as valid.
                        if (Convert.ToBoolean(jobj["is_token_invalid"]))
                        {
                            frm.BeginInvoke(new Action(delegate ()
                            {
                                frm.Chromium.ExecuteJavascript("ShowTip('" + TipText.LoadFailed() + "')");
                            }));
                            return;
                        }
                        frm.BeginInvoke(new Action(delegate ()
                        {
                            // JavaScriptStringEncode escapes quotes and backslashes so each value
                            // stays inside its single-quoted literal in the script.
                            frm.Chromium.ExecuteJavascript(
                             "FillData('" + HttpUtility.JavaScriptStringEncode(CheckData.Check_String(jobj["dest_url"])) + "','" + HttpUtility.JavaScriptStringEncode(CheckData.Check_String(data["appMsgStashToken"])) + "')");
                        }));
                    }).BeginInvoke(null, null);
                }
            }
            catch (Exception ex)
            {
                // Only parsing and scheduling errors reach this catch, and the page is not told
                // about them.
                LogHelper.Log("GetMaterialDetails error:" + ex.ToString());
            }
        }

        /// <summary>
        /// Copies appdata, content and contenttype from the page onto the form and closes it with
        /// DialogResult.OK, so whoever showed the form can read these fields afterwards.
        /// </summary>
        private void RefreshToken(object sender, CfrV8HandlerExecuteEventArgs e)
        {
            try
            {
                if (e.Arguments == null || e.Arguments.Length == 0)
                    return;
                JObject data = Newtonsoft.Json.JsonConvert.DeserializeObject<JObject>(e.Arguments[0].ToString());
                if (data == null)
                    return;
                frm.AppData = CheckData.Check_String(data["appdata"]);
                frm.Content = CheckData.Check_String(data["content"]);
                frm.Contenttype = CheckData.Check_Int(data["contenttype"]);
                frm.DialogResult = System.Windows.Forms.DialogResult.OK;
                frm.Close();
            }
            catch (Exception ex)
            {
                LogHelper.Log("RefreshToken error:" + ex.ToString());
            }
        }

        /// <summary>
        /// Requests one page of items and sends the list plus paging figures to the page's
        /// FillList.
        /// </summary>
        private void GetMaterialData(object sender, CfrV8HandlerExecuteEventArgs e)
        {
            try
            {
                if (e.Arguments != null && e.Arguments.Length > 0)
                {
                    JObject data = null;
                    data = Newtonsoft.Json.JsonConvert.DeserializeObject<JObject>(e.Arguments[0].ToString());
                    if (data == null)
                        return;
                    if (frm.AppID == "" || frm.AppID == null)
                        return;
                    new Action(delegate ()
                    {
                        string appid = frm.AppID;
                        int pagecount = CheckData.Check_Int(data["pagecount"]);
                        // A pagecount of 0 falls back to 15 items per page.
                        pagecount = pagecount == 0 ? 15 : pagecount;
                        int pageindex = CheckData.Check_Int(data["begin"]);
                        string media_type = CheckData.Check_String(data["media_type"]);
                        string keyword = CheckData.Check_String(data["keyword"]);
                        string sorttype = CheckData.Check_String(data["sorttype"]);
                        JObject postData = new JObject();
                        // begin arrives as a 1-based page number and is turned into an item
                        // offset: page 3 at 15 per page gives begin 30.
                        postData.Add("begin", (JToken)((pageindex - 1) * pagecount));
                        postData.Add("count", (JToken)pagecount);
                        postData.Add("appid", (JToken)appid);
                        postData.Add("media_type", (JToken)media_type);
                        postData.Add("keyword", (JToken)keyword);
                        postData.Add("sorttype", (JToken)sorttype);
                        Models.TokenItem token = SettingCacheManager.GetMPAccessToken(true);
                        if (token == null)
                            return;
                        postData.Add("token", (JToken)CheckData.Check_String(token.token));
                        string url = "https://mp.weixin.qq.com/cgi-bin/appmsg?action=list_card";
                        // Text items use a different list endpoint; every other media_type uses
                        // the card list.
                        if (media_type == "text")
                            url = "https://mp.weixin.qq.com/cgi-bin/appmsgtext?action=list";
                        string result = frm.WeChat_Token_HttpRequest(url,
                                                                   postData,
                                                                   "");
                        // Unlike the details handler, an empty response ends silently with no tip.
                        if (string.Compare("", result) == 0)
                            return;
                        JObject jobj = JsonConvert.DeserializeObject(result) as JObject;
                        if (!frm.IsHandleCreated || frm.IsDisposed)
                            return;
                        if (jobj == null)
                        {
                            frm.BeginInvoke(new Action(delegate ()
                            {
                                frm.Chromium.ExecuteJavascript("ShowTip('" + TipText.LoadFailed() + "')");
                            }));
                            return;
                        }
                        if (Convert.ToBoolean(jobj["is_token_invalid"]))
                        {
                            // Code -1 resets the cached token, so the next GetMPAccessToken call
                            // cannot reuse it, and the user is told the login expired.
                            if (jobj["code"].ToString() == "-1")
                            {
                                SettingCacheManager.ResetMPAccessToken();
                                frm.BeginInvoke(new Action(delegate ()
                                {
                                    frm.Chromium.ExecuteJavascript("ShowTip('" + TipText.LoginExpired() + "')");
                                }));
                                return;
                            }
                            frm.BeginInvoke(new Action(delegate ()
                            {
                                frm.Chromium.ExecuteJavascript("ShowTip('" + TipText.LoadFailed() + "')");
                            }));
                            return;
                        }
                        // dest_url carries a JSON document as a string, so it is parsed a second
                        // time to reach total and list.
                        JObject obj_data = JsonConvert.DeserializeObject(CheckData.Check_String(jobj["dest_url"])) as JObject;
                        if (obj_data == null)
                            return;
                        int total = CheckData.Check_Int(obj_data["total"]);
                        // Rounds up so a partial last page counts: total 31 at 15 per page gives
                        // ceil(2.07) = 3, and total 0 gives 0.
                        int totalpage = (int)Math.Ceiling((double)total / (double)pagecount);
                        frm.BeginInvoke(new Action(delegate ()
                        {
                            // The list goes to the page as encoded JSON text, and pageindex is
                            // echoed back unchanged so the page knows which page it received.
                            frm.Chromium.ExecuteJavascript("FillList('" + HttpUtility.JavaScriptStringEncode(CheckData.Check_String(obj_data["list"]))
                                + "','" + pageindex.ToString()
                                + "','" + totalpage.ToString()
                                + "','" + total.ToString()
                                + "','" + HttpUtility.JavaScriptStringEncode(media_type)
                                + "','" + pagecount.ToString() + "')");
                        }));
                    }).BeginInvoke(null, null);
                }
            }
            catch (Exception ex)
            {
                LogHelper.Log("GetMaterialData error:" + ex.ToString());
            }
        }
    }

}
