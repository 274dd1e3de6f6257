/*
 * Lets script in the settings form's embedded Chromium page list, add, change, set, save and
 * delete company records through a server web service. The constructor binds six JavaScript
 * function names to handlers. Each handler reads its JSON arguments on the calling thread and then
 * hands the HTTP round trip to a thread-pool thread through the delegate's BeginInvoke, so the
 * script call returns at once with no value. The reply is parsed into a JObject and marshalled
 * back to the UI thread with frm.BeginInvoke. There, actionResult on the main page shows a status
 * message, and a callback in the "content" frame receives the changed data. The only shared state
 * is the form reference.
 */
using System;
using System.Collections.Generic;
using Chromium;
using Chromium.Remote.Event;
using Chromium.WebBrowser;
using Newtonsoft.Json;
using Newtonsoft.Json.Linq;
using WCClient.Code.Common;
using Net.HtmlUI;
using WCClient.Forms;
namespace WCClient.Code.JSObjects
{
    //Javascript和C#交互对象
    public class JsCompanyObject : JSObject
    {
        /// <summary>
        /// Form that owns the Chromium control. Every handler sends its results back through it, so
        /// handlers can outlive the page only as far as the handle and disposal check further down
        /// allows.
        /// </summary>
        private frmSetting frm;

        /// <summary>
        /// Each AddFunction name is the name page script calls on this object, and its Execute
        /// event runs the matching private handler. Six functions are registered.
        /// </summary>
        internal JsCompanyObject(frmSetting frm)
        {
            this.frm = frm;
            this.AddFunction("getCompanys").Execute += GetCompanys;
            this.AddFunction("updateCompany").Execute += UpdateCompany;
            this.AddFunction("insertCompany").Execute += InsertCompany;
            this.AddFunction("deleteCompany").Execute += DeleteCompany;
            this.AddFunction("setCompany").Execute += SetCompany;
            this.AddFunction("saveCompany").Execute += SaveCompany;
        }

        //保存企业信息
        private void SaveCompany(object sender, CfrV8HandlerExecuteEventArgs e)
        {
            // Needs both the changed fields and the full record. With fewer arguments the call is
            // ignored and the page gets no actionResult reply.
            if (e.Arguments == null || e.Arguments.Length < 2)
            {
                return;
            }
            // Both arguments are turned into strings and parsed here, on the calling thread, so
            // the background action works only on its own JObject instances.
            JObject result = JsonConvert.DeserializeObject<JObject>(e.Arguments[0].ToString());
            JObject data = JsonConvert.DeserializeObject<JObject>(e.Arguments[1].ToString());
            new Action(() =>
            {
                try
                {
                    Dictionary<string, string> param = new Dictionary<string, string>();
                    // Each property of the changed fields becomes a request parameter, and its
                    // string form is also written into the record sent back to the page. For
                    // example, {"tel":123} sends tel=123 and leaves data.tel as the string "123".
                    foreach (var _item in result.Properties())
                    {
                        param.Add(_item.Name, _item.Value.ToString());
                        data[_item.Name] = (JToken)_item.Value.ToString();
                    }
                    // The Ticks value makes each request URL different from the last one.
                    string url = Config.ServerURL + "/WebService/SoapService.asmx/JsonService?accid=" + Config.AccountID + "&time=" + DateTime.Now.Ticks;//服务器地址

                    // The handler path picks the server operation through its operate value, and
                    // the dictionary carries the field values.
                    string response = RequestCommon.HttpGetData(url, "/JsonHandler.ashx?operate=saveCompany", param);
                    bool success = false;
                    JObject jData = null;
                    // A literal "null" body counts as failure, so success stays false and the page
                    // is shown the generic failure text.
                    if (string.Compare("null", response) != 0)
                    {
                        jData = JsonConvert.DeserializeObject(response) as JObject;
                        // If the body is not a JSON object, jData is null and this indexing
                        // throws. The catch below then only logs it, and the page gets no reply.
                        if (!CheckData.Check_Bool(jData["error"]))
                        {
                            success = true;
                        }
                    }
                    //执行操作每次都检查网页是否已经去除或防止关闭导致的窗体释放后的异常
                    if (this.frm.IsHandleCreated && !this.frm.IsDisposed)
                    {
                        // This lambda runs later on the UI thread and captures success and data.
                        // Exceptions thrown inside it are not caught by the surrounding try, which
                        // has already finished by then.
                        this.frm.BeginInvoke(new Action(() =>
                        {
                            if (success)
                            {
                                // The status message goes to the top-level page, while the updated
                                // record goes to the frame named "content". These are two separate
                                // script contexts.
                                this.frm.Chromium.ExecuteJavascript("actionResult({error:'false',errmsg:'" + MessageText.SaveSucceeded() + "'})");
                                // The record is serialized without indentation and placed directly
                                // in the script text as the JavaScript argument.
                                this.frm.Chromium.Browser.GetFrame("content").ExecuteJavaScript("updateCompanySuccess(" + JsonConvert.SerializeObject(data, Formatting.None) + ")");
                                // An action log entry is written only on success, after the page
                                // has been updated.
                                SynchCommonData.ReportActionLog(EnumActionModule.szzx, EnumActionKind.szzx_qyxx, EnumActionSub.update, "保存企业信息", "");
                            }
                            else
                            {
                                this.frm.Chromium.ExecuteJavascript("actionResult({error:'true',errmsg:'" + MessageText.Failed() + "'})");
                            }
                        }));
                    }
                }
                catch (Exception ex)
                {
                    LogHelper.Log("Call saveCompany error:" + ex.ToString());
                }
            }).BeginInvoke(null, null);
        }

