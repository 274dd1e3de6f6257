/*
 * Exposes three functions to the page shown in the material form's embedded Chromium browser: one
 * copies the page's chosen item onto the form and closes it as OK, one fetches a page of material
 * from a list endpoint, and one posts new material to a create endpoint. The fetch and create
 * handlers do their token and HTTP work through an asynchronous delegate call, then return to the
 * form's UI thread with BeginInvoke before running page script. Results reach the page only
 * through script calls such as LoadMaterialList, SaveAndSendSuccess and ShowMessage. Every handler
 * reads the form, so it must outlive this object.
 */
using Chromium.Remote.Event;
using Chromium.WebBrowser;
using Newtonsoft.Json;
using Newtonsoft.Json.Linq;
using System;
using System.Windows.Forms;
using WCClient.Code.Common;
using WCClient.Code.Models;
using WCClient.Forms;

namespace WCClient.Code.JSObjects
{
    public class JsWeAppMaterialObject : JSObject
    {
        /// <summary>
        /// The form this object reads AppID from, writes results into and invokes onto; it is set
        /// once in the constructor.
        /// </summary>
        private frmWeAppMaterial materialForm;

        /// <summary>
        /// Registers the function names that page script calls; each handler expects its first
        /// argument to be a JSON object string.
        /// </summary>
        internal JsWeAppMaterialObject(frmWeAppMaterial frm)
        {
            //注册JS对象方法保存本地
            base.AddFunction("SaveContent").Execute += new CfrV8HandlerExecuteEventHandler(this.JsSaveContent);
            //注册JS对象方法分页获取素材列表
            base.AddFunction("GetContent").Execute += new CfrV8HandlerExecuteEventHandler(JsGetContent);
            //注册JS对象方法保存推送到小程序
            base.AddFunction("SaveAndSend").Execute += new CfrV8HandlerExecuteEventHandler(JsSaveAndSend);
            this.materialForm = frm;
        }

        //保存
        private void JsSaveContent(object sender, CfrV8HandlerExecuteEventArgs e)
        {
            try
            {
                // A call with no argument is ignored; a JSON "null" argument deserializes to null
                // and also returns early, while malformed text throws and is logged by the catch
                // below.
                if (e.Arguments != null && e.Arguments.Length > 0)
                {
                    var data = Newtonsoft.Json.JsonConvert.DeserializeObject<Newtonsoft.Json.Linq.JObject>(e.Arguments[0].ToString());
                    if (data == null)
                    {
                        return;
                    }

                    // Values are stored on the form before DialogResult is set, so the code that
                    // opened the form can read AppData, Content and Contenttype once it returns.
                    materialForm.AppData = CheckData.Check_String(data["appdata"]);
                    materialForm.Content = CheckData.Check_String(data["content"]);
                    materialForm.Contenttype = CheckData.Check_Int(data["contenttype"]);
                    materialForm.DialogResult = DialogResult.OK;
                    materialForm.Close();
                }
            }
            catch (Exception ex)
            {
                LogHelper.Log("保存数据到本地报错：" + ex.ToString());
            }
        }

