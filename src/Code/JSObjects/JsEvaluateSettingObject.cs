/*
 * Bridges a settings page shown in a Chromium browser to the server. Five named JavaScript
 * functions start work on background delegates, which call the dictionary API or the form's
 * UpdateSettings and then marshal back to the UI thread to run page scripts. The page can then
 * show results or update its dictionary list. The dicts field is a local cache shared by these
 * handlers: bindDictionary fills it, and the add, save and delete paths then patch it. Until a
 * bind has succeeded, those patches do nothing. Failures are only logged, and some of them also
 * reach the page through a showError call.
 */
using System;
using System.Collections.Generic;
using System.Windows.Forms;
using Chromium;
using Chromium.Remote.Event;
using Chromium.WebBrowser;
using Newtonsoft.Json;
using Newtonsoft.Json.Linq;
using Net.HtmlUI;
using WCClient.Code;
using WCClient.Code.Models;
using WCClient.Code.Common;
using WCClient.Code.JSObjects;

namespace WCClient.Code.JSObjects
{
    /// <summary>
    /// Exposes its registered functions to page script as a JSObject; every handler below receives
    /// the script arguments through CfrV8HandlerExecuteEventArgs.
    /// </summary>
    public class JsEvaluateSettingObject : JSObject
    {
        /// <summary>
        /// The owning settings form supplies UpdateSettings, its browser control and the UI thread
        /// that every page callback is marshalled onto.
        /// </summary>
        private Forms.frmSetting _frmSetting;

        /// <summary>
        /// Clears the cache so the add, save and delete paths stay inert until a bind has loaded
        /// it.
        /// </summary>
        internal JsEvaluateSettingObject(Forms.frmSetting frm)
        {
            dicts = null;
            _frmSetting = frm;
            // Each AddFunction name is the identifier the page calls; renaming one breaks the
            // matching page script.
            this.AddFunction("bindDictionary").Execute += new CfrV8HandlerExecuteEventHandler(bindDictionary);
            this.AddFunction("addDictionary").Execute += new CfrV8HandlerExecuteEventHandler(addDictionary);
            this.AddFunction("saveDictionary").Execute += new CfrV8HandlerExecuteEventHandler(saveDictionary);
            this.AddFunction("deleteDictionary").Execute += new CfrV8HandlerExecuteEventHandler(deleteDictionary);
            this.AddFunction("updateSettings").Execute += new CfrV8HandlerExecuteEventHandler(updateSettings);
        }

        /// <summary>
        /// Takes one JSON object string as the first script argument and passes it, wrapped in a
        /// one-item list with 1L, to the form's UpdateSettings on a background delegate.
        /// </summary>
        private void updateSettings(object sender, CfrV8HandlerExecuteEventArgs e)
        {
            try
            {
                // Parse errors from a bad argument land in the outer catch and are only logged, so
                // the page gets no message.
                var data = JsonConvert.DeserializeObject<JObject>(((object[])e.Arguments)[0].ToString());
                if (data == null)
                {
                    return;
                }
                // Delegate BeginInvoke queues the work off the browser callback thread and returns
                // at once; nothing waits for or ends the call, so the outer catch sees only
                // failures that happen before queuing.
                new Action(() =>
                {
                    try
                    {
                        var dataList = new List<object>();
                        dataList.Add(data);
                        // A result of "-1" is handled as a failed call; any other text is parsed
                        // as a JSON object carrying a success field.
                        string result = _frmSetting.UpdateSettings(dataList, 1L);
                        var success = false;
                        JObject resultData = null;
                        // If the text is not "-1" but is also not a JSON object, resultData is
                        // null and the indexer throws, so the inner catch logs it and no page
                        // message is shown.
                        if (string.Compare("-1", result) != 0)
                        {
                            resultData = JsonConvert.DeserializeObject(result) as JObject;
                            if (!CheckData.Check_Bool(resultData["success"]))
                            {
                                success = true;
                            }
                        }
                        // Control.BeginInvoke needs a live window handle, so a form that is closed
                        // or not yet shown just drops the outcome.
                        if (!_frmSetting.IsHandleCreated || _frmSetting.IsDisposed)
                        {
                            return;
                        }
                        // Builds calls such as showSuccess('…'); in the main frame, with the
                        // message already wrapped in single quotes.
                        _frmSetting.BeginInvoke(new Action(() =>
                        {
                            if (success)
                                _frmSetting.Chromium.ExecuteJavascript(string.Format("{0}({1});", "showSuccess", "'保存成功'"));
                            else
                                _frmSetting.Chromium.ExecuteJavascript(string.Format("{0}({1});", "showError", "'操作失败'"));
                        }));
                    }
                    catch (Exception ex)
                    {
                        LogHelper.Log("JsEvaluateSettingObject.updateSettings: " + ex.ToString());
                    }
                }).BeginInvoke(null, null);
            }
            catch (Exception ex)
            {
                LogHelper.Log("JsEvaluateSettingObject.updateSettings: " + ex.ToString());
            }
        }