        //设置企业信息
        private void SetCompany(object sender, CfrV8HandlerExecuteEventArgs e)
        {
            // Apart from the operate value, the path is the same as in SaveCompany. The difference
            // is that a failed reply's errmsg is kept so the page can show a more specific
            // message.
            if (e.Arguments == null || e.Arguments.Length == 0)
            {
                return;
            }
            JObject result = JsonConvert.DeserializeObject<JObject>(e.Arguments[0].ToString());
            JObject data = JsonConvert.DeserializeObject<JObject>(e.Arguments[1].ToString());
            new Action(() =>
            {
                try
                {
                    Dictionary<string, string> param = new Dictionary<string, string>();
                    foreach (var _item in result.Properties())
                    {
                        param.Add(_item.Name, _item.Value.ToString());
                        data[_item.Name] = (JToken)_item.Value.ToString();
                    }
                    string url = Config.ServerURL + "/WebService/SoapService.asmx/JsonService?accid=" + Config.AccountID + "&time=" + DateTime.Now.Ticks;//服务器地址

                    string response = RequestCommon.HttpGetData(url, "/JsonHandler.ashx?operate=setCompany", param);
                    bool success = false;
                    JObject jData = null;

                    string error = string.Empty;
                    if (string.Compare("null", response) != 0)
                    {
                        jData = JsonConvert.DeserializeObject(response) as JObject;
                        if (!CheckData.Check_Bool(jData["error"]))
                        {
                            success = true;
                        }
                        else
                        {
                            // Only the failure branch reads errmsg. A success reply never sets
                            // error.
                            error = CheckData.Check_String(jData["errmsg"]);
                        }
                    }
                    //执行操作每次都检查网页是否已经去除或防止关闭导致的窗体释放后的异常
                    if (this.frm.IsHandleCreated && !this.frm.IsDisposed)
                    {
                        this.frm.BeginInvoke(new Action(() =>
                        {
                            if (success)
                            {
                                this.frm.Chromium.ExecuteJavascript("actionResult({error:'false',errmsg:'" + MessageText.UpdateSucceeded() + "'})");
                                this.frm.Chromium.Browser.GetFrame("content").ExecuteJavaScript("updateCompanySuccess(" + JsonConvert.SerializeObject(data, Formatting.None) + ")");
                                SynchCommonData.ReportActionLog(EnumActionModule.szzx, EnumActionKind.szzx_qyxx, EnumActionSub.update, "设置企业信息", "");
                            }
                            else
                            {
                                // Suppose the reply is {"error":true,"errmsg":"exists"}. The page
                                // then shows the AlreadyExists text. Any other errmsg, or a "null"
                                // reply, shows Failed.
                                this.frm.Chromium.ExecuteJavascript("actionResult({error:'true',errmsg:'" + (string.Compare(error, "exists") == 0 ? MessageText.AlreadyExists() : MessageText.Failed()) + "'})");
                            }
                        }));
                    }
                }
                catch (Exception ex)
                {
                    LogHelper.Log("Call setCompany error:" + ex.ToString());
                }
            }).BeginInvoke(null, null);
        }

