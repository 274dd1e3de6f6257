/*
 * Exposes five functions to page script in the settings browser: they load, add, edit and delete
 * work order columns, and save a sort setting. Each handler parses its argument on the calling
 * thread, then runs a delegate on a background thread that calls the server API or the form's
 * UpdateSettings. It then marshals the outcome back to the form with BeginInvoke, which runs
 * script in the page. workOrderColumnList holds the column list from the last successful load. The
 * add, edit and delete handlers patch that list after a server success, but change nothing until a
 * load has filled it.
 */
using System;
using System.Collections.Generic;
using System.Windows.Forms;
using Chromium;
using Chromium.Remote;
using Chromium.WebBrowser;
using Newtonsoft.Json;
using Newtonsoft.Json.Linq;
using Net.HtmlUI;
using WCClient.Code.Common;
using WCClient.Code.Models;

namespace WCClient.Code.JSObjects
{
    public partial class JsWorkOrderSettingObject : JSObject
    {
        /// <summary>
        /// The owning form supplies the Chromium browser that results are pushed to and the control
        /// used to marshal callbacks onto the UI thread.
        /// </summary>
        private Forms.frmSetting settingForm;
        /// <summary>
        /// Stays null until loadWorkOrderColumns succeeds, and the add, edit and remove helpers do
        /// nothing while it is null. It is replaced and changed from background threads, not from
        /// the UI thread.
        /// </summary>
        private List<DictionaryItem> workOrderColumnList = null;

