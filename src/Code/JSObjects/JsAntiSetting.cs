/*
 * Connects the settings page's embedded Chromium browser to the server-side blocking settings: it
 * loads them, saves the settings object, and adds, updates, disables, deletes or re-dates IP-range
 * entries. Each registered handler parses the first JavaScript argument as a JSON object, checks a
 * few fields and returns silently on bad input, then starts a worker through Action.BeginInvoke.
 * Workers call the server either directly through RequestCommon.HttpGetData or through helper
 * methods on the owning frmSetting, and read the error flag in the JSON reply. They then marshal
 * back to the form's UI thread to run a success or error script in the page. Exceptions are caught
 * and logged in both the handler and the worker, so JavaScript never receives one.
 */
using System;
using System.Collections.Generic;

using Chromium;
using Chromium.Remote.Event;
using Chromium.WebBrowser;

using Newtonsoft.Json;
using Newtonsoft.Json.Linq;

using WCClient.Forms;
using WCClient.Code.Common;
using WCClient.Code.Models;

namespace WCClient.Code.JSObjects
{

    /// <summary>
    /// JS对象。
    /// </summary>
    public partial class JsAntiSetting : JSObject
    {
        /// <summary>
        /// Owning form; it supplies the browser, the UI thread that results are posted to, and the
        /// settings and blacklist helper calls used below.
        /// </summary>
        private frmSetting frm;

        /// <summary>
        /// 列系
        /// </summary>
        private List<SettingParam> m_Columns = null;

        /// <summary>
        /// Js对象
        /// </summary>
        /// <param name="frm"></param>
        internal JsAntiSetting(frmSetting frm)
        {
            this.frm = frm;

            // m_Columns is written only by FlushWhiteList, which stores the parameter list
            // returned by the server; no other method in this class reads it.
            this.m_Columns = null;

            // The page calls these exact strings, so renaming one breaks its script caller. Note
            // the pairing: DeleteAEAntiSetting runs DisabledDataAsync, DeleteAnti runs
            // DeleteDataAsync, and SaveAntiSetting runs updateWhiteListDataAsync.
            this.AddFunction("FlushAEAntiSetting").Execute += new CfrV8HandlerExecuteEventHandler(FlushWhiteList);
            this.AddFunction("UpdateAEAntiSetting").Execute += new CfrV8HandlerExecuteEventHandler(UpdateDataAsync);
            this.AddFunction("DeleteAEAntiSetting").Execute += new CfrV8HandlerExecuteEventHandler(DisabledDataAsync);
            this.AddFunction("AddAEAntiSetting").Execute += new CfrV8HandlerExecuteEventHandler(InsertDataAsync);
            this.AddFunction("UpdateAnti").Execute += new CfrV8HandlerExecuteEventHandler(UpdateAntiAsync);
            this.AddFunction("DeleteAnti").Execute += new CfrV8HandlerExecuteEventHandler(DeleteDataAsync);
            this.AddFunction("SaveAntiSetting").Execute += new CfrV8HandlerExecuteEventHandler(updateWhiteListDataAsync);
        }

        /// <summary>
        /// 保存有效期
        /// </summary>
        /// <param name="sender"></param>
        /// <param name="e"></param>
        private void updateWhiteListDataAsync(object sender, CfrV8HandlerExecuteEventArgs e)
        {
            // Validates an expiry change coming from the page and hands it to SaveExpire on a
            // background thread; the page gets no reply when validation fails.
            try
            {
                JObject jData = null;
                long id = 0;

                // If the page passes no argument, the index access throws; the catch below then
                // logs it.
                jData = JsonConvert.DeserializeObject<JObject>(e.Arguments[0].ToString());
                if (jData == null)
                {
                    return;
                }

                id = CheckData.Check_Long(jData["id"]);
                DateTime expiretime = CheckData.Check_DateTime(jData["expiretime"]);
                int expirekind = CheckData.Check_Int(jData["expirekind"]);

                // A missing id (0) always aborts. A dated kind needs a real date: expirekind 2
                // with no parsable expiretime (MinValue) returns, while expirekind 0 passes
                // whatever the date is, because SaveExpire substitutes its own date for kind 0.
                if (id == 0 || (expirekind > 0 && expiretime == DateTime.MinValue))
                {
                    return;
                }

                // Fire-and-forget: the handler returns to JavaScript at once, and the outcome
                // reaches the page later through JSObjBack.Success or Error.
                new Action(() => this.SaveExpire(id, expirekind, expiretime)).BeginInvoke(null, null);
            }
            catch (Exception ex)
            {
                LogHelper.Log("SaveAntiSetting error:" + ex.ToString());
            }
        }

