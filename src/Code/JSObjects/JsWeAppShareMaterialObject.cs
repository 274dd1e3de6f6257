/*
 * Lets a Chromium page hosted in frmWeAppShareMaterial browse paged media, load one material and
 * hand a chosen item's content back to the form. Page calls arrive as V8 callbacks carrying a JSON
 * string. Listing and loading each start an asynchronous delegate that adds the cached access
 * token and the form's AppID, posts to the form's HTTP helper, then uses the form's BeginInvoke to
 * return to the UI thread before calling page JavaScript with the result or an error tip. A
 * missing token or an empty AppID ends the request silently, and handler exceptions are logged
 * rather than thrown back into the page.
 */
using Chromium.Remote.Event;
using Chromium.WebBrowser;
using Newtonsoft.Json;
using Newtonsoft.Json.Linq;
using System;
using WCClient.Code.Common;
using WCClient.Forms;

namespace WCClient.Code.JSObjects
{
    public class JsWeAppShareMaterialObject : JSObject
    {
        /// <summary>
        /// Owning form; its AppID, HTTP helper and Chromium control are used by every request, and
        /// selectMaterial writes the chosen content back to it.
        /// </summary>
        frmWeAppShareMaterial materialForm;
        internal JsWeAppShareMaterialObject(frmWeAppShareMaterial frm)
            : base()
        {
            this.materialForm = frm;
            // The page-side names differ from the handlers: sendRequest lists media, openWin loads
            // one material and close selects an item.
            this.AddFunction("sendRequest").Execute += new CfrV8HandlerExecuteEventHandler(loadMedias);
            this.AddFunction("openWin").Execute += new CfrV8HandlerExecuteEventHandler(loadMaterial);
            this.AddFunction("close").Execute += new CfrV8HandlerExecuteEventHandler(selectMaterial);
        }

        /// <summary>
        /// Only the first argument is read and must parse to a JSON object; the HTTP call is pushed
        /// off the callback thread so the V8 handler returns at once.
        /// </summary>
        void loadMaterial(object sender, CfrV8HandlerExecuteEventArgs e)
        {
            try
            {
                if (e.Arguments != null && e.Arguments.Length > 0)
                {
                    var data = JsonConvert.DeserializeObject<JObject>(e.Arguments[0].ToString());
                    if (data == null)
                    {
                        return;
                    }
                    // No AppID means no request and no message to the page.
                    if (materialForm.AppID == "")
                    {
                        return;
                    }
                    Action action = () => requestMaterial(data);
                    action.BeginInvoke(null, null);
                }
            }
            catch (Exception ex)
            {
                LogHelper.Log("getMaterial返回值:" + ex.ToString());
            }
        }

        /// <summary>
        /// Runs off the UI thread; it writes access_token and appid into the page's own object,
        /// which is then sent as the request body.
        /// </summary>
        void requestMaterial(JObject data)
        {
            var accessToken = SettingCacheManager.GetMPAccessToken(true);
            if (accessToken == null)
            {
                return;
            }
            data.Add("access_token", accessToken.token);
            data.Add("appid", materialForm.AppID);
            string ret = materialForm.WeChatProgramClientHttpRequest("wxapp/material/get", data, "");
            JObject jobj = null;
            // An empty response leaves jobj null, so the page gets the request-failed tip.
            if (string.Compare("", ret) != 0)
            {
                jobj = JsonConvert.DeserializeObject(ret) as JObject;
            }
            // The form may have closed while the request was pending, and BeginInvoke needs a live
            // window handle.
            if (!materialForm.IsHandleCreated || materialForm.IsDisposed)
            {
                return;
            }
            if (jobj == null)
            {
                materialForm.BeginInvoke(new Action(showRequestFailed));
            }
            else if (Convert.ToBoolean(jobj["err"]))
            {
                materialForm.BeginInvoke(new Action(showMaterialError));
            }
            else
            {
                materialForm.BeginInvoke(new Action(() =>
                {
                    // The media JSON is spliced in as a JavaScript literal, and the requested
                    // media_id is passed back as a single-quoted string.
                    materialForm.Chromium.ExecuteJavascript("showMaterial(" + jobj["media"].ToString() + ",'" + CheckData.Check_String(data["media_id"]) + "');");
                }));
            }
        }

        void loadMedias(object sender, CfrV8HandlerExecuteEventArgs e)
        {
            try
            {
                if (e.Arguments != null && e.Arguments.Length > 0)
                {
                    var data = JsonConvert.DeserializeObject<JObject>(e.Arguments[0].ToString());
                    if (data == null)
                    {
                        return;
                    }
                    if (materialForm.AppID == "")
                    {
                        return;
                    }
                    Action action = () => requestMedias(data);
                    action.BeginInvoke(null, null);
                }
            }
            catch (Exception ex)
            {
                LogHelper.Log("loadMedias返回值:" + ex.ToString());
            }
        }

