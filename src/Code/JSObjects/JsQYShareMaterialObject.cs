/*
 * Exposes three functions to the page in a Chromium-hosted form so it can list, add and hand back
 * materials. Each handler parses the first JavaScript argument as a JSON object. The list and add
 * handlers post to a server path on a background delegate, then marshal back to the form's UI
 * thread with form BeginInvoke and call page functions with the outcome. The form is the shared
 * state: it supplies AppID, the HTTP helper and the browser, and it receives the returned content.
 */
using Chromium.WebBrowser;
using Chromium.Remote.Event;
using Chromium;
using WCClient.Code.Common;
using System.Windows.Forms;
using System;
using Newtonsoft.Json;
using Newtonsoft.Json.Linq;

namespace WCClient.Code.JSObjects
{
    public class JsQYShareMaterialObject : JSObject
    {
        /// <summary>
        /// Functions are registered before materialForm is assigned; the handlers only read the
        /// field when the page calls them, after construction has finished.
        /// </summary>
        internal JsQYShareMaterialObject(Forms.frmQYShareMaterial frm)
        {



            #region 获取公众号素材列表
            this.AddFunction("getMaterialCount").Execute += new CfrV8HandlerExecuteEventHandler(getMaterialCount_Execute);

            #endregion

            #region 添加公众号素材
            this.AddFunction("addMaterial").Execute += new CfrV8HandlerExecuteEventHandler(addMaterial_Execute);

            #endregion

            #region 修改公众号素材
            this.AddFunction("modifyMaterial").Execute += new CfrV8HandlerExecuteEventHandler(modifyMaterial_Execute);

            this.materialForm = frm;
            #endregion



        }

        #region 获取公众号素材列表
        /// <summary>
        /// Expects an object with pagecount, offset (used as a 1-based page number), type, keyword
        /// and sort, and answers by calling LoadMaterialList or ReloadDataList100 on the page.
        /// </summary>
        void getMaterialCount_Execute(object sender, CfrV8HandlerExecuteEventArgs e)
        {
            try
            {
                // With no argument nothing happens and the page gets no callback.
                if (e.Arguments != null && e.Arguments.Length > 0)
                {
                    // Input that is not a JSON object throws here and is only logged by the outer
                    // catch.
                    JObject query = JsonConvert.DeserializeObject<JObject>(e.Arguments[0].ToString());
                    if (query == null)
                    {
                        return;
                    }
                    if (string.IsNullOrEmpty(materialForm.AppID))
                    {
                        return;
                    }

                    // The HTTP call runs on a pool thread through the delegate's BeginInvoke, so
                    // the JavaScript call returns at once. Nothing awaits the result, so failures
                    // must be handled by the inner catch.
                    new Action(() =>
                    {
                        try
                        {
                        string appid = materialForm.AppID;

                        int pagecount = CheckData.Check_Int(query["pagecount"]);
                        // A page size of 0 falls back to 15 rows.
                        pagecount = pagecount == 0 ? 15 : pagecount;
                        int pageindex = CheckData.Check_Int(query["offset"]);
                        string media_type = CheckData.Check_String(query["type"]);
                        string keyword = CheckData.Check_String(query["keyword"]);
                        string sort = CheckData.Check_String(query["sort"]);

                        var json = new JObject();

                        // Turns the page number into a record offset; for example, page 3 with 15
                        // rows gives (3 - 1) * 15 = 30.
                        json.Add("offset", (pageindex - 1) * pagecount);
                        json.Add("count", pagecount);
                        json.Add("appid", appid);
                        json.Add("type", media_type);
                        json.Add("keyword", keyword);
                        json.Add("sort", sort);
                        json.Add("accountId", Config.AccountID);

                        string url = "/API/getMaterialCount";
                        // News uses a different endpoint but receives the same request body.
                        if (media_type == "news")
                        {
                            url = "/API/queryHistoryList";
                        }

                        var res = materialForm.Http_Qy_Post(url, json);
                        // A null response ends the call silently, with no page callback.
                        if (res == null)
                        {
                            return;
                        }

                        JObject result = JsonConvert.DeserializeObject(res.Html) as JObject;
                        // The form may have closed while the request ran. Calling BeginInvoke on a
                        // disposed form or one without a handle would throw, so the call stops
                        // here.
                        if (!materialForm.IsHandleCreated || materialForm.IsDisposed)
                        {
                            return;
                        }

                        if (result == null)
                        {
                            materialForm.BeginInvoke(new Action(ShowListResultError));
                            return;
                        }

                        if (Convert.ToBoolean(result["error"]))
                        {
                            // An expired token clears the cached token before showing the tip, so
                            // a retry can fetch a fresh one.
                            if (result["errcode"].ToString() == "token_expired")
                            {
                                SettingCacheManager.ResetMPAccessToken();
                                materialForm.BeginInvoke(new Action(ShowTokenResetTip));
                            }
                            else
                            {
                                materialForm.BeginInvoke(new Action(ShowListFailed));
                            }
                            return;
                        }

                        // The result field holds JSON as a string, so it is parsed a second time.
                        JObject obj_data = JsonConvert.DeserializeObject(CheckData.Check_String(result["result"])) as JObject;
                        if (obj_data != null)
                        {
                            int total = CheckData.Check_Int(obj_data["total_count"]);
                            // Rounds up to whole pages: 31 items at 15 per page gives 31 / 15 ≈
                            // 2.07, so 3 pages; 0 items gives 0 pages.
                            int totalpage = (int)Math.Ceiling((double)total / (double)pagecount);

                            materialForm.BeginInvoke(new Action(() =>
                            {
                                // The items are put into the call as raw JSON. media_type is
                                // escaped into a single-quoted literal, and the page size is
                                // passed as a quoted string while the other counts are numbers.
                                materialForm.Chromium.ExecuteJavascript("LoadMaterialList(" + CheckData.Check_String(obj_data["item"]) + "," + pageindex.ToString() + "," + totalpage.ToString() + "," + total.ToString() + "," + JsonConvert.ToString(media_type, '\'') + ",'" + pagecount.ToString() + "')");
                            }));
                        }

                        }
                        catch (Exception ex)
                        {
                            LogHelper.Log("调用保存缩略图接口错误：" + ex.ToString());
                            // The same disposal check as above keeps BeginInvoke from running
                            // against a closed form.
                            if (materialForm.IsHandleCreated && !materialForm.IsDisposed)
                            {
                                materialForm.BeginInvoke(new Action(ShowListResultError));
                            }
                        }
                    }).BeginInvoke(null, null);
                }
            }
            catch (Exception ex)
            {
                LogHelper.Log("调用保存缩略图接口错误：" + ex.ToString());
            }
        }
        #endregion

