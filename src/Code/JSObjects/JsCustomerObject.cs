/*
 * Bridges a settings page's JavaScript to the server's dictionary and customer APIs for customer
 * records. Each registered JS function starts its work on a thread-pool delegate. That work sends
 * a request through RequestCommon.HttpGetData, parses the JSON reply, and marshals the result back
 * to the form's UI thread with BeginInvoke. From there it runs script in the page or its
 * "routelist" frame. LoadSettings fills a local customer cache, and the query, create and delete
 * handlers then add to it, replace in it or remove from it. Those cache updates do nothing until a
 * load has succeeded.
 */
using System;
using System.Collections.Generic;
using System.Windows.Forms;
using Newtonsoft.Json;
using Newtonsoft.Json.Linq;
using Chromium;
using Chromium.WebBrowser;
using WCClient.Code.Common;
using WCClient.Code.Models;
using Chromium.Remote.Event;

namespace WCClient.Code.JSObjects
{
    /// <summary>
    /// A JSObject whose functions become callable from the page. Every handler returns to
    /// JavaScript at once and reports its outcome later by running script.
    /// </summary>
    public class JsCustomerObject : JSObject
    {
        /// <summary>
        /// Local copy of the customer list. It stays null until LoadSettings gets a successful list
        /// reply. Worker threads write it; no lock is taken.
        /// </summary>
        private List<DictionaryItem> customers;
        /// <summary>
        /// Holds the setting values last returned by form.GetSettings in LoadSettings. Nothing in
        /// this class reads it after assignment.
        /// </summary>
        private List<SettingParam> settingParams;
        /// <summary>
        /// Owning form. It supplies the Chromium browser, the settings helpers and the UI thread
        /// used for every page callback.
        /// </summary>
        private Forms.frmSetting form;

        /// <summary>
        /// The strings passed to AddFunction are the member names the page calls. Each Execute
        /// event is wired to the matching handler below.
        /// </summary>
        internal JsCustomerObject(Forms.frmSetting frm)
        {
            this.AddFunction("load").Execute += OnLoad;
            this.AddFunction("query").Execute += OnQuery;
            this.AddFunction("create").Execute += OnCreate;
            this.AddFunction("delete").Execute += OnDelete;
            this.AddFunction("update").Execute += OnUpdate;
            this.AddFunction("unique").Execute += OnUnique;
            this.AddFunction("loadlist").Execute += OnLoadList;
            this.AddFunction("batchup").Execute += OnBatchUpdate;
            this.form = frm;
            // Both caches start null, so cache edits from query, create or delete are ignored
            // until LoadSettings succeeds.
            this.customers  = null;
            this.settingParams = null;
        }

        /// <summary>
        /// Appends without checking for an existing dictid, so calling it twice with the same item
        /// leaves two entries.
        /// </summary>
        private void AddCustomer(DictionaryItem item)
        {
            if (customers == null) return;
            customers.Add(item);
        }

        /// <summary>
        /// Overwrites every entry whose dictid matches and continues scanning. When nothing
        /// matches, the list is left unchanged and the item is not added.
        /// </summary>
        private void ReplaceCustomer(DictionaryItem item)
        {
            if (customers == null) return;
            for (int i = 0; i < customers.Count; i++)
            {
                if (customers[i].dictid == item.dictid) customers[i] = item;
            }
        }

        /// <summary>
        /// Walks backwards so RemoveAt does not shift an unvisited entry into the current index.
        /// With dictids [5, 5], i=1 removes the second and i=0 removes the first; a forward loop
        /// would skip one.
        /// </summary>
        private void RemoveCustomer(long dictid)
        {
            if (customers == null) return;
            for (int i = customers.Count - 1; i >= 0; i--)
            {
                if (customers[i].dictid == dictid) customers.RemoveAt(i);
            }
        }

        private void OnLoad(object sender, Chromium.Remote.Event.CfrV8HandlerExecuteEventArgs e)
        {
            // Runs LoadSettings on a thread-pool thread via delegate BeginInvoke. The page gets no
            // return value and learns the result only through the callbacks LoadSettings issues.
            new Action(LoadSettings).BeginInvoke(null, null);
        }

