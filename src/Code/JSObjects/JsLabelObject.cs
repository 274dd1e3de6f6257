/*
 * Exposes label management to the settings page's JavaScript as four functions: getCache,
 * addLabel, updateLabel and deleteLabel. Each handler reads its arguments on the calling thread,
 * then runs the HTTP request on a background delegate. When the form is still alive it switches
 * back to the form's UI thread to call page script with the result. A successful getCache fills an
 * in-memory list of DictionaryItem. Later add, update and delete calls keep that list in step with
 * the server, and they leave it untouched while it is still null.
 */
using System;
using System.Collections.Generic;
using Chromium.WebBrowser;
using System.Windows.Forms;
using WCClient.Forms;
using WCClient.Code.Common;
using Newtonsoft.Json;
using Chromium;
using Net.HtmlUI;
using WCClient.Code.Models;
using Chromium.Remote.Event;
using Newtonsoft.Json.Linq;

namespace WCClient.Code.JSObjects
{
    public class JsLabelObject : JSObject
    {
        #region 私有方法
        /// <summary>
        /// Owning settings form; it supplies the Chromium browser that callbacks run script in and
        /// the UI thread they are marshalled onto.
        /// </summary>
        frmSetting _frm = null;
        /// <summary>
        /// Label cache; it stays null until getCache succeeds, and every cache helper returns early
        /// on null rather than creating the list.
        /// </summary>
        List<DictionaryItem> _list = null;

        /// <summary>
        /// 添加到缓存
        /// </summary>
        /// <param name="dic"></param>
        private void AddCache(DictionaryItem dic)
        {
            // Adds nothing before the first successful load, so the list only ever grows from a
            // server snapshot.
            if (_list == null) { return; }
            _list.Add(dic);
         }
        
        /// <summary>
        /// 更新缓存
        /// </summary>
        /// <param name="dic"></param>
        private void UpdateCache(DictionaryItem dic)
        {

            if (_list == null) { return; }

            // Replaces every entry whose dictid matches, not just the first one, so duplicate ids
            // all receive the new object.
            for (int i = 0; i < _list.Count; i++)
            {
                if (_list[i].dictid == dic.dictid)
                {
                    _list[i] = dic;
                }
            }
        }

        /// <summary>
        /// 删除缓存
        /// </summary>
        /// <param name="id"></param>
        private void DeleteCache(long id)
        {
            if (_list == null) { return; }
            // Walks backward so RemoveAt does not shift unvisited items: for ids [5,7,5] deleting
            // 5 removes index 2, keeps 7, removes index 0, leaving [7].
            for (int i =_list.Count - 1; i >= 0; i--)
            {
                if (_list[i].dictid == id)
                {
                    _list.RemoveAt(i);
                }
            }
        }
        #endregion


        /// <summary>
        /// Each AddFunction call registers a name callable from page script, and its Execute event
        /// is wired to the matching handler below.
        /// </summary>
        internal JsLabelObject(frmSetting frm)
        {
            _frm = frm;
            this.AddFunction("getCache").Execute += new CfrV8HandlerExecuteEventHandler(GetCacheExecuted);
            this.AddFunction("deleteLabel").Execute += new CfrV8HandlerExecuteEventHandler(DeleteLabelExecuted);
            this.AddFunction("updateLabel").Execute += new CfrV8HandlerExecuteEventHandler(UpdateLabelExecuted);
            this.AddFunction("addLabel").Execute += new CfrV8HandlerExecuteEventHandler(AddLabelExecuted);
        }

        void GetCacheExecuted(object sender, CfrV8HandlerExecuteEventArgs e)
        {
            // Action.BeginInvoke runs the body on a thread-pool thread so the network call does
            // not block the V8 callback; nothing waits on its result.
            new Action(() =>
            {
                try
                {
                    System.Collections.Generic.Dictionary<string, string> param = new System.Collections.Generic.Dictionary<string, string>();
                    param.Add("data", "");
                    string url = Config.ServerURL +"/wechat/frontPages/szzx/getLabel.htm?accountid=" + Config.AccountID +"&_=" + DateTime.Now.Ticks;
                    string result = RequestCommon.HttpGetData(url, "SzzxMethodController_WC.cs/getLabel", param);
                    bool success = false;
                    JObject jData = null;
                    // A response equal to the literal string "code" is treated as failure without
                    // parsing; any other text is parsed as a JSON object.
                    if (string.Compare("code", result) != 0)
                    {
                        jData = JsonConvert.DeserializeObject(result) as JObject;
                        // Success is a "code" value that CheckData.Check_Bool reads as false; only
                        // then is the "data" array taken.
                        if (!CheckData.Check_Bool(jData["code"]))
                        {
                            // Replaces the whole cache with the server's list, so earlier local
                            // edits are superseded by this snapshot.
                            _list = JsonConvert.DeserializeObject<List<DictionaryItem>>(jData["data"].ToString());
                            success = true;
                        }
                    }
                    // Skips the UI callback when the form has no handle or is disposed, since
                    // BeginInvoke on the form needs a live handle.
                    if (_frm.IsHandleCreated && !_frm.IsDisposed)
                    {
                        // Marshals back to the form's thread because the browser and form are
                        // touched from here on.
                        _frm.BeginInvoke(new Action(() =>
                        {
                            if (success)
                            {
                                // Serializes the same "data" token without indentation so it drops
                                // straight into the script call as a JavaScript literal.
                                string script = "getLabelCallback(" + JsonConvert.SerializeObject(jData["data"], Formatting.None) + ")";
                                _frm.Chromium.Browser.GetFrame("").ExecuteJavaScript(script);
                            }
                            else
                            {
                                _frm.Chromium.ExecuteJavascript("showError('" + ResourceText.LoadFailed() + "')");
                            }
                        }));
                    }
                }
                catch (Exception ex)
                {
                    // Exceptions are only logged with the function name; the page receives no
                    // error message in that case.
                    LogHelper.Log("getCache: " + ex.ToString());
                }
            }).BeginInvoke(null, null);
        }