        /// <summary>
        /// Reads paging and filter fields from the page object into a new parameter object; a
        /// missing or zero pagecount falls back to 15.
        /// </summary>
        void requestMedias(JObject data)
        {
            var accessToken = SettingCacheManager.GetMPAccessToken(true);
            if (accessToken == null)
            {
                return;
            }
            string appid = materialForm.AppID;
            string media_type = CheckData.Check_String(data["media_type"]);
            string type = CheckData.Check_String(data["type"]);
            int pagecount = CheckData.Check_Int(data["pagecount"]);
            pagecount = pagecount == 0 ? 15 : pagecount;
            int pageindex = CheckData.Check_Int(data["pageindex"]);
            string search = CheckData.Check_String(data["search"]);
            JObject jobj_param = new JObject();
            // Turns the 1-based page number into an item offset, e.g. page 3 at 15 per page sends
            // 30; page 0 or a missing value gives a negative offset.
            jobj_param.Add("pageindex", (pageindex - 1) * pagecount);
            jobj_param.Add("count", pagecount);
            jobj_param.Add("appid", appid);
            jobj_param.Add("access_token", accessToken.token);
            jobj_param.Add("media_type", media_type);
            jobj_param.Add("type", type);
            jobj_param.Add("search", search);
            string ret = materialForm.WeChatProgramClientHttpRequest("wxapp/material/list", jobj_param, "");
            if (!materialForm.IsHandleCreated || materialForm.IsDisposed)
            {
                return;
            }
            // Parsing and error display happen later in showMedias on the UI thread, because
            // checkResult may call page JavaScript.
            materialForm.BeginInvoke(new Action(() => showMedias(ret, pagecount, pageindex, media_type)));
        }

        /// <summary>
        /// Any error tip has already been shown by checkResult, so a failed result just returns.
        /// </summary>
        void showMedias(string ret, int pagecount, int pageindex, string media_type)
        {
            JObject jobj = checkResult(ret);
            if (jobj == null || !CheckData.Check_Bool(jobj["success"]))
            {
                return;
            }
            JObject media = JsonConvert.DeserializeObject<JObject>(jobj["media"].ToString());
            int total_count = CheckData.Check_Int(media["total_count"]);
            // Page count rounds up, e.g. 31 items at 15 per page gives 3 pages.
            int all_count = (int)Math.Ceiling((double)total_count / (double)pagecount);
            // media_type is inserted without quotes, so the page receives it as a JavaScript
            // expression, while pagecount is sent as a quoted string.
            materialForm.Chromium.ExecuteJavascript("updateMedias(" + jobj["media"].ToString() + "," + pageindex.ToString() + "," + all_count.ToString() + "," + total_count.ToString() + "," + media_type + ",'" + pagecount.ToString() + "');");
        }

        /// <summary>
        /// Returns null for an empty or non-JSON response; otherwise returns the parsed object with
        /// an added success flag that is true only when err is false.
        /// </summary>
        JObject checkResult(string ret)
        {
            bool success = false;
            JObject jobj = null;
            string errcode = string.Empty;
            if (string.Compare("", ret) != 0)
            {
                try
                {
                    jobj = JsonConvert.DeserializeObject(ret) as JObject;
                }
                catch (JsonException)
                {
                    jobj = null;
                }
                if (jobj == null)
                {
                    return null;
                }
                // On error, the listed errcodes each get their own tip in the page, and every
                // other code gets the generic request-failed tip.
                if (!CheckData.Check_Bool(jobj["err"]))
                {
                    success = true;
                }
                else
                {
                    errcode = CheckData.Check_String(jobj["errcode"]);
                    string message = Tips.RequestFailed();
                    if (jobj["errcode"].ToString() == "61012")
                    {
                        materialForm.Chromium.ExecuteJavascript("errorMsg('" + Tips.ErrorTip1() + "');");
                    }
                    else if (jobj["errcode"].ToString() == "89002")
                    {
                        materialForm.Chromium.ExecuteJavascript("errorMsg('" + Tips.ErrorTip2() + "');");
                    }
                    else if (jobj["errcode"].ToString() == "40013")
                    {
                        materialForm.Chromium.ExecuteJavascript("errorMsg('" + Tips.ErrorTip3() + "');");
                    }
                    else if (jobj["errcode"].ToString() == "40001")
                    {
                        // Clears the cached token for this code before telling the page it has
                        // expired.
                        SettingCacheManager.ResetMPAccessToken();
                        materialForm.Chromium.ExecuteJavascript("errorMsg('" + Tips.TokenExpired() + "');");
                    }
                    else
                    {
                        materialForm.Chromium.ExecuteJavascript("errorMsg('" + message + "');");
                    }
                    LogHelper.Log("获取数据失败，错误码:" + errcode);
                }
            }
            // An empty response skips this and returns null, which callers treat like failure.
            if (jobj != null)
            {
                jobj.Add("success", success);
            }
            return jobj;
        }

        /// <summary>
        /// Stores the item's content on the form and closes it with DialogResult.OK, so whatever
        /// opened the dialog can read MediaContent.
        /// </summary>
        void selectMaterial(object sender, CfrV8HandlerExecuteEventArgs e)
        {
            try
            {
                if (e.Arguments != null && e.Arguments.Length > 0)
                {
                    JObject jobj = JsonConvert.DeserializeObject<JObject>(e.Arguments[0].ToString());
                    if (jobj == null)
                    {
                        return;
                    }
                    materialForm.MediaContent = CheckData.Check_String(jobj["content"]);
                    materialForm.DialogResult = System.Windows.Forms.DialogResult.OK;
                    materialForm.Close();
                }
            }
            catch (Exception ex)
            {
                LogHelper.Log("loadMaterial返回值:" + ex.ToString());
            }
        }

        void showRequestFailed()
        {
            materialForm.Chromium.ExecuteJavascript("errorMsg('" + Tips.RequestFailed() + "');");
        }

        /// <summary>
        /// Shows the same generic tip as showRequestFailed, so the page cannot tell a server error
        /// from an empty response.
        /// </summary>
        void showMaterialError()
        {
            materialForm.Chromium.ExecuteJavascript("errorMsg('" + Tips.RequestFailed() + "');");
        }
    }
}