        /// <summary>
        /// Sends the entry id, expiry ticks and expiry kind to the server as the UpdateSettingAnti
        /// action, the same action UpdateAntiIp uses but without the IP fields. It then reports the
        /// result to the page on the UI thread.
        /// </summary>
        private void SaveExpire(long id, int expirekind, DateTime expiretime)
        {
            try
            {
                Dictionary<string, string> data = new Dictionary<string, string>();

                string url = string.Empty;

                bool success = false;

                string result = string.Empty;

                data.Add("id", id.ToString());
                // The expiry travels as DateTime ticks. For kind 0 the given date is ignored and
                // now plus ten years is sent instead, so such entries get a far-future expiry
                // rather than none.
                data.Add("expiretime", expirekind != 0 ? expiretime.Ticks.ToString() : DateTime.Now.AddYears(10).Ticks.ToString());
                data.Add("expirekind", expirekind.ToString());

                // The account id and the current tick count are appended to the path, so
                // consecutive requests use different URLs.
                url = Config.ServerURL + "/Api/SettingsAnti/" + Config.AccountID + "-" + DateTime.Now.Ticks;

                result = RequestCommon.HttpGetData(url, "UpdateSettingAnti", data);

                // The reply is parsed as a JSON object, and a false error flag marks success. A
                // parse failure or a null reply ends in the catch, so the page then gets no
                // message at all.
                if (string.Compare("success", result) != 0)
                {
                    JObject jObject = JsonConvert.DeserializeObject(result) as JObject;
                    if (!CheckData.Check_Bool(jObject["error"]))
                    {
                        success = true;
                    }
                }

                // The worker may finish after the form has closed. Posting to a form without a
                // handle, or to a disposed one, would throw, so the result is dropped in that
                // case.
                if (this.frm.IsHandleCreated && !this.frm.IsDisposed)
                {
                    // Control.BeginInvoke queues the lambda on the UI thread, where the browser's
                    // script calls are made; the worker does not wait for it.
                    this.frm.BeginInvoke(new Action(() =>
                    {
                        if (success)
                        {
                            this.frm.Chromium.ExecuteJavascript("JSObjBack.Success('" + LangHelper.SaveSuccess() + "');");
                        }
                        else
                        {
                            this.frm.Chromium.ExecuteJavascript("JSObjBack.Error('" + LangHelper.OperationFailed() + "');");
                        }
                    }));
                }
            }
            catch (Exception ex)
            {
                LogHelper.Log("SaveAntiSetting error:" + ex.ToString());
            }
        }

        /// <summary>
        /// 保存设置
        /// </summary>
        /// <param name="sender"></param>
        /// <param name="e"></param>
        private void UpdateDataAsync(object sender, CfrV8HandlerExecuteEventArgs e)
        {
            try
            {
                JObject jData = JsonConvert.DeserializeObject<JObject>(e.Arguments[0].ToString());
                if (jData == null)
                {
                    return;
                }

                // Only a null parse result is rejected; the settings object is forwarded to the
                // server without checking any of its fields.
                new Action(() => this.SaveSettings(jData)).BeginInvoke(null, null);
            }
            catch (Exception ex)
            {
                LogHelper.Log("UpdateAEAntiSetting error:" + ex.ToString());
            }
        }

        /// <summary>
        /// Wraps the single settings object in a list, saves it through frmSetting.UpdateSettings
        /// with the second argument 1, and reports success or failure to the page.
        /// </summary>
        private void SaveSettings(JObject jData)
        {
            try
            {
                List<object> list = new List<object>();
                list.Add(jData);

                string result = this.frm.UpdateSettings(list, 1);

                bool success = false;

                if (string.Compare("success", result) != 0)
                {
                    JObject jObject = JsonConvert.DeserializeObject(result) as JObject;
                    if (!CheckData.Check_Bool(jObject["error"]))
                    {
                        success = true;
                    }
                }

                if (this.frm.IsHandleCreated && !this.frm.IsDisposed)
                {
                    this.frm.BeginInvoke(new Action(() =>
                    {
                        if (success)
                        {
                            this.frm.Chromium.ExecuteJavascript("JSObjBack.Success('" + LangHelper.SaveSuccess() + "');");
                            // The action log is sent only after a successful save. It carries the
                            // same one-element list that was saved, serialized without
                            // indentation.
                            SynchCommonData.ReportActionLog(EnumActionModule.szzx, EnumActionKind.szzx_feysz, EnumActionSub.update, "update anti setting", JsonConvert.SerializeObject(list, Formatting.None));
                        }
                        else
                        {
                            this.frm.Chromium.ExecuteJavascript("JSObjBack.Error('" + LangHelper.OperationFailed() + "');");
                        }
                    }));
                }
            }
            catch (Exception ex)
            {
                LogHelper.Log("UpdateAEAntiSetting error:" + ex.ToString());
            }
        }