        /// <summary>
        /// 获取单个数据
        /// </summary>
        private void OnQuery(object sender, Chromium.Remote.Event.CfrV8HandlerExecuteEventArgs e)
        {
            // With no argument the call is silently ignored, so the page gets neither a tip nor a
            // message box.
            if (e.Arguments == null || e.Arguments.Length == 0 ) return;
            // Parsing happens on the calling thread, so malformed JSON throws here, outside the
            // worker's try block.
            var data = JsonConvert.DeserializeObject<JObject>(e.Arguments[0].ToString());

            new Action(() =>
            {
                try
                {
                    var reqParams = new Dictionary<string, string>();
                    // Flattens the top-level properties of the page's object into string request
                    // parameters. Nested objects are sent as their JSON text.
                    foreach (var item in data.Properties())
                    {
                        reqParams.Add(item.Name, item.Value.ToString());
                    }
                    // The tick count makes each request URL distinct. The same base URL with a
                    // different action string serves get, create, delete and list.
                    var url = Config.ServerURL + "/api/dictionary?accountid="+ Config.AccountID+ "&ts=" + DateTime.Now.Ticks;
                    var jStr = RequestCommon.HttpGetData(url, "get", reqParams);
                    bool success = false;
                    JObject jData = null;
                    string error = string.Empty;

                    if (jStr != null)
                    {
                        jData = JsonConvert.DeserializeObject(jStr) as JObject;
                        // Throughout this class, a reply counts as successful when Check_Bool of
                        // its "success" field returns false. Only in that case is "data" read.
                        if (!CheckData.Check_Bool(jData["success"])) {
                            success = true;
                            var item = JsonConvert.DeserializeObject<DictionaryItem>(jData["data"].ToString());
                            // The fetched record is appended to the cache when the cache exists. A
                            // second query for the same record adds a second copy.
                            AddCustomer(item);
                        } else  error = CheckData.Check_String(jData["message"]);

                    }
                    // Control.BeginInvoke needs a window handle. Skipping the callback when the
                    // form has no handle or is disposed avoids an exception after the settings
                    // window closes.
                    if (!form.IsHandleCreated || form.IsDisposed) return;
                    form.BeginInvoke(new Action(() =>
                    {
                        if (!success)
                        {
                            // JsonConvert.ToString yields a quoted, escaped JavaScript string
                            // literal, so a server message with quotes cannot break the script. An
                            // empty error falls back to the generic failure text.
                            this.form.Chromium.ExecuteJavascript("show_msgbox(\"提示\", " + JsonConvert.ToString(string.IsNullOrEmpty(error) ? Messages.OperationFailed() : error) + ");");
                            return;
                        }

                        // The detail goes to the "routelist" frame, while the tip and message
                        // boxes run in the main frame.
                        this.form.Chromium.Browser.GetFrame("routelist").ExecuteJavaScript("set_customer_detail(" +
                         JsonConvert.SerializeObject(jData["data"], Formatting.None)
                         + ");");
                        this.form.Chromium.ExecuteJavascript("show_tip(\"" + Messages.QuerySuccess() + "\");");
                    }));
                }
                catch (Exception ex)
                {
                    // Any exception, including a reply that is not a JSON object and leaves jData
                    // null, is only logged. The page then receives no callback.
                    LogHelper.Log("JsCustomerObject_Execute:" + ex.ToString());
                }
            }).BeginInvoke(null, null);
        }

        /// <summary>
        /// 创建一个客户
        /// </summary>
        private void OnCreate(object sender, Chromium.Remote.Event.CfrV8HandlerExecuteEventArgs e)
        {
            if (e.Arguments == null || e.Arguments.Length == 0) return;
            var data = JsonConvert.DeserializeObject<JObject>(e.Arguments[0].ToString());
            new Action(() =>
            {
                try {
                    var reqParams = new Dictionary<string, string>();
                    foreach (var item in data.Properties())
                    {
                        reqParams.Add(item.Name, item.Value.ToString());
                    }
                    var url = Config.ServerURL + "/api/dictionary?accountid=" + Config.AccountID + "&ts=" + DateTime.Now.Ticks;

                    var jStr = RequestCommon.HttpGetData(url, "create", reqParams);
                    bool success = false;
                    JObject jData = null;

                    if (jStr != null)
                    {
                        jData = JsonConvert.DeserializeObject(jStr) as JObject;
                        if (!CheckData.Check_Bool(jData["success"]))
                        {
                            success = true;
                            // The cache entry is built from the data the page sent, not from the
                            // server reply. ReplaceCustomer only overwrites existing dictids, so a
                            // record whose dictid is not yet cached never enters the cache.
                            var item = JsonConvert.DeserializeObject<DictionaryItem>(data.ToString());
                            ReplaceCustomer(item);
                        }

                    }
                    if (!form.IsHandleCreated || form.IsDisposed) return;
                    form.BeginInvoke(new Action(() =>
                    {
                        if (!success)
                        {
                            // Unlike OnQuery, this message is inserted between literal quotes
                            // without escaping, and the server's message is not used.
                            this.form.Chromium.ExecuteJavascript("show_msgbox(\"提示\", \"" + Messages.OperationFailed() + "\");");
                            return;
                        }

                        // Echoes the submitted object back to the frame's set_customer function
                        // once the server accepts it.
                        this.form.Chromium.Browser.GetFrame("routelist").ExecuteJavaScript("set_customer(" + JsonConvert.SerializeObject(data, Formatting.None) + ");");
                        this.form.Chromium.ExecuteJavascript("show_tip(\"" + Messages.CreateSuccess() + "\");");
                    }));
                }
                catch (Exception ex)
                {
                    LogHelper.Log("JsCustomerObject_Execute1:" + ex.ToString());
                }
            }).BeginInvoke(null, null);
        }