        /// <summary>
        /// Sends the page's new-dictionary fields to the server and, on success, adds the item the
        /// response returns to the cache and to the page.
        /// </summary>
        private void addDictionary(object sender, CfrV8HandlerExecuteEventArgs e)
        {
            try
            {
                // Skipped when the page passes no arguments; the JSON object's properties become
                // string request parameters.
                if (e.Arguments == null || e.Arguments.Length == 0)
                {
                    return;
                }
                var data = JsonConvert.DeserializeObject<JObject>(((object[])e.Arguments)[0].ToString());
                if (data == null)
                {
                    return;
                }
                new Action(() =>
                {
                    try
                    {
                        var param = new Dictionary<string, string>();
                        // A property value that is itself an object or array is sent as its JSON
                        // text, and a duplicate name would make Dictionary.Add throw.
                        foreach (JProperty property in data.Properties())
                        {
                            param.Add(property.Name, property.Value.ToString());
                        }
                        // The add, save, delete and bind requests share this URL, with the current
                        // tick count appended, and differ only in the operation name and
                        // parameters given to HttpGetData.
                        string url = Config.ServerURL + "/api/dict/getDictByID/" + Config.AccountID + "/" + DateTime.Now.Ticks.ToString();
                        var result = RequestCommon.HttpGetData(url, "addDictionary", param);
                        var success = false;
                        JObject resultData = null;
                        if (string.Compare("-1", result) != 0)
                        {
                            resultData = JsonConvert.DeserializeObject(result) as JObject;
                            if (!CheckData.Check_Bool(resultData["success"]))
                            {
                                success = true;
                                // The cached item comes from the response's list field, not from
                                // the submitted data, so any server-filled fields such as the id
                                // are kept.
                                this.AddDict(JsonConvert.DeserializeObject<DictionaryItem>(resultData["list"].ToString()));
                            }
                        }
                        if (!_frmSetting.IsHandleCreated || _frmSetting.IsDisposed)
                        {
                            return;
                        }
                        _frmSetting.BeginInvoke(new Action(() =>
                        {
                            if (success)
                            {
                                // The new item goes to the settingpage frame's appendDictionary as
                                // compact JSON, while the toast goes to the main frame.
                                _frmSetting.Chromium.Browser.GetFrame("settingpage").ExecuteJavaScript(string.Format("{0}({1});", "appendDictionary", JsonConvert.SerializeObject(resultData["list"], Formatting.None)));
                                _frmSetting.Chromium.ExecuteJavascript(string.Format("{0}({1});", "showSuccess", "'添加成功'"));
                            }
                            else
                            {
                                _frmSetting.Chromium.ExecuteJavascript(string.Format("{0}({1});", "showError", "'操作失败'"));
                            }
                        }));
                    }
                    catch (Exception ex)
                    {
                        LogHelper.Log("JsEvaluateSettingObject.addDictionary: " + ex.ToString());
                    }
                }).BeginInvoke(null, null);
            }
            catch (Exception ex)
            {
                LogHelper.Log("JsEvaluateSettingObject.addDictionary: " + ex.ToString());
            }
        }