        private void FlushWhiteList(object sender, CfrV8HandlerExecuteEventArgs e)
        {
            // The page's FlushAEAntiSetting call takes no arguments; the whole load runs on a
            // background thread through the parameterless overload.
            new Action(FlushWhiteList).BeginInvoke(null, null);
        }

        /// <summary>
        /// Loads the blocking settings and the blacklist with two server calls in sequence and
        /// passes them to the page's loadAntiSetting function as one JSON object. If either call
        /// fails, the page gets a load-failed error instead.
        /// </summary>
        private void FlushWhiteList()
        {
            try
            {
                bool success = false;

                JObject data = null;

                List<SettingParam> cols = new List<SettingParam>();
                // These seven parameter names define what is requested. The same list is also
                // passed to ParamsToJObject, so a name added here is both fetched and mapped.
                cols.Add(new SettingParam() { paramname = "anti_switch", lng = EnumLng.none.ToString() });
                cols.Add(new SettingParam() { paramname = "anti_kind", lng = EnumLng.none.ToString() });
                cols.Add(new SettingParam() { paramname = "anti_count", lng = EnumLng.none.ToString() });
                cols.Add(new SettingParam() { paramname = "expireTime", lng = EnumLng.none.ToString() });
                cols.Add(new SettingParam() { paramname = "anti_interval", lng = EnumLng.none.ToString() });
                cols.Add(new SettingParam() { paramname = "scope", lng = EnumLng.none.ToString() });
                cols.Add(new SettingParam() { paramname = "anti_message", lng = EnumLng.none.ToString() });

                string result = this.frm.GetSettings(cols, 1);

                if (string.Compare("success", result) != 0)
                {
                    JObject cObject = JsonConvert.DeserializeObject(result) as JObject;
                    if (!CheckData.Check_Bool(cObject["error"]))
                    {
                        // The data member of the reply is deserialized into the parameter list and
                        // kept in m_Columns. A null result skips the blacklist load and leaves
                        // success false.
                        this.m_Columns = JsonConvert.DeserializeObject<List<SettingParam>>(cObject["data"].ToString());
                        if (this.m_Columns != null)
                        {
                            // The requested list and the returned list are combined by the form
                            // into the object that becomes the page payload.
                            data = this.frm.ParamsToJObject(cols, this.m_Columns);

                            // The blacklist is fetched only after the settings load has succeeded;
                            // result and cObject are reused for this second reply.
                            result = this.frm.LoadBlackList();
                            if (string.Compare("success", result) != 0)
                            {
                                cObject = JsonConvert.DeserializeObject(result) as JObject;
                                if (!CheckData.Check_Bool(cObject["error"]))
                                {
                                    BlackList blackList = JsonConvert.DeserializeObject<BlackList>(cObject["data"].ToString());
                                    // An empty blacklist is still reported as success, with a null
                                    // blacklist member in the payload.
                                    data.Add("blacklist", blackList != null ? JToken.FromObject(blackList) : null);
                                    success = true;
                                }
                            }
                        }
                    }
                }

                if (this.frm.IsHandleCreated && !this.frm.IsDisposed)
                {
                    this.frm.BeginInvoke(new Action(() =>
                    {
                        if (success)
                        {
                            // The script targets the frame named setting rather than the main
                            // frame. The payload is embedded as a JSON literal in the call to
                            // loadAntiSetting.
                            this.frm.Chromium.Browser.GetFrame("setting").ExecuteJavaScript("loadAntiSetting(" + JsonConvert.SerializeObject(data, Formatting.None) + ")");
                        }
                        else
                        {
                            this.frm.Chromium.ExecuteJavascript("JSObjBack.Error('" + LangHelper.LoadFailed() + "');");
                        }
                    }));
                }
            }
            catch (Exception ex)
            {
                LogHelper.Log("FlushAEAntiSetting error:" + ex.ToString());
            }
        }