        #region 添加公众号素材
        /// <summary>
        /// Forwards the page's object to the server after adding appid and accountId, then reports
        /// back through AddMaterialResult or ReloadDataList100.
        /// </summary>
        void addMaterial_Execute(object sender, CfrV8HandlerExecuteEventArgs e)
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
                    if (materialForm.AppID == "")
                    {
                        return;
                    }

                    new Action(() =>
                    {
                        // Add requires that the page object has no appid key. accountId is set
                        // through the indexer, so any value the page sent is replaced.
                        data.Add("appid", materialForm.AppID);
                        data["accountId"] = Config.AccountID;

                        var res = materialForm.Http_Qy_Post("/API/addMaterial", data);
                        if (res == null)
                        {
                            return;
                        }

                        JObject jobj = JsonConvert.DeserializeObject(res.Html) as JObject;
                        if (!materialForm.IsHandleCreated || materialForm.IsDisposed)
                        {
                            return;
                        }

                        // Three outcomes: an unparsable response, a server error flag, or success
                        // with the result passed to the page.
                        if (jobj == null)
                        {
                            materialForm.BeginInvoke(new Action(ShowAddResultError));
                        }
                        else if (Convert.ToBoolean(jobj["error"]))
                        {
                            materialForm.BeginInvoke(new Action(ShowAddFailed));
                        }
                        else
                        {
                            materialForm.BeginInvoke(new Action(() =>
                            {
                                // The server result is put into the call unquoted. The request's
                                // media value is echoed back as an escaped single-quoted string so
                                // the page can match the reply to what it sent.
                                materialForm.Chromium.ExecuteJavascript("AddMaterialResult(" + jobj["result"].ToString() + "," + JsonConvert.ToString(CheckData.Check_String(data["media"]), '\'') + ")");
                            }));
                        }

                    }).BeginInvoke(null, null);
                }
            }
            catch (Exception ex)
            {
                LogHelper.Log("调用缩略图接口错误：" + ex.ToString());
            }
        }
        #endregion

        #region 修改公众号素材
        /// <summary>
        /// Runs on the calling thread. It stores the page's data string in MediaContent and closes
        /// the form with DialogResult.OK, so whoever opened the dialog reads MediaContent
        /// afterwards.
        /// </summary>
        void modifyMaterial_Execute(object sender, CfrV8HandlerExecuteEventArgs e)
        {
            try
            {
                if (e.Arguments != null && e.Arguments.Length > 0)
                {
                    Newtonsoft.Json.Linq.JObject jobj = JsonConvert.DeserializeObject<JObject>(e.Arguments[0].ToString());
                    if (jobj == null)
                    {
                        return;
                    }
                    materialForm.MediaContent = CheckData.Check_String(jobj["data"]);
                    materialForm.DialogResult = DialogResult.OK;
                    materialForm.Close();
                }
            }
            catch (Exception ex)
            {
                LogHelper.Log("调用保存多维管理接口错误：" + ex.ToString());
            }

        }
        #endregion

        #region 小工具
        /// <summary>
        /// All helpers below call the page's ReloadDataList100 with a message. They touch the
        /// browser, so they are only ever queued onto the UI thread through BeginInvoke.
        /// </summary>
        private void ShowAddResultError()
        {
            materialForm.Chromium.ExecuteJavascript("ReloadDataList100('" + MessageTexts.GetDefaultErrorText() + "')");
        }

        private void ShowAddFailed()
        {
            materialForm.Chromium.ExecuteJavascript("ReloadDataList100('" + MessageTexts.GetDefaultErrorText() + "')");
        }

        private void ShowListResultError()
        {
            materialForm.Chromium.ExecuteJavascript("ReloadDataList100('" + MessageTexts.GetDefaultErrorText() + "')");
        }

        private void ShowTokenResetTip()
        {
            // Differs from the others only in showing the expired-token tip instead of the default
            // error text.
            materialForm.Chromium.ExecuteJavascript("ReloadDataList100('" + Tips.TokenExpired() + "')");
        }

        private void ShowListFailed()
        {
            materialForm.Chromium.ExecuteJavascript("ReloadDataList100('" + MessageTexts.GetDefaultErrorText() + "')");
        }
        #endregion

        #region 变量
        /// <summary>
        /// Set once in the constructor. It is read by every handler, including from background
        /// threads for AppID and Http_Qy_Post.
        /// </summary>
        private Forms.frmQYShareMaterial materialForm;
        #endregion
    }
}