        //分页查询素材
        private void JsGetContent(object sender, CfrV8HandlerExecuteEventArgs e)
        {
            try
            {
                if (e.Arguments != null && e.Arguments.Length > 0)
                {
                    JObject data = JsonConvert.DeserializeObject<JObject>(e.Arguments[0].ToString());
                    if (data == null)
                    {
                        return;
                    }
                    // Without an AppID no request is sent and the page gets no callback at all.
                    if (materialForm.AppID == "")
                    {
                        return;
                    }
                    // The token fetch and HTTP request run asynchronously through the delegate's
                    // BeginInvoke, so this callback returns at once and the page hears back only
                    // when LoadMaterialList or ShowMessage is later invoked.
                    new Action(delegate
                    {
                        // With no token the request is dropped silently, with no message to the
                        // page.
                        TokenItem token = SettingCacheManager.GetMPAccessToken(true);
                        if (token == null)
                        {
                            return;
                        }
                        string appid = materialForm.AppID;
                        string mediaType = CheckData.Check_String(data["type"]);
                        string keyword = CheckData.Check_String(data["keyword"]);
                        int pagecount = CheckData.Check_Int(data["pagesize"]);
                        // A missing or zero pagesize falls back to 15 rows.
                        pagecount = pagecount == 0 ? 15 : pagecount;
                        // The page sends "offset" as a 1-based page number, which is turned into a
                        // row offset below: page 3 with 15 rows gives offset 30.
                        int pageindex = CheckData.Check_Int(data["offset"]);
                        string order = CheckData.Check_String(data["order"]);
                        JObject request = new JObject();
                        request.Add("offset", (pageindex - 1) * pagecount);
                        request.Add("count", pagecount);
                        request.Add("access_appid", appid);
                        request.Add("accessToken", token.token);
                        request.Add("type", mediaType);
                        request.Add("keyword", keyword);
                        request.Add("order", order);
                        string requestJson = materialForm.WeChatProgramClientHttpRequest("sql/appmaterial/list", request, "");
                        // Checked after the request because the form may have been closed
                        // meanwhile, and BeginInvoke needs a live window handle.
                        if (!materialForm.IsHandleCreated || materialForm.IsDisposed)
                        {
                            return;
                        }
                        materialForm.BeginInvoke(new Action(delegate
                        {
                            // ParseResult runs on the UI thread because its error branch calls
                            // ExecuteJavascript.
                            JObject jObject = ParseResult(requestJson);
                            if (!CheckData.Check_Bool(jObject["success"]))
                            {
                                return;
                            }
                            // The data object is parsed again to read total_count: a total of 31
                            // with 15 rows per page gives Math.Ceiling(2.07) = 3 pages.
                            JObject list = JsonConvert.DeserializeObject<JObject>(jObject["data"].ToString());
                            int total = CheckData.Check_Int(list["total_count"]);
                            int pages = (int)Math.Ceiling((double)total / (double)pagecount);
                            // Server and page strings pass through ToJsString so quotes and
                            // backslashes cannot break the script; the numbers are passed as
                            // quoted strings.
                            materialForm.Chromium.ExecuteJavascript("LoadMaterialList(" + ToJsString(jObject["data"].ToString()) + ",'" + pageindex.ToString() + "','" + pages.ToString() + "','" + total.ToString() + "'," + ToJsString(mediaType) + ",'" + pagecount.ToString() + "')");
                        }));
                    }).BeginInvoke(null, null);
                }
            }
            catch (Exception ex)
            {
                LogHelper.Log("查看某个素材的内容：" + ex.ToString());
            }
        }

        //解析返回结果
        private JObject ParseResult(string result)
        {
            // Always returns a JObject carrying a "success" flag. Empty or unparsable text yields
            // an empty object with success false, and a body whose "error" is not true yields
            // success true. Otherwise errcode picks the message shown through ShowMessage, success
            // stays false, and the code is logged.
            bool success = false;
            JObject jObject = null;
            string errcode = string.Empty;
            if (string.Compare(string.Empty, result) != 0)
            {
                try
                {
                    jObject = JsonConvert.DeserializeObject(result) as JObject;
                }
                catch (JsonException)
                {
                    jObject = null;
                }
            }
            if (jObject == null)
            {
                jObject = new JObject();
            }
            else if (!CheckData.Check_Bool(jObject["error"]))
            {
                success = true;
            }
            else
            {
                errcode = CheckData.Check_String(jObject["errcode"]);
                string message = ErrorMessages.GetDefault();
                string code = errcode;
                if (code == "unauthorized")
                {
                    materialForm.Chromium.ExecuteJavascript("ShowMessage('" + ErrorMessages.GetUnauthorized() + "')");
                }
                else if (code == "not_bound")
                {
                    materialForm.Chromium.ExecuteJavascript("ShowMessage('" + ErrorMessages.GetNotBound() + "')");
                }
                else if (code == "limited")
                {
                    materialForm.Chromium.ExecuteJavascript("ShowMessage('" + ErrorMessages.GetLimited() + "')");
                }
                else if (code == "token_invalid")
                {
                    // For token_invalid the cached token is reset before the page is told.
                    SettingCacheManager.ResetMPAccessToken();
                    materialForm.Chromium.ExecuteJavascript("ShowMessage('" + ErrorMessages.GetTokenInvalid() + "')");
                }
                else
                {
                    materialForm.Chromium.ExecuteJavascript("ShowMessage('" + message + "')");
                }
                LogHelper.Log("素材请求返回错误：" + errcode);
            }
            jObject.Add("success", success);
            return jObject;
        }