        /// <summary>
        /// Sends an edited dictionary to the server, then swaps the cached entry that has the same
        /// dictid and tells the page to update it.
        /// </summary>
        private void saveDictionary(object sender, CfrV8HandlerExecuteEventArgs e)
        {
            try
            {
                // Unlike addDictionary there is no empty-argument check, so a call with no
                // arguments throws here and is only logged.
                var data = JsonConvert.DeserializeObject<JObject>(((object[])e.Arguments)[0].ToString());
                if (data == null)
                {
                    return;
                }
                new Action(() =>
                {
                    try
                    {
                        var param = new Dictionary<string, string>();
                        foreach (JProperty property in data.Properties())
                        {
                            param.Add(property.Name, property.Value.ToString());
                        }
                        string url = Config.ServerURL + "/api/dict/getDictByID/" + Config.AccountID + "/" + DateTime.Now.Ticks.ToString();
                        var result = RequestCommon.HttpGetData(url, "saveDictionary", param);
                        var success = false;
                        JObject resultData = null;
                        if (string.Compare("-1", result) != 0)
                        {
                            resultData = JsonConvert.DeserializeObject(result) as JObject;
                            if (!CheckData.Check_Bool(resultData["success"]))
                            {
                                success = true;
                                // The cache is refreshed from the submitted JSON rather than the
                                // response, so it holds exactly what the page sent, including its
                                // dictid.
                                var dict = JsonConvert.DeserializeObject<DictionaryItem>(data.ToString());
                                ChangeDict(dict);
                            }
                        }
                        if (!_frmSetting.IsHandleCreated || _frmSetting.IsDisposed)
                        {
                            return;
                        }
                        _frmSetting.BeginInvoke(new Action(() =>
                        {
                            if (success)
                            {
                                // The page's updateDictionary receives the same submitted object
                                // that was cached.
                                _frmSetting.Chromium.Browser.GetFrame("settingpage").ExecuteJavaScript(string.Format("{0}({1});", "updateDictionary", JsonConvert.SerializeObject(data, Formatting.None)));
                                _frmSetting.Chromium.ExecuteJavascript(string.Format("{0}({1});", "showSuccess", "'操作成功'"));
                            }
                            else
                            {
                                _frmSetting.Chromium.ExecuteJavascript(string.Format("{0}({1});", "showError", "'操作失败'"));
                            }
                        }));
                    }
                    catch (Exception ex)
                    {
                        LogHelper.Log("JsEvaluateSettingObject.saveDictionary: " + ex.ToString());
                    }
                }).BeginInvoke(null, null);
            }
            catch (Exception ex)
            {
                LogHelper.Log("JsEvaluateSettingObject.saveDictionary: " + ex.ToString());
            }
        }

        /// <summary>
        /// Loads the whole dictionary list on a background delegate; this call is what fills the
        /// cache used by the other handlers.
        /// </summary>
        private void bindDictionary(object sender, CfrV8HandlerExecuteEventArgs e)
        {
            new Action(InitDictData).BeginInvoke(null, null);
        }