        /// <summary>
        /// 插入
        /// </summary>
        /// <param name="sender"></param>
        /// <param name="e"></param>
        private void InsertDataAsync(object sender, CfrV8HandlerExecuteEventArgs e)
        {
            try
            {
                JObject jData = JsonConvert.DeserializeObject<JObject>(e.Arguments[0].ToString());
                if (jData == null)
                {
                    return;
                }

                string ipsstart = CheckData.Check_String(jData["ipsstart"]);
                string ipsend = CheckData.Check_String(jData["ipsend"]);
                DateTime expiretime = CheckData.Check_DateTime(jData["expiretime"]);
                int expirekind = CheckData.Check_Int(jData["expirekind"]);

                // An entry needs at least a start address. The end address may be empty, and the
                // same dated-kind rule as the expiry save applies.
                if (string.IsNullOrEmpty(ipsstart) || (expirekind > 0 && expiretime == DateTime.MinValue))
                {
                    return;
                }

                new Action(() => this.AddAntiIp(jData, ipsstart, ipsend, expirekind, expiretime)).BeginInvoke(null, null);
            }
            catch (Exception ex)
            {
                LogHelper.Log("AddAEAntiSetting error:" + ex.ToString());
            }
        }

        /// <summary>
        /// Adds an IP range entry as the AddSettingAnti action. Each address is sent both as
        /// entered text and in numeric form from CheckData.IPToLong. On success the entry data
        /// returned by the server is pushed into the page's blacklist.
        /// </summary>
        private void AddAntiIp(JObject jData, string ipsstart, string ipsend, int expirekind, DateTime expiretime)
        {
            try
            {
                Dictionary<string, string> data = new Dictionary<string, string>();

                string url = string.Empty;

                bool success = false;

                string result = string.Empty;

                JObject jObject = null;

                string error = string.Empty;

                data.Add("ipsstart", ipsstart);
                data.Add("ipsend", ipsend);
                data.Add("ipsstartnum", CheckData.IPToLong(ipsstart).ToString());
                // An empty end address makes the range a single address: ipsendnum repeats the
                // numeric value of the start address, so the start and end numbers are equal.
                data.Add("ipsendnum", string.IsNullOrEmpty(ipsend) ? CheckData.IPToLong(ipsstart).ToString() : CheckData.IPToLong(ipsend).ToString());
                data.Add("expiretime", expirekind != 0 ? expiretime.Ticks.ToString() : DateTime.Now.AddYears(10).Ticks.ToString());
                data.Add("expirekind", expirekind.ToString());

                url = Config.ServerURL + "/Api/SettingsAnti/" + Config.AccountID + "-" + DateTime.Now.Ticks;

                result = RequestCommon.HttpGetData(url, "AddSettingAnti", data);

                if (string.Compare("success", result) != 0)
                {
                    jObject = JsonConvert.DeserializeObject(result) as JObject;
                    // jObject is kept outside this block because the success path later reads its
                    // data member. The server's msg is captured only when the error flag is set.
                    if (!CheckData.Check_Bool(jObject["error"]))
                    {
                        success = true;
                    }
                    else
                    {
                        error = CheckData.Check_String(jObject["msg"]);
                    }
                }

                if (this.frm.IsHandleCreated && !this.frm.IsDisposed)
                {
                    this.frm.BeginInvoke(new Action(() =>
                    {
                        if (success)
                        {
                            // The new entry data returned by the server is passed to
                            // refreshBlackList in the setting frame before the success message is
                            // shown.
                            this.frm.Chromium.Browser.GetFrame("setting").ExecuteJavaScript("refreshBlackList(" + JsonConvert.SerializeObject(jObject["data"], Formatting.None) + ")");
                            this.frm.Chromium.ExecuteJavascript("JSObjBack.Success('" + LangHelper.SaveSuccess() + "');");
                            SynchCommonData.ReportActionLog(EnumActionModule.szzx, EnumActionKind.szzx_feysz, EnumActionSub.add, "add anti ip", JsonConvert.SerializeObject(jData, Formatting.None));
                        }
                        else
                        {
                            string message = LangHelper.OperationFailed();
                            if (string.Compare(error, "exists") == 0)
                            {
                                message = LangHelper.OperationFailed();
                            }
                            this.frm.Chromium.ExecuteJavascript("JSObjBack.Error('" + message + "');");
                        }
                    }));
                }
            }
            catch (Exception ex)
            {
                LogHelper.Log("AddAEAntiSetting error:" + ex.ToString());
            }
        }