        //删除公司
        private void DeleteCompany(object sender, CfrV8HandlerExecuteEventArgs e)
        {
            if (e.Arguments == null || e.Arguments.Length == 0)
            {
                return;
            }
            // The same integer is sent to the server as "_id" and later passed to
            // deleteCompanySuccess. This lets the page drop the row it asked to delete.
            int id = CheckData.Check_Int(e.Arguments[0].ToString());
            new Action(() =>
            {
                try
                {
                    Dictionary<string, string> param = new Dictionary<string, string>();
                    // The id is the only request parameter for a delete.
                    param.Add("_id", id.ToString());

                    string url = Config.ServerURL + "/WebService/SoapService.asmx/JsonService?accid=" + Config.AccountID + "&time=" + DateTime.Now.Ticks;//服务器地址

                    string response = RequestCommon.HttpGetData(url, "/JsonHandler.ashx?operate=deleteCompany", param);
                    bool success = false;
                    JObject jData = null;
                    if (string.Compare("null", response) != 0)
                    {
                        jData = JsonConvert.DeserializeObject(response) as JObject;
                        if (!CheckData.Check_Bool(jData["error"]))
                        {
                            success = true;
                        }
                    }
                    //执行操作每次都检查网页是否已经去除或防止关闭导致的窗体释放后的异常
                    if (this.frm.IsHandleCreated && !this.frm.IsDisposed)
                    {
                        this.frm.BeginInvoke(new Action(() =>
                        {
                            if (success)
                            {
                                this.frm.Chromium.ExecuteJavascript("actionResult({error:'false',errmsg:'" + MessageText.DeleteSucceeded() + "'})");
                                // The id is placed in the script as a bare number literal.
                                this.frm.Chromium.Browser.GetFrame("content").ExecuteJavaScript("deleteCompanySuccess(" + id.ToString() + ")");
                                SynchCommonData.ReportActionLog(EnumActionModule.szzx, EnumActionKind.szzx_qyxx, EnumActionSub.delete, "删除企业信息", "");
                            }
                            else
                            {
                                this.frm.Chromium.ExecuteJavascript("actionResult({error:'true',errmsg:'" + MessageText.Failed() + "'})");
                            }
                        }));
                    }
                }
                catch (Exception ex)
                {
                    LogHelper.Log("Call deleteCompany error:" + ex.ToString());
                }
            }).BeginInvoke(null, null);
        }