        //保存调用
        private void JsSaveAndSend(object sender, CfrV8HandlerExecuteEventArgs e)
        {
            try
            {
                if (e.Arguments != null && e.Arguments.Length > 0)
                {
                    JObject jdata = JsonConvert.DeserializeObject<JObject>(e.Arguments[0].ToString());
                    if (jdata == null)
                    {
                        return;
                    }
                    if (materialForm.AppID == "")
                    {
                        return;
                    }
                    new Action(delegate
                    {
                        TokenItem token = SettingCacheManager.GetMPAccessToken(true);
                        if (token == null)
                        {
                            return;
                        }
                        // The page's own object is extended with the token and app id and sent
                        // whole, so its "callback" field travels with the request and is echoed
                        // back to SaveAndSendSuccess.
                        jdata.Add("accessToken", token.token);
                        jdata.Add("access_appid", materialForm.AppID);
                        string wXJsonResponseBody = materialForm.WeChatProgramClientHttpRequest("sql/appmaterial/create", jdata, "");
                        JObject jObject = null;
                        // An empty response leaves jObject null, which is reported through
                        // ShowEmptyResultError.
                        if (string.Compare(string.Empty, wXJsonResponseBody) != 0)
                        {
                            jObject = JsonConvert.DeserializeObject(wXJsonResponseBody) as JObject;
                        }
                        if (!materialForm.IsHandleCreated || materialForm.IsDisposed)
                        {
                            return;
                        }
                        if (jObject == null)
                        {
                            materialForm.BeginInvoke(new Action(this.ShowEmptyResultError));
                            return;
                        }
                        // Convert.ToBoolean of a missing "error" token (null) is false, so a body
                        // without that key counts as success.
                        if (Convert.ToBoolean(jObject["error"]))
                        {
                            materialForm.BeginInvoke(new Action(this.ShowResultError));
                        }
                        else
                        {
                            materialForm.BeginInvoke(new Action(delegate
                            {
                                materialForm.Chromium.ExecuteJavascript("SaveAndSendSuccess(" + ToJsString(jObject["data"].ToString()) + "," + ToJsString(CheckData.Check_String(jdata["callback"])) + ")");
                            }));
                        }
                    }).BeginInvoke(null, null);
                }
            }
            catch (Exception ex)
            {
                // This catch covers only the work done before the asynchronous delegate starts;
                // exceptions thrown inside the delegate do not reach it.
                LogHelper.Log("素材编辑=保存循环中未定义的错误：" + ex.ToString());
            }
        }

        //生成单引号括起的JS字符串字面量
        private static string ToJsString(string value)
        {
            // Produces a single-quoted JavaScript literal with quotes and backslashes escaped:
            // it's becomes 'it\'s', and null becomes ''.
            return JsonConvert.ToString(value ?? string.Empty, '\'');
        }

        /// <summary>
        /// Both error helpers show the same default message and are written as named methods so
        /// they can be handed to BeginInvoke as Actions.
        /// </summary>
        private void ShowEmptyResultError()
        {
            materialForm.Chromium.ExecuteJavascript("ShowMessage('" + ErrorMessages.GetDefault() + "')");
        }

        private void ShowResultError()
        {
            materialForm.Chromium.ExecuteJavascript("ShowMessage('" + ErrorMessages.GetDefault() + "')");
        }
    }
}