        /// <summary>
        /// 删除一个客户
        /// </summary>
        private void OnDelete(object sender, Chromium.Remote.Event.CfrV8HandlerExecuteEventArgs e)
        {
            if (e.Arguments == null || e.Arguments.Length == 0) return;
            // Check_Int converts the page's argument. The same value is sent to the server as
            // DictID and later used for the cache removal and the page callback.
            var dictid = CheckData.Check_Int(e.Arguments[0].ToString());
            new Action(() =>
            {
                try
                {
                    var reqParams = new Dictionary<string, string>();
                    reqParams.Add("DictID", dictid.ToString());
                    var url = Config.ServerURL + "/api/dictionary?accountid=" + Config.AccountID + "&ts=" + DateTime.Now.Ticks;
                    var jStr = RequestCommon.HttpGetData(url, "delete", reqParams);
                    bool success = false;
                    JObject jData = null;
                    string error = string.Empty;

                    if (jStr != null)
                    {
                        jData = JsonConvert.DeserializeObject(jStr) as JObject;
                        if (!CheckData.Check_Bool(jData["success"]))
                        {
                            success = true;
                            RemoveCustomer(dictid);
                        }
                        else error = CheckData.Check_String(jData["message"]);

                    }
                    if (!form.IsHandleCreated || form.IsDisposed) return;
                    form.BeginInvoke(new Action(() =>
                    {
                        if (!success)
                        {
                            // An error equal to "customer_in_use" gets the dedicated message;
                            // every other failure, including an empty error, shows the generic
                            // one.
                            this.form.Chromium.ExecuteJavascript("show_msgbox(\"提示\", \"" + (string.Compare(error, "customer_in_use") == 0 ? Messages.CustomerInUse() : Messages.OperationFailed()) + "\");");
                            return;
                        }

                        // The id is written as a bare numeric literal into the remove_customer
                        // call.
                        this.form.Chromium.Browser.GetFrame("routelist").ExecuteJavaScript("remove_customer(" + dictid.ToString() + ");");
                        this.form.Chromium.ExecuteJavascript("show_tip(\"" + Messages.DeleteSuccess() + "\");");
                    }));
                }
                catch (Exception ex)
                {
                    LogHelper.Log("JsCustomerObject_Execute2:" + ex.ToString());
                }
            }).BeginInvoke(null, null);
        }

        /// <summary>
        /// 保存设置
        /// </summary>
        private void OnUpdate(object sender, Chromium.Remote.Event.CfrV8HandlerExecuteEventArgs e)
        {
            // The outer try covers the synchronous part: a missing argument (index out of range)
            // or bad JSON is logged here, not shown to the user.
            try
            {
                var data = JsonConvert.DeserializeObject<JObject>(e.Arguments[0].ToString());
                if (data == null) return;
                new Action(() =>
                {
                    try
                    {
                        var settings = new List<object>();
                        settings.Add(data);
                        // The page's object is wrapped in a one-element list and saved through the
                        // form's shared settings method instead of a direct HTTP call.
                        var jStr = form.UpdateSettings(settings, 1L);
                        bool success = false;
                        JObject jData = null;

                        if (jStr != null)
                        {
                            jData = JsonConvert.DeserializeObject(jStr) as JObject;
                            if (!CheckData.Check_Bool(jData["success"]))
                            {
                                success = true;
                            }

                        }
                        if (!form.IsHandleCreated || form.IsDisposed) return;
                        form.BeginInvoke(new Action(() =>
                        {
                            if (!success)
                            {
                                this.form.Chromium.ExecuteJavascript("show_msgbox(\"提示\", \"" + Messages.OperationFailed() + "\");");
                                return;
                            }

                            this.form.Chromium.ExecuteJavascript("show_tip(\"" + Messages.UpdateSuccess() + "\");");
                        }));
                    }
                    catch (Exception ex)
                    {
                        LogHelper.Log("JsCustomerObject_Execute3:" + ex.ToString());
                    }
                }).BeginInvoke(null, null);
            }
            catch (Exception ex)
            {
                LogHelper.Log("JsCustomerObject_Execute3:" + ex.ToString());
            }
        }