        /// <summary>
        /// 更新
        /// </summary>
        /// <param name="sender"></param>
        /// <param name="e"></param>
        private void UpdateAntiAsync(object sender, CfrV8HandlerExecuteEventArgs e)
        {
            try
            {
                JObject jData = JsonConvert.DeserializeObject<JObject>(e.Arguments[0].ToString());
                if (jData == null)
                {
                    return;
                }

                long id = CheckData.Check_Long(jData["id"]);
                string ipsstart = CheckData.Check_String(jData["ipsstart"]);
                string ipsend = CheckData.Check_String(jData["ipsend"]);
                DateTime expiretime = CheckData.Check_DateTime(jData["expiretime"]);
                int expirekind = CheckData.Check_Int(jData["expirekind"]);

                // An update needs the entry id as well as a start address, on top of the same
                // expiry rule used by the add path.
                if (id == 0 || string.IsNullOrEmpty(ipsstart) || (expirekind > 0 && expiretime == DateTime.MinValue))
                {
                    return;
                }

                new Action(() => this.UpdateAntiIp(jData, id, ipsstart, ipsend, expirekind, expiretime)).BeginInvoke(null, null);
            }
            catch (Exception ex)
            {
                LogHelper.Log("UpdateAnti error:" + ex.ToString());
            }
        }

        /// <summary>
        /// Sends the full entry, including id, both addresses, their numeric forms and the expiry,
        /// as UpdateSettingAnti. Unlike the add path, it does not refresh the page's list
        /// afterwards.
        /// </summary>
        private void UpdateAntiIp(JObject jData, long id, string ipsstart, string ipsend, int expirekind, DateTime expiretime)
        {
            try
            {
                Dictionary<string, string> data = new Dictionary<string, string>();

                string url = string.Empty;

                bool success = false;

                string result = string.Empty;

                data.Add("id", id.ToString());
                data.Add("ipsstart", ipsstart);
                data.Add("ipsend", ipsend);
                data.Add("ipsstartnum", CheckData.IPToLong(ipsstart).ToString());
                data.Add("ipsendnum", string.IsNullOrEmpty(ipsend) ? CheckData.IPToLong(ipsstart).ToString() : CheckData.IPToLong(ipsend).ToString());
                data.Add("expiretime", expirekind != 0 ? expiretime.Ticks.ToString() : DateTime.Now.AddYears(10).Ticks.ToString());
                data.Add("expirekind", expirekind.ToString());

                url = Config.ServerURL + "/Api/SettingsAnti/" + Config.AccountID + "-" + DateTime.Now.Ticks;

                result = RequestCommon.HttpGetData(url, "UpdateSettingAnti", data);

                if (string.Compare("success", result) != 0)
                {
                    JObject jObject = JsonConvert.DeserializeObject(result) as JObject;
                    if (!CheckData.Check_Bool(jObject["error"]))
                    {
                        success = true;
                    }
                }

                if (this.frm.IsHandleCreated && !this.frm.IsDisposed)
                {
                    this.frm.BeginInvoke(new Action(() =>
                    {
                        if (success)
                        {
                            this.frm.Chromium.ExecuteJavascript("JSObjBack.Success('" + LangHelper.SaveSuccess() + "');");
                            SynchCommonData.ReportActionLog(EnumActionModule.szzx, EnumActionKind.szzx_feysz, EnumActionSub.update, "update anti ip", JsonConvert.SerializeObject(jData, Formatting.None));
                        }
                        else
                        {
                            this.frm.Chromium.ExecuteJavascript("JSObjBack.Error('" + LangHelper.OperationFailed() + "');");
                        }
                    }));
                }
            }
            catch (Exception ex)
            {
                LogHelper.Log("UpdateAnti error:" + ex.ToString());
            }
        }

        /// <summary>
        /// 禁用
        /// </summary>
        /// <param name="sender"></param>
        /// <param name="e"></param>
        private void DisabledDataAsync(object sender, CfrV8HandlerExecuteEventArgs e)
        {
            try
            {
                JObject jData = JsonConvert.DeserializeObject<JObject>(e.Arguments[0].ToString());
                if (jData == null)
                {
                    return;
                }

                long id = CheckData.Check_Long(jData["id"]);
                if (id == 0)
                {
                    return;
                }

                // The whole parsed object is passed along only so that it can be written to the
                // action log after success; the server request itself carries just the id.
                new Action(() => this.DisableAnti(jData, id)).BeginInvoke(null, null);
            }
            catch (Exception ex)
            {
                LogHelper.Log("DeleteAEAntiSetting error:" + ex.ToString());
            }
        }