        //添加企业
        private void InsertCompany(object sender, CfrV8HandlerExecuteEventArgs e)
        {
            if (e.Arguments == null || e.Arguments.Length == 0)
            {
                return;
            }
            // Only the new record's fields are taken. The page receives the server's copy of the
            // record, not what it submitted.
            JObject result = JsonConvert.DeserializeObject<JObject>(e.Arguments[0].ToString());
            new Action(() =>
            {
                try
                {
                    Dictionary<string, string> param = new Dictionary<string, string>();
                    foreach (var _item in result.Properties())
                    {
                        // Unlike the save, set and update handlers, there is no local record to
                        // merge the values into.
                        param.Add(_item.Name, _item.Value.ToString());
                    }
                    string url = Config.ServerURL + "/WebService/SoapService.asmx/JsonService?accid=" + Config.AccountID + "&time=" + DateTime.Now.Ticks;//服务器地址

                    string response = RequestCommon.HttpGetData(url, "/JsonHandler.ashx?operate=insertCompany", param);
                    bool success = false;
                    JObject jData = null;

                    string error = string.Empty;
                    if (string.Compare("null", response) != 0)
                    {
                        jData = JsonConvert.DeserializeObject(response) as JObject;
                        if (!CheckData.Check_Bool(jData["error"]))
                        {
                            success = true;
                        }
                        else
                        {
                            error = CheckData.Check_String(jData["errmsg"]);
                        }
                    }
                    //执行操作每次都检查网页是否已经去除或防止关闭导致的窗体释放后的异常
                    if (this.frm.IsHandleCreated && !this.frm.IsDisposed)
                    {
                        this.frm.BeginInvoke(new Action(() =>
                        {
                            if (success)
                            {
                                this.frm.Chromium.ExecuteJavascript("actionResult({error:'false',errmsg:'" + MessageText.AddSucceeded() + "'})");
                                // The argument comes from the server's "data" field. If that field
                                // is missing, jData["data"] is null and the script receives
                                // insertCompanySuccess(null).
                                this.frm.Chromium.Browser.GetFrame("content").ExecuteJavaScript("insertCompanySuccess(" + JsonConvert.SerializeObject(jData["data"], Formatting.None) + ")");
                                SynchCommonData.ReportActionLog(EnumActionModule.szzx, EnumActionKind.szzx_qyxx, EnumActionSub.add, "添加企业信息", "");
                            }
                            else
                            {
                                // The generic failure text is the default. It is replaced only
                                // when errmsg is exactly "exists".
                                string message = MessageText.Failed();
                                if (string.Compare(error, "exists") == 0)
                                {
                                    message = MessageText.AlreadyExists();
                                }
                                this.frm.Chromium.ExecuteJavascript("actionResult({error:'true',errmsg:'" + message + "'})");
                            }
                        }));
                    }
                }
                catch (Exception ex)
                {
                    LogHelper.Log("Call insertCompany error:" + ex.ToString());
                }
            }).BeginInvoke(null, null);
        }