        private void OnUnique(object sender, CfrV8HandlerExecuteEventArgs e)
        {
            // Runs LoadUnique on a thread-pool thread; any arguments from the page are ignored.
            new Action(LoadUnique).BeginInvoke(null, null);
        }

        /// <summary>
        /// Sends the "unique" action to the customer API with no parameters and passes the outcome
        /// to get_customer_unique in the routelist frame.
        /// </summary>
        private void LoadUnique()
        {
            try
            {
                JObject jData = null;
                var url = Config.ServerURL + "/api/customer?accountid=" + Config.AccountID + "&ts=" + DateTime.Now.Ticks;
                var jStr = RequestCommon.HttpGetData(url, "unique", null);

                if (jStr != null)
                {
                    jData = JsonConvert.DeserializeObject(jStr) as JObject;
                    // On success jData is replaced by the reply's "data" object. On failure it
                    // remains the full reply, and with no reply it stays null.
                    if (!CheckData.Check_Bool(jData["success"]))
                    {
                        jData = JsonConvert.DeserializeObject<JObject>(jData["data"].ToString());
                    }

                }
                if (!form.IsHandleCreated || form.IsDisposed) return;
                form.BeginInvoke(new Action(() =>
                {
                    // No failure branch exists, so get_customer_unique always runs and receives
                    // the data object, the whole failed reply, or the literal null.
                    this.form.Chromium.Browser.GetFrame("routelist").ExecuteJavaScript("get_customer_unique(" + JsonConvert.SerializeObject(jData, Formatting.None) + ");");
                }));
            }
            catch (Exception ex)
            {
                LogHelper.Log("JsCustomerObject_Execute19:" + ex.ToString());
            }
        }

        private void OnLoadList(object sender, Chromium.Remote.Event.CfrV8HandlerExecuteEventArgs e)
        {
            // The first argument is used without a guard. A call with no argument throws here,
            // outside the worker's try block. Its text is sent unchanged as "dictids".
            var list = e.Arguments[0].ToString();
            new Action(() =>
            {
                try
                {
                    var reqParams = new Dictionary<string, string>();
                    reqParams.Add("dictids", list);
                    var url = Config.ServerURL + "/api/customer?accountid=" + Config.AccountID + "&ts=" + DateTime.Now.Ticks;
                    var jStr = RequestCommon.HttpGetData(url, "batchget", reqParams);
                    bool success = false;
                    JObject jData = null;

                    if (jStr != null)
                    {
                        jData = JsonConvert.DeserializeObject(jStr) as JObject;
                        // Success is taken from the reply flag alone; the reply's data is not
                        // read.
                        success = !CheckData.Check_Bool(jData["success"]);
                    }
                    if (!form.IsHandleCreated || form.IsDisposed) return;
                    form.BeginInvoke(new Action(() =>
                    {
                        if (!success)
                        {
                            this.form.Chromium.ExecuteJavascript("show_msgbox(\"提示\", \"" + Messages.OperationFailed() + "\");");
                            return;
                        }

                        // On success the frame's load_customerlist is called with an empty string
                        // literal rather than with the fetched records.
                        this.form.Chromium.Browser.GetFrame("routelist").ExecuteJavaScript("load_customerlist(\"" + "\");");
                    }));
                }
                catch (Exception ex)
                {
                    LogHelper.Log("JsCustomerObject_Execute29:" + ex.ToString());
                }
            }).BeginInvoke(null, null);
        }