        /// <summary>
        /// Sends only the id as the DeleteSetting action. That action name differs from the
        /// DeleteSettingAnti used by DeleteAnti, and the success message is the delete-success
        /// text.
        /// </summary>
        private void DisableAnti(JObject jData, long id)
        {
            try
            {
                Dictionary<string, string> data = new Dictionary<string, string>();

                string url = string.Empty;

                bool success = false;

                string result = string.Empty;

                data.Add("id", id.ToString());

                url = Config.ServerURL + "/Api/SettingsAnti/" + Config.AccountID + "-" + DateTime.Now.Ticks;

                result = RequestCommon.HttpGetData(url, "DeleteSetting", data);

                if (string.Compare("success", result) != 0)
                {
                    JObject jObject = JsonConvert.DeserializeObject(result) as JObject;
                    if (!CheckData.Check_Bool(jObject["error"]))
                    {
                        success = true;
                    }
                }

                if (this.frm.IsHandleCreated && !this.frm.IsDisposed)
                {
                    this.frm.BeginInvoke(new Action(() =>
                    {
                        if (success)
                        {
                            this.frm.Chromium.ExecuteJavascript("JSObjBack.Success('" + LangHelper.DeleteSuccess() + "');");
                            SynchCommonData.ReportActionLog(EnumActionModule.szzx, EnumActionKind.szzx_feysz, EnumActionSub.delete, "delete anti ip", JsonConvert.SerializeObject(jData, Formatting.None));
                        }
                        else
                        {
                            this.frm.Chromium.ExecuteJavascript("JSObjBack.Error('" + LangHelper.OperationFailed() + "');");
                        }
                    }));
                }
            }
            catch (Exception ex)
            {
                LogHelper.Log("DeleteAEAntiSetting error:" + ex.ToString());
            }
        }

        /// <summary>
        /// 删除
        /// </summary>
        /// <param name="sender"></param>
        /// <param name="e"></param>
        private void DeleteDataAsync(object sender, CfrV8HandlerExecuteEventArgs e)
        {
            try
            {
                JObject jData = JsonConvert.DeserializeObject<JObject>(e.Arguments[0].ToString());
                if (jData == null)
                {
                    return;
                }

                long id = CheckData.Check_Long(jData["id"]);
                if (id == 0)
                {
                    return;
                }

                // Only the id continues past the handler; the rest of the page's object is
                // dropped.
                new Action(() => this.DeleteAnti(id)).BeginInvoke(null, null);
            }
            catch (Exception ex)
            {
                LogHelper.Log("DeleteAnti error:" + ex.ToString());
            }
        }

        /// <summary>
        /// Sends the id as the DeleteSettingAnti action. After success it logs the bare id, unlike
        /// DisableAnti, which logs the page's object.
        /// </summary>
        private void DeleteAnti(long id)
        {
            try
            {
                Dictionary<string, string> data = new Dictionary<string, string>();

                string url = string.Empty;

                bool success = false;

                string result = string.Empty;

                data.Add("id", id.ToString());

                url = Config.ServerURL + "/Api/SettingsAnti/" + Config.AccountID + "-" + DateTime.Now.Ticks;

                result = RequestCommon.HttpGetData(url, "DeleteSettingAnti", data);

                if (string.Compare("success", result) != 0)
                {
                    JObject jObject = JsonConvert.DeserializeObject(result) as JObject;
                    if (!CheckData.Check_Bool(jObject["error"]))
                    {
                        success = true;
                    }
                }

                if (this.frm.IsHandleCreated && !this.frm.IsDisposed)
                {
                    this.frm.BeginInvoke(new Action(() =>
                    {
                        if (success)
                        {
                            this.frm.Chromium.ExecuteJavascript("JSObjBack.Success('" + LangHelper.DeleteSuccess() + "');");
                            // Every action log from this class uses the same module and kind; only
                            // the sub-action and the description text tell the operations apart.
                            SynchCommonData.ReportActionLog(EnumActionModule.szzx, EnumActionKind.szzx_feysz, EnumActionSub.delete, "delete anti setting", id.ToString());
                        }
                        else
                        {
                            this.frm.Chromium.ExecuteJavascript("JSObjBack.Error('" + LangHelper.OperationFailed() + "');");
                        }
                    }));
                }
            }
            catch (Exception ex)
            {
                LogHelper.Log("DeleteAnti error:" + ex.ToString());
            }
        }
    }
}