        void DeleteLabelExecuted(object sender, CfrV8HandlerExecuteEventArgs e)
        {
            if (e.Arguments == null || e.Arguments.Length == 0)
            {
                return;
            }
            // The id is read from the first script argument before the background work starts, so
            // the closure captures a plain int.
            int id = CheckData.Check_Int(((object[])e.Arguments)[0].ToString());
            new Action(() =>
            {
                try
                {
                    System.Collections.Generic.Dictionary<string, string> param = new System.Collections.Generic.Dictionary<string, string>();
                    // The label id is the only parameter sent; the URL is the same one used for
                    // loading, and only the second argument to HttpGetData differs.
                    param.Add("dictid", id.ToString());
                    string url = Config.ServerURL + "/wechat/frontPages/szzx/getLabel.htm?accountid=" + Config.AccountID  + "&_=" + DateTime.Now.Ticks;
                    string result = RequestCommon.HttpGetData(url, "SzzxMethodController_WC.cs/deleteLabel", param);
                    bool success = false;
                    JObject jData = null;
                    String error = string.Empty;
                    if (string.Compare("code", result) != 0)
                    {
                        jData = JsonConvert.DeserializeObject(result) as JObject;
                        if (!CheckData.Check_Bool(jData["code"]))
                        {
                            success = true;
                            // The cache is pruned only after the server reports success.
                            DeleteCache(id);
                        }
                        else
                        {
                            // On failure the server's "data" field holds an error keyword, checked
                            // below.
                            error = CheckData.Check_String(jData["data"]);
                        }
                    }
                    if (_frm.IsHandleCreated && !_frm.IsDisposed)
                    {
                        _frm.BeginInvoke(new Action(() =>
                        {
                            if (success)
                            {
                                // Tells the page which id to remove using the local id, not
                                // anything returned by the server.
                                string script = "deletelabel(" + id.ToString() + ")";
                                _frm.Chromium.Browser.GetFrame("").ExecuteJavaScript(script);
                                _frm.Chromium.ExecuteJavascript("showSuccess('" + ResourceText.DeleteSuccess() + "')");
                                SynchCommonData.ReportActionLog(EnumActionModule.szzx, EnumActionKind.szzx_bq, EnumActionSub.delete, "删除标签成功", "");
                            }
                            else
                            {
                                // The keyword "inuse" yields the delete-refused message; any other
                                // failure, including a "code" response, shows the generic failure
                                // text.
                                _frm.Chromium.ExecuteJavascript("showError('" + (string.Compare(error, "inuse") == 0 ? ResourceText.DeleteRefused() : ResourceText.OperationFailed()) + "')");
                            }
                        }));
                    }
                }
                catch (Exception ex)
                {
                    LogHelper.Log("deleteLabel: " + ex.ToString());
                }
            }).BeginInvoke(null, null);
        }