        private void OnBatchUpdate(object sender, Chromium.Remote.Event.CfrV8HandlerExecuteEventArgs e)
        {
            // The argument must be a JSON object whose values convert to strings. That object
            // becomes the full set of request parameters for the "batchup" action.
            var list = e.Arguments[0].ToString();
            new Action(() =>
            {
                try
                {
                    // Malformed JSON or a non-object value throws inside the worker. It is logged
                    // and no message box appears.
                    var reqParams = JsonConvert.DeserializeObject<Dictionary<string, string>>(list);
                    var url = Config.ServerURL + "/api/customer?accountid=" + Config.AccountID + "&ts=" + DateTime.Now.Ticks;
                    var jStr = RequestCommon.HttpGetData(url, "batchup", reqParams);
                    bool success = false;
                    JObject jData = null;

                    if (jStr != null)
                    {
                        jData = JsonConvert.DeserializeObject(jStr) as JObject;
                        success = !CheckData.Check_Bool(jData["success"]);
                    }
                    if (!form.IsHandleCreated || form.IsDisposed) return;
                    form.BeginInvoke(new Action(() =>
                    {
                        if (!success)
                        {
                            this.form.Chromium.ExecuteJavascript("show_msgbox(\"提示\", \"" + Messages.OperationFailed() + "\");");
                            return;
                        }

                        // After a successful batch update only the frame's refresh_duty function
                        // runs; the cache is not touched.
                        this.form.Chromium.Browser.GetFrame("routelist").ExecuteJavaScript("Dom.customers.refresh_duty();");
                        this.form.Chromium.ExecuteJavascript("show_tip(\"" + Messages.SaveSuccess() + "\");");
                    }));
                }
                catch (Exception ex)
                {
                    LogHelper.Log("JsCustomerObject_Execute30:" + ex.ToString());
                }
            }).BeginInvoke(null, null);
        }

        /// <summary>
        /// Issues two requests in order: the customer dictionary list, then three "customer_"
        /// setting values through form.GetSettings. The page receives data only when both succeed.
        /// </summary>
        private void LoadSettings()
        {
            try
            {
                bool success = false;
                JObject data = null;

                var reqParams = new Dictionary<String, String>();
                // Asks the dictionary API for entries of DataType 1, with includeselect set to 1,
                // using the "list" action.
                reqParams.Add("DataType", "1");
                reqParams.Add("includeselect", "1");
                var url = Config.ServerURL + "/api/dictionary?accountid=" + Config.AccountID + "&ts=" + DateTime.Now.Ticks;
                var jStr = RequestCommon.HttpGetData(url, "list", reqParams);
                // Starts as an empty object so the later Add has a target even if the settings
                // step fails.
                data = new JObject();
                if (jStr != null)
                {
                    var jResult = JsonConvert.DeserializeObject(jStr) as JObject;
                    if (!CheckData.Check_Bool(jResult["success"]))
                    {
                        // The cache is replaced as soon as the list succeeds, even if the settings
                        // request then fails. Later query, create and delete calls will still edit
                        // this list.
                        customers = Newtonsoft.Json.JsonConvert.DeserializeObject<List<DictionaryItem>>(jResult["data"].ToString());

                        var names = new List<SettingParam>();
                        names.Add(new SettingParam { paramname = "customer_fields", lng = EnumLng.none.ToString() });
                        names.Add(new SettingParam { paramname = "customer_sort", lng = EnumLng.none.ToString() });
                        names.Add(new SettingParam { paramname = "customer_page", lng = EnumLng.none.ToString() });
                        // The second argument repeats the 1L passed by OnUpdate to UpdateSettings.
                        var settingStr = form.GetSettings(names, 1L);
                        if (settingStr != null)
                        {
                            var jSetting = JsonConvert.DeserializeObject(settingStr) as JObject;
                            if (!CheckData.Check_Bool(jSetting["success"]))
                            {
                                settingParams = Newtonsoft.Json.JsonConvert.DeserializeObject<List<SettingParam>>(jSetting["data"].ToString());
                                if (settingParams != null)
                                {
                                    // The form maps the requested names and the returned values
                                    // into one object, which replaces the empty one.
                                    data = form.ParamsToJObject(names, settingParams);
                                    success = true;
                                }
                            }
                        }

                        // The customer list is attached under "items" only after the settings step
                        // succeeded. The payload therefore carries the setting values plus the
                        // records.
                        if (success) data.Add("items", JToken.FromObject(customers));
                    }
                }

                // The same handle check as the other handlers, written as a positive condition
                // around the callback.
                if (form.IsHandleCreated && (!form.IsDisposed))
                {
                    form.BeginInvoke(new Action(() =>
                    {
                        if (!success)
                        {
                            // Any failure in either request shows the load-failed message. A
                            // thrown exception skips this branch and is only logged.
                            this.form.Chromium.ExecuteJavascript("show_msgbox(\"提示\", \"" + Messages.LoadFailed() + "\");");
                            return;
                        }

                        // Passes the combined settings-and-items object to the frame's
                        // refresh_customer function.
                        this.form.Chromium.Browser.GetFrame("routelist").ExecuteJavaScript("Dom.customers.refresh_customer(" + JsonConvert.SerializeObject(data, Formatting.None) + ");");
                    }));
                }
            }
            catch (Exception ex)
            {
                LogHelper.Log("JsCustomerObject_Execute4:" + ex.ToString());
            }
        }
    }
}