        /// <summary>
        /// Each name passed to AddFunction is what page script calls, and each handler receives the
        /// script arguments in e.Arguments.
        /// </summary>
        internal JsWorkOrderSettingObject(Forms.frmSetting frm)
        {
            this.settingForm = frm;
            this.AddFunction("getWorkOrderColumn").Execute += getWorkOrderColumn;
            this.AddFunction("addWorkOrderColumn").Execute += addWorkOrderColumn;
            this.AddFunction("editWorkOrderColumn").Execute += editWorkOrderColumn;
            this.AddFunction("setFilterColumn").Execute += setFilterColumn;
            this.AddFunction("setSortColumn").Execute += setSortColumn;
        }
        #region Work Order Columns
        /// <summary>
        /// Appends without checking for an existing dictid, so adding the same item twice leaves
        /// two entries.
        /// </summary>
        private void addColumn(DictionaryItem item)
        {
            if (workOrderColumnList != null)
            {
                workOrderColumnList.Add(item);
            }
        }
        /// <summary>
        /// Replaces every entry whose dictid matches, not just the first. If no entry matches, the
        /// list is unchanged and the item is not added.
        /// </summary>
        private void editColumn(DictionaryItem item)
        {
            if (workOrderColumnList == null)
                return;

            for (int i = 0; i < workOrderColumnList.Count; i++)
            {
                if (workOrderColumnList[i].dictid == item.dictid)
                {
                    workOrderColumnList[i] = item;
                }
            }
        }
        /// <summary>
        /// Walks backwards so RemoveAt does not shift an unvisited entry into the current index.
        /// For ids [5,7,5] and dictid 5, i=2 removes, i=1 keeps 7 and i=0 removes, leaving [7].
        /// </summary>
        private void removeColumn(long dictid)
        {
            if (workOrderColumnList == null)
                return;

            for (int i = workOrderColumnList.Count - 1; i >= 0; i--)
            {
                if (workOrderColumnList[i].dictid == dictid)
                {
                    workOrderColumnList.RemoveAt(i);
                }
            }
        }
        /// <summary>
        /// Sends the page's JSON object to the form's UpdateSettings and reports success or failure
        /// in the page. It does not touch workOrderColumnList.
        /// </summary>
        private void setSortColumn(object sender, Chromium.Remote.Event.CfrV8HandlerExecuteEventArgs e)
        {
            try
            {
                // Parsing happens on the calling thread, so malformed JSON is caught and logged by
                // the outer catch and no background work starts.
                JObject data = JsonConvert.DeserializeObject<JObject>(e.Arguments[0].ToString());
                if (data == null)
                    return;

                // Action.BeginInvoke runs the lambda on a thread pool thread so the blocking
                // settings call does not hold up the script callback. The lambda has its own catch
                // because its exceptions never reach the outer one.
                new System.Action(() =>
                {
                    try
                    {
                        List<object> items = new List<object>();
                        items.Add(data);
                        // The parsed object is wrapped in a one-element list and passed with the
                        // value 1. The returned string is handled like a server response.
                        string strResult = settingForm.UpdateSettings(items, 1);
                        bool success = false;
                        // A literal "error" reply skips parsing and leaves success false.
                        if (string.Compare("error", strResult) != 0)
                        {
                            JObject objData = JsonConvert.DeserializeObject(strResult) as JObject;
                            // Success is taken when the "result" field checks as false, not true.
                            if (!CheckData.Check_Bool(objData["result"]))
                            {
                                success = true;
                            }
                        }

                        // BeginInvoke needs a window handle, so the reply is dropped if the form
                        // has no handle yet or has been disposed.
                        if (settingForm.IsHandleCreated && !settingForm.IsDisposed)
                        {
                            this.settingForm.BeginInvoke(new System.Action(() =>
                            {
                                if (success)
                                {
                                    // The message is the text returned by
                                    // LN8K0GDVoautjanoaK.ut9Du2WVWKguLglrjN.bKG6DM7QKo(), placed
                                    // inside single quotes in the script string.
                                    this.settingForm.Chromium.ExecuteJavascript("showSuccess('" + LN8K0GDVoautjanoaK.ut9Du2WVWKguLglrjN.bKG6DM7QKo() + "');");
                                }
                                else
                                {
                                    this.settingForm.Chromium.ExecuteJavascript("showError('" + LN8K0GDVoautjanoaK.ut9Du2WVWKguLglrjN.HoM6G6wN0S() + "');");
                                }
                            }));
                        }
                    }
                    catch (Exception ex)
                    {
                        WCClient.Code.Common.LogHelper.Log("JsWorkOrderSettingObject setSortColumn error:" + ex.ToString());
                    }
                }).BeginInvoke(null, null);
            }
            catch (Exception ex)
            {
                WCClient.Code.Common.LogHelper.Log("JsWorkOrderSettingObject setSortColumn error:" + ex.ToString());
            }
        }
        /// <summary>
        /// Despite its name, this handler sends the delWorkOrderColumn action for the given id. On
        /// success it removes that id locally and in the page.
        /// </summary>
        private void setFilterColumn(object sender, Chromium.Remote.Event.CfrV8HandlerExecuteEventArgs e)
        {
            try
            {
                if (e.Arguments == null || e.Arguments.Length == 0)
                    return;

                // The first argument is read as an integer. An id of 0 ends the call before any
                // request is made.
                int id = CheckData.Check_Int(e.Arguments[0].ToString());
                if (id == 0)
                    return;

                new System.Action(() =>
                {
                    try
                    {
                        Dictionary<string, string> dicData = new Dictionary<string, string>();
                        dicData.Add("id", id.ToString());
                        // The ticks value makes every request URL differ from the previous one.
                        // The action name and fields are passed separately to HttpGetData.
                        string url = Config.ServerURL + "/api?accountId=" + Config.AccountID.ToString() + "&t=" + DateTime.Now.Ticks.ToString();
                        string strResult = RequestCommon.HttpGetData(url, "delWorkOrderColumn", dicData);
                        bool success = false;
                        string retError = string.Empty;
                        if (string.Compare("error", strResult) != 0)
                        {
                            JObject objData = JsonConvert.DeserializeObject(strResult) as JObject;
                            if (!CheckData.Check_Bool(objData["result"]))
                            {
                                success = true;
                                // The int id widens to long for removeColumn, so all cached
                                // entries with that dictid are dropped.
                                removeColumn(id);
                            }
                            else
                            {
                                // On a failed result, the server's "message" is kept so the UI
                                // branch can tell the "inuse" case apart from other failures.
                                retError = CheckData.Check_String(objData["message"]);
                            }
                        }

                        if (settingForm.IsHandleCreated && !settingForm.IsDisposed)
                        {
                            this.settingForm.BeginInvoke(new System.Action(() =>
                            {
                                if (success)
                                {
                                    // The removal call runs in the frame named "setting", while
                                    // the toast runs through the browser's own ExecuteJavascript.
                                    this.settingForm.Chromium.Browser.GetFrame("setting").ExecuteJavaScript("removeColumnByEnd(" + id.ToString() + ");");
                                    this.settingForm.Chromium.ExecuteJavascript("showSuccess('" + LN8K0GDVoautjanoaK.ut9Du2WVWKguLglrjN.aYQJLogsEj() + "');");
                                }
                                else if (string.Compare(retError, "inuse") == 0)
                                {
                                    this.settingForm.Chromium.ExecuteJavascript("showError('" + LN8K0GDVoautjanoaK.ut9Du2WVWKguLglrjN.TTGJMBQpdy() + "');");
                                }
                                else
                                {
                                    this.settingForm.Chromium.ExecuteJavascript("showError('" + LN8K0GDVoautjanoaK.ut9Du2WVWKguLglrjN.HoM6G6wN0S() + "');");
                                }
                            }));
                        }
                    }
                    catch (Exception ex)
                    {
                        WCClient.Code.Common.LogHelper.Log("JsWorkOrderSettingObject setFilterColumn error:" + ex.ToString());
                    }
                }).BeginInvoke(null, null);
            }
            catch (Exception ex)
            {
                WCClient.Code.Common.LogHelper.Log("JsWorkOrderSettingObject setFilterColumn error:" + ex.ToString());
            }
        }
        /// <summary>
        /// Posts the edited fields to the server. On success it replaces the matching cached entry
        /// and hands the same object back to the page.
        /// </summary>
        private void editWorkOrderColumn(object sender, Chromium.Remote.Event.CfrV8HandlerExecuteEventArgs e)
        {
            try
            {
                JObject data = JsonConvert.DeserializeObject<JObject>(e.Arguments[0].ToString());
                if (data == null)
                    return;

                new System.Action(() =>
                {
                    try
                    {
                        Dictionary<string, string> dicData = new Dictionary<string, string>();
                        // Each top-level property becomes one request field. A string value passes
                        // as its text, while a nested object or array passes as its JSON text.
                        foreach (JProperty property in data.Properties())
                        {
                            dicData.Add(property.Name, property.Value.ToString());
                        }
                        string url = Config.ServerURL + "/api?accountId=" + Config.AccountID.ToString() + "&t=" + DateTime.Now.Ticks.ToString();
                        string strResult = RequestCommon.HttpGetData(url, "editWorkOrderColumn", dicData);
                        bool success = false;
                        if (string.Compare("error", strResult) != 0)
                        {
                            JObject objData = JsonConvert.DeserializeObject(strResult) as JObject;
                            if (!CheckData.Check_Bool(objData["result"]))
                            {
                                success = true;
                                // The cached replacement comes from the submitted fields, not from
                                // the server reply, so the page's dictid decides which entry
                                // changes.
                                DictionaryItem item = JsonConvert.DeserializeObject<DictionaryItem>(data.ToString());
                                editColumn(item);
                            }
                        }

                        // Returning here skips both the page update and the message when the form
                        // cannot receive BeginInvoke.
                        if (!settingForm.IsHandleCreated || settingForm.IsDisposed)
                            return;

                        this.settingForm.BeginInvoke(new System.Action(() =>
                        {
                            if (success)
                            {
                                // SerializeObject with Formatting.None yields a one-line JSON
                                // literal that the script can take directly as an argument.
                                this.settingForm.Chromium.Browser.GetFrame("setting").ExecuteJavaScript("editColumnByEnd(" + JsonConvert.SerializeObject(data, Formatting.None) + ");");
                                this.settingForm.Chromium.ExecuteJavascript("showSuccess('" + LN8K0GDVoautjanoaK.ut9Du2WVWKguLglrjN.aYQJLogsEj() + "');");
                            }
                            else
                            {
                                this.settingForm.Chromium.ExecuteJavascript("showError('" + LN8K0GDVoautjanoaK.ut9Du2WVWKguLglrjN.HoM6G6wN0S() + "');");
                            }
                        }));
                    }
                    catch (Exception ex)
                    {
                        WCClient.Code.Common.LogHelper.Log("JsWorkOrderSettingObject editWorkOrderColumn error:" + ex.ToString());
                    }
                }).BeginInvoke(null, null);
            }
            catch (Exception ex)
            {
                WCClient.Code.Common.LogHelper.Log("JsWorkOrderSettingObject editWorkOrderColumn error:" + ex.ToString());
            }
        }
        /// <summary>
        /// Sends a new column's fields to the server. The server's "data" object, not the submitted
        /// one, is added to the cache and to the page.
        /// </summary>
        private void addWorkOrderColumn(object sender, Chromium.Remote.Event.CfrV8HandlerExecuteEventArgs e)
        {
            try
            {
                // An empty or missing argument list ends the call quietly.
                if (e.Arguments == null || e.Arguments.Length == 0)
                    return;

                JObject data = JsonConvert.DeserializeObject<JObject>(e.Arguments[0].ToString());
                if (data == null)
                    return;

                new System.Action(() =>
                {
                    try
                    {
                        Dictionary<string, string> dicData = new Dictionary<string, string>();
                        foreach (JProperty property in data.Properties())
                        {
                            dicData.Add(property.Name, property.Value.ToString());
                        }
                        string url = Config.ServerURL + "/api?accountId=" + Config.AccountID.ToString() + "&t=" + DateTime.Now.Ticks.ToString();
                        string strResult = RequestCommon.HttpGetData(url, "addWorkOrderColumn", dicData);
                        bool success = false;
                        JObject result = null;
                        if (string.Compare("error", strResult) != 0)
                        {
                            result = JsonConvert.DeserializeObject(strResult) as JObject;
                            if (!CheckData.Check_Bool(result["result"]))
                            {
                                success = true;
                                // If the reply has no "data", this throws inside the worker. The
                                // inner catch logs it, and no message reaches the page.
                                addColumn(JsonConvert.DeserializeObject<DictionaryItem>(result["data"].ToString()));
                            }
                        }

                        if (!settingForm.IsHandleCreated || settingForm.IsDisposed)
                            return;

                        this.settingForm.BeginInvoke(new System.Action(() =>
                        {
                            if (success)
                            {
                                // result is only non-null here because success is set only after
                                // result has been parsed.
                                this.settingForm.Chromium.Browser.GetFrame("setting").ExecuteJavaScript("addColumnByEnd(" + JsonConvert.SerializeObject(result["data"], Formatting.None) + ");");
                                this.settingForm.Chromium.ExecuteJavascript("showSuccess('" + LN8K0GDVoautjanoaK.ut9Du2WVWKguLglrjN.sp26HBaKm5() + "');");
                            }
                            else
                            {
                                this.settingForm.Chromium.ExecuteJavascript("showError('" + LN8K0GDVoautjanoaK.ut9Du2WVWKguLglrjN.HoM6G6wN0S() + "');");
                            }
                        }));
                    }
                    catch (Exception ex)
                    {
                        WCClient.Code.Common.LogHelper.Log("JsWorkOrderSettingObject addWorkOrderColumn error:" + ex.ToString());
                    }
                }).BeginInvoke(null, null);
            }
            catch (Exception ex)
            {
                WCClient.Code.Common.LogHelper.Log("JsWorkOrderSettingObject addWorkOrderColumn error:" + ex.ToString());
            }
        }
        /// <summary>
        /// Returns immediately. The load runs on a thread pool thread and reports back to the page
        /// through getColumnsByEnd.
        /// </summary>
        private void getWorkOrderColumn(object sender, Chromium.Remote.Event.CfrV8HandlerExecuteEventArgs e)
        {
            new System.Action(loadWorkOrderColumns).BeginInvoke(null, null);
        }
        private void loadWorkOrderColumns()
        {
            try
            {
                Dictionary<string, string> dicData = new Dictionary<string, string>();
                // The type and showall fields select the work order columns, and the full list
                // replaces the cache.
                dicData.Add("type", "workorder");
                dicData.Add("showall", "1");
                string url = Config.ServerURL + "/api?accountId=" + Config.AccountID.ToString() + "&t=" + DateTime.Now.Ticks.ToString();
                string strResult = RequestCommon.HttpGetData(url, "getWorkOrderColumns", dicData);
                bool success = false;
                JObject data = new JObject();
                if (string.Compare("error", strResult) != 0)
                {
                    JObject objData = JsonConvert.DeserializeObject(strResult) as JObject;
                    if (!CheckData.Check_Bool(objData["result"]))
                    {
                        // A successful load replaces the cache wholesale, discarding any earlier
                        // local edits.
                        workOrderColumnList = JsonConvert.DeserializeObject<List<DictionaryItem>>(objData["data"].ToString());
                        // The page receives an object of the form {"columns":[...]} built from the
                        // freshly cached list.
                        data.Add("columns", JToken.FromObject(workOrderColumnList));
                        success = true;
                    }
                }

                if (settingForm.IsHandleCreated && !settingForm.IsDisposed)
                {
                    this.settingForm.BeginInvoke(new System.Action(() =>
                    {
                        if (success)
                        {
                            this.settingForm.Chromium.Browser.GetFrame("setting").ExecuteJavaScript("getColumnsByEnd(" + JsonConvert.SerializeObject(data, Formatting.None) + ");");
                        }
                        else
                        {
                            // Failure uses a different message method from the other handlers. A
                            // null "data" after a false "result" throws and is logged, with no
                            // message shown.
                            this.settingForm.Chromium.ExecuteJavascript("showError('" + LN8K0GDVoautjanoaK.ut9Du2WVWKguLglrjN.MQJ6C9iUfv() + "');");
                        }
                    }));
                }
            }
            catch (Exception ex)
            {
                // Errors from the request, parsing or the handle check are only logged here. The
                // page gets no reply in that case.
                WCClient.Code.Common.LogHelper.Log("JsWorkOrderSettingObject getWorkOrderColumn error:" + ex.ToString());
            }
        }
        #endregion
    }
}