        /// <summary>
        /// Deletes one dictionary by the numeric id in the first script argument, then removes it
        /// from the cache and from the page.
        /// </summary>
        private void deleteDictionary(object sender, CfrV8HandlerExecuteEventArgs e)
        {
            try
            {
                if (e.Arguments == null || e.Arguments.Length == 0)
                {
                    return;
                }
                // Check_Int yields 0 for text it cannot read, and 0 ends the call without a
                // request, so id 0 can never be deleted.
                int id = CheckData.Check_Int(((object[])e.Arguments)[0].ToString());
                if (id == 0)
                {
                    return;
                }
                new Action(() =>
                {
                    try
                    {
                        var param = new Dictionary<string, string>();
                        param.Add("id", id.ToString());
                        string url = Config.ServerURL + "/api/dict/getDictByID/" + Config.AccountID + "/" + DateTime.Now.Ticks.ToString();
                        var result = RequestCommon.HttpGetData(url, "deleteDictionary", param);
                        var success = false;
                        JObject data = null;
                        string message = string.Empty;
                        if (string.Compare("-1", result) != 0)
                        {
                            data = JsonConvert.DeserializeObject(result) as JObject;
                            // On the failing branch the server's message field is kept so a known
                            // reason can pick a more specific error text.
                            if (!CheckData.Check_Bool(data["success"]))
                            {
                                success = true;
                                this.DelDict(id);
                            }
                            else
                            {
                                message = CheckData.Check_String(data["message"]).ToString();
                            }
                        }
                        if (!_frmSetting.IsHandleCreated || _frmSetting.IsDisposed)
                        {
                            return;
                        }
                        _frmSetting.BeginInvoke(new Action(() =>
                        {
                            if (success)
                            {
                                // removeDictionary gets the bare number, for example
                                // removeDictionary(42);, with no quotes.
                                _frmSetting.Chromium.Browser.GetFrame("settingpage").ExecuteJavaScript(string.Format("{0}({1});", "removeDictionary", id.ToString()));
                                _frmSetting.Chromium.ExecuteJavascript(string.Format("{0}({1});", "showSuccess", "'操作成功'"));
                            }
                            else
                            {
                                string error = "'操作失败'";
                                // Only the exact message dict_in_use chooses the in-use text; any
                                // other message, or a "-1" result, gives the generic failure text.
                                if (string.Compare(message, "dict_in_use") == 0)
                                {
                                    error = "'该字典正在使用，无法删除'";
                                }
                                _frmSetting.Chromium.ExecuteJavascript(string.Format("{0}({1});", "showError", error));
                            }
                        }));
                    }
                    catch (Exception ex)
                    {
                        LogHelper.Log("JsEvaluateSettingObject.deleteDictionary:" + ex.ToString());
                    }
                }).BeginInvoke(null, null);
            }
            catch (Exception ex)
            {
                LogHelper.Log("JsEvaluateSettingObject.deleteDictionary:" + ex.ToString());
            }
        }
        /// <summary>
        /// Null until InitDictData succeeds; it is replaced as a whole on each bind and patched in
        /// place by AddDict, ChangeDict and DelDict from background threads.
        /// </summary>
        private List<DictionaryItem> dicts;
        /// <summary>
        /// 数据字典ajax请求
        /// </summary>
        private void InitDictData()
        {
            // Requests every dictionary with type=dict and mode=all, caches the returned list, and
            // hands it to the settingpage frame wrapped as {"data": [...]}.
            try
            {
                var param = new Dictionary<string, string>();
                param.Add("type", "dict");
                param.Add("mode", "all");
                string url = Config.ServerURL + "/api/dict/getDictByID/" + Config.AccountID + "/" + DateTime.Now.Ticks.ToString();
                var result = RequestCommon.HttpGetData(url, "getSDict", param);
                var success = false;
                JObject data = null;
                // The page receives an object, not the bare array, so bindDictionaryData reads the
                // list from its data property.
                var pageData = new JObject();
                if (string.Compare("-1", result) != 0)
                {
                    data = JsonConvert.DeserializeObject(result) as JObject;
                    if (!CheckData.Check_Bool(data["success"]))
                    {
                        // A successful bind replaces the cache, so edits made before it, which
                        // were no-ops on a null cache, are covered by the fresh list.
                        dicts = JsonConvert.DeserializeObject<List<DictionaryItem>>(data["list"].ToString());
                        pageData.Add("data", JToken.FromObject(dicts));
                        success = true;
                    }
                }
                if (!_frmSetting.IsHandleCreated || _frmSetting.IsDisposed)
                {
                    return;
                }
                // Success and failure are both reported on the UI thread; the error toast goes to
                // the main frame, not to settingpage.
                _frmSetting.BeginInvoke(new Action(() =>
                {
                    if (success)
                        _frmSetting.Chromium.Browser.GetFrame("settingpage").ExecuteJavaScript(string.Format("{0}({1});", "bindDictionaryData", JsonConvert.SerializeObject(pageData, Formatting.None)));
                    else
                        _frmSetting.Chromium.ExecuteJavascript(string.Format("{0}({1});", "showError", "'获取数据字典失败'"));
                }));
            }
            catch (Exception ex)
            {
                LogHelper.Log("JsEvaluateSettingObject.InitDictData: " + ex.ToString());
            }
        }
       
        /// <summary>
        /// Appends without a duplicate check; a null cache means no bind has succeeded yet, and the
        /// item is then left for the next bind to load.
        /// </summary>
        private void AddDict(DictionaryItem dict)
        {
            if (dicts == null)
            {
                return;
            }
            dicts.Add(dict);
        }

        /// <summary>
        /// Replaces every entry whose dictid matches, not just the first; if none match, the cache
        /// is unchanged and the item is not added.
        /// </summary>
        private void ChangeDict(DictionaryItem dict)
        {
            if (dicts == null)
            {
                return;
            }
            for (int i = 0; i < dicts.Count; i++)
            {
                if (dicts[i].dictid == dict.dictid)
                {
                    dicts[i] = dict;
                }
            }
        }

        /// <summary>
        /// Removes every entry with the given id, so duplicates are cleared too.
        /// </summary>
        private void DelDict(long dictId)
        {
            if (dicts == null)
            {
                return;
            }
            // Walking backwards keeps RemoveAt from skipping items: with ids [5, 5, 7] and dictId
            // 5, i=2 keeps 7, i=1 removes a 5, and i=0 removes the other, leaving [7]. A forward
            // loop would shift the second 5 into the removed slot and skip it.
            for (int i = dicts.Count - 1; i >= 0; i--)
            {
                if (dicts[i].dictid == dictId)
                {
                    dicts.RemoveAt(i);
                }
            }
        }
    }
}