        //修改企业信息
        private void UpdateCompany(object sender, CfrV8HandlerExecuteEventArgs e)
        {
            if (e.Arguments == null || e.Arguments.Length == 0)
            {
                return;
            }
            // jupdate holds the changed fields, and data holds the full record that is echoed back
            // through refreshCompany.
            JObject jupdate = JsonConvert.DeserializeObject<JObject>(e.Arguments[0].ToString());
            JObject data = JsonConvert.DeserializeObject<JObject>(e.Arguments[1].ToString());
            new Action(() =>
            {
                try
                {
                    Dictionary<string, string> param = new Dictionary<string, string>();
                    foreach (var _item in jupdate.Properties())
                    {
                        param.Add(_item.Name, _item.Value.ToString());
                        // Here the original token is stored rather than its string form, so value
                        // types survive. For example, {"tel":123} leaves data.tel as the number
                        // 123, not "123".
                        data[_item.Name] = _item.Value;
                    }
                    // This request goes to the CompanyService path, while the insert, set, save
                    // and delete handlers use JsonService.
                    string url = Config.ServerURL + "/WebService/SoapService.asmx/CompanyService?accid=" + Config.AccountID + "&time=" + DateTime.Now.Ticks;//服务器地址

                    string response = RequestCommon.HttpGetData(url, "/JsonHandler.ashx?operate=updateCompany", param);
                    bool success = false;
                    JObject jData = null;
                    if (string.Compare("null", response) != 0)
                    {
                        jData = JsonConvert.DeserializeObject(response) as JObject;
                        if (!CheckData.Check_Bool(jData["error"]))
                        {
                            success = true;
                        }
                    }
                    //执行操作每次都检查网页是否已经去除或防止关闭导致的窗体释放后的异常
                    if (this.frm.IsHandleCreated && !this.frm.IsDisposed)
                    {
                        this.frm.BeginInvoke(new Action(() =>
                        {
                            if (success)
                            {
                                this.frm.Chromium.ExecuteJavascript("actionResult({error:'false',errmsg:'" + MessageText.UpdateSucceeded() + "'})");
                                // The merged record is passed to refreshCompany in the "content"
                                // frame, not to updateCompanySuccess as in the save and set
                                // handlers.
                                this.frm.Chromium.Browser.GetFrame("content").ExecuteJavaScript("refreshCompany(" + JsonConvert.SerializeObject(data, Formatting.None) + ")");
                                SynchCommonData.ReportActionLog(EnumActionModule.szzx, EnumActionKind.szzx_qyxx, EnumActionSub.update, "修改企业信息", "");
                            }
                            else
                            {
                                this.frm.Chromium.ExecuteJavascript("actionResult({error:'true',errmsg:'" + MessageText.Failed() + "'})");
                            }
                        }));
                    }
                }
                catch (Exception ex)
                {
                    LogHelper.Log("Call updateCompany error:" + ex.ToString());
                }
            }).BeginInvoke(null, null);
        }

        //查询企业列表
        private void GetCompanys(object sender, CfrV8HandlerExecuteEventArgs e)
        {
            // Takes no arguments from the script call and returns at once. The whole load runs on
            // a thread-pool thread.
            new Action(LoadCompanys).BeginInvoke(null, null);
        }

        /// <summary>
        /// Fetches the full company list without parameters. On success it passes the server's
        /// "data" value to setCompanys in the "content" frame. On failure the main page shows the
        /// LoadFailed text. Because this only reads, no action log entry is written.
        /// </summary>
        private void LoadCompanys()
        {
            try
            {
                string url = Config.ServerURL + "/WebService/SoapService.asmx/CompanyService?accid=" + Config.AccountID + "&time=" + DateTime.Now.Ticks;//服务器地址

                // The null dictionary means the request carries only the handler path and the
                // URL's query values.
                string response = RequestCommon.HttpGetData(url, "/JsonHandler.ashx?operate=getCompanys", (Dictionary<string, string>)null);
                bool success = false;
                JObject jData = null;
                if (string.Compare("null", response) != 0)
                {
                    jData = JsonConvert.DeserializeObject(response) as JObject;
                    if (!CheckData.Check_Bool(jData["error"]))
                    {
                        success = true;
                    }
                }
                //执行操作每次都检查网页是否已经去除或防止关闭导致的窗体释放后的异常
                if (this.frm.IsHandleCreated && !this.frm.IsDisposed)
                {
                    this.frm.BeginInvoke(new Action(() =>
                    {
                        if (success)
                        {
                            // There is no status message on success; the list itself is the only
                            // reply.
                            this.frm.Chromium.Browser.GetFrame("content").ExecuteJavaScript("setCompanys(" + JsonConvert.SerializeObject(jData["data"], Formatting.None) + ")");
                        }
                        else
                        {
                            this.frm.Chromium.ExecuteJavascript("actionResult({error:'true',errmsg:'" + MessageText.LoadFailed() + "'})");
                        }
                    }));
                }
            }
            catch (Exception ex)
            {
                // As in the other handlers, a failure here is only logged, and the page receives
                // neither a list nor an actionResult.
                LogHelper.Log("Call getCompanys error:" + ex.ToString());
            }
        }
    }
}