        void UpdateLabelExecuted(object sender, CfrV8HandlerExecuteEventArgs e)
        {
            if (e.Arguments == null || e.Arguments.Length == 0)
            {
                return;
            }
            // Parses the first script argument as a JSON object; each of its properties becomes
            // one request parameter below.
            var result = JsonConvert.DeserializeObject<JObject>(((object[])e.Arguments)[0].ToString());
            new Action(() =>
            {
                try
                {
                    System.Collections.Generic.Dictionary<string, string> param = new System.Collections.Generic.Dictionary<string, string>();
                    var jParam = result.Properties();
                    foreach (JProperty item in jParam)
                    {
                        // Property values are sent in their ToString form, so nested objects or
                        // arrays go over as JSON text.
                        param.Add(item.Name, item.Value.ToString()); 
                    }
                    string url = Config.ServerURL + "/wechat/frontPages/szzx/getLabel.htm?accountid=" + Config.AccountID + "&_=" + DateTime.Now.Ticks;
                    string requestReturn = RequestCommon.HttpGetData(url, "SzzxMethodController_WC.cs/updateLabel", param);
                    bool success = false;
                    JObject jData = null;
                    String error = string.Empty;
                    if (string.Compare("code", requestReturn) != 0)
                    {                     
                        jData = JsonConvert.DeserializeObject(requestReturn) as JObject;
                        if (!CheckData.Check_Bool(jData["code"]))
                        {
                            success = true;
                            // The cache entry is rebuilt from the object the page sent, not from
                            // the server reply, so the cache holds whatever fields the page
                            // supplied.
                            DictionaryItem newItem = JsonConvert.DeserializeObject<DictionaryItem>(result.ToString());
                            UpdateCache(newItem);
                        }
                        else
                        {
                            error = CheckData.Check_String(jData["data"]);
                        }
                    }
                    if (_frm.IsHandleCreated && !_frm.IsDisposed)
                    {
                        _frm.BeginInvoke(new Action(() =>
                        {
                            if (success)
                            {
                                // Echoes the page's own object back to addeditcallback, the same
                                // callback that addLabel uses with server data.
                                string script = "addeditcallback(" + JsonConvert.SerializeObject(result, Formatting.None) + ")";
                                _frm.Chromium.Browser.GetFrame("").ExecuteJavaScript(script);
                                _frm.Chromium.ExecuteJavascript("showSuccess('" + ResourceText.UpdateSuccess() + "')");
                                SynchCommonData.ReportActionLog(EnumActionModule.szzx, EnumActionKind.szzx_bq, EnumActionSub.update, "修改标签成功", "");
                            }
                            else
                            {
                                // JsonConvert.ToString with a single-quote delimiter produces a
                                // quoted, escaped JavaScript string; an empty error falls back to
                                // the generic failure text.
                                _frm.Chromium.ExecuteJavascript("showError(" + JsonConvert.ToString(string.IsNullOrEmpty(error) ? ResourceText.OperationFailed() : error, '\'', StringEscapeHandling.EscapeNonAscii) + ")");
                            }
                        }));
                    }
                }
                catch (Exception ex)
                {
                    LogHelper.Log("updateLabel: " + ex.ToString());
                }
            }).BeginInvoke(null, null);
        }

        void AddLabelExecuted(object sender, CfrV8HandlerExecuteEventArgs e)
        {
            if (e.Arguments == null || e.Arguments.Length == 0)
            {
                return;
            }
            // Same argument handling as updateLabel: one JSON object whose properties become the
            // request parameters.
            var result = JsonConvert.DeserializeObject<JObject>(((object[])e.Arguments)[0].ToString());
            new Action(() =>
            {
                try
                {
                    System.Collections.Generic.Dictionary<string, string> param = new System.Collections.Generic.Dictionary<string, string>();
                    var jParam = result.Properties();
                    foreach (JProperty item in jParam)
                    {
                        param.Add(item.Name, item.Value.ToString());
                    }
                    
                    string url = Config.ServerURL + "/wechat/frontPages/szzx/getLabel.htm?accountid=" + Config.AccountID + "&_=" + DateTime.Now.Ticks;
                    string requestReturn = RequestCommon.HttpGetData(url, "SzzxMethodController_WC.cs/addLabel", param);

                    bool success = false;
                    JObject jData = null;
                    String error = string.Empty;
                    if (string.Compare("code", requestReturn) != 0)
                    {

                        jData = JsonConvert.DeserializeObject(requestReturn) as JObject;
                        if (!CheckData.Check_Bool(jData["code"]))
                        {
                            success = true;
                            // Unlike update, the cached item comes from the server's "data" reply,
                            // which carries the new label as stored there.
                            AddCache(JsonConvert.DeserializeObject<DictionaryItem>(jData["data"].ToString()));
                        }
                        else
                        {
                            error = CheckData.Check_String(jData["data"]);
                        }
                    }
                    if (_frm.IsHandleCreated && !_frm.IsDisposed)
                    {
                        _frm.BeginInvoke(new Action(() =>
                        {
                            if (success)
                            {
                                // The page receives the server's version of the new label, so it
                                // sees any values assigned by the server.
                                string script = "addeditcallback(" + JsonConvert.SerializeObject(jData["data"], Formatting.None) + ")";
                                _frm.Chromium.Browser.GetFrame("").ExecuteJavaScript(script);
                                _frm.Chromium.ExecuteJavascript("showSuccess('" + ResourceText.AddSuccess() + "')");
                                SynchCommonData.ReportActionLog(EnumActionModule.szzx, EnumActionKind.szzx_bq, EnumActionSub.add, "增加标签成功", "");
                            }
                            else
                            {
                                // The server's error text is shown verbatim when present;
                                // non-ASCII characters are escaped so the script literal stays
                                // plain ASCII.
                                _frm.Chromium.ExecuteJavascript("showError(" + JsonConvert.ToString(string.IsNullOrEmpty(error) ? ResourceText.OperationFailed() : error, '\'', StringEscapeHandling.EscapeNonAscii) + ")");
                            }
                        }));
                    } 
                }
                catch (Exception ex)
                {
                    // Logged failures include parsing errors in the server reply.
                    LogHelper.Log("addLabel: " + ex.ToString());
                }
            }).BeginInvoke(null, null);
        }
    }
}
