/*
 * Two handlers serve SMS requests from the embedded browser page. Each reads fields from the
 * incoming JObject, sends them to an SMS service endpoint through the settings form's
 * ClientSmsHttpRequest, and parses the JSON reply, whose error flag decides success. The HTTP call
 * runs on the calling thread, so the outcome is handed to the form's UI thread with BeginInvoke,
 * and only while the form still has a live window handle. CheckSmsOpen answers the page with a
 * script, while QuerySmsState passes its outcome to ShowSmsState.
 */
using Chromium;
using Chromium.Remote.Event;
using Chromium.WebBrowser;
using Newtonsoft.Json;
using Newtonsoft.Json.Converters;
using Newtonsoft.Json.Linq;
using System;
using System.Collections.Generic;
using System.Linq;
using System.Windows.Forms;
using Net.HtmlUI;
using WCClient.Code.Common;
using WCClient.Forms;

namespace WCClient.Code.JSObjects
{
    public partial class JsSMSObject : JSObject
    {
        private void CheckSmsOpen(JObject data)
        {
            try
            {
                var method = CheckData.Check_String(data["method"]);

                bool success = false;

                bool smsopen = true;

                JObject jData = null;

                frmSetting form = this.mainForm;

                // An empty configured host marks the service as closed, so no request is sent and
                // the page receives the service-start failure message.
                if (Config.SMSHost.Length.Equals(0))
                {
                    smsopen = false;
                }

                var host = CheckData.Check_String(data["host"]);

                var port = CheckData.Check_String(data["port"]);

                var param = CheckData.Check_String(data["param"]);

                Dictionary<string, string> dic = new Dictionary<string, string>();

                // host, port and param from the page are forwarded unchanged as request
                // parameters.
                dic["port"] = port;

                dic["host"] = host;

                dic["param"] = param;

                if (smsopen)
                {
                    string result = form.ClientSmsHttpRequest("JSON", "/Sms/IsOpen", dic, "");

                    // An empty reply leaves success false and jData null, so the else branch keeps
                    // the default message.
                    if (!result.Equals(string.Empty))
                    {
                        jData = JsonConvert.DeserializeObject(result) as JObject;

                        if (!CheckData.Check_Bool(jData["error"]))
                        {
                            success = true;
                        }
                    }
                }

                // BeginInvoke needs a created handle, and a disposed form cannot run the callback,
                // so the reply is dropped in those cases.
                if (!form.IsHandleCreated || form.IsDisposed)
                {
                    return;
                }

                // Exceptions thrown inside this delegate surface later on the UI thread and are
                // not caught by the surrounding try.
                form.BeginInvoke(new Action(() => {
                    if (success && smsopen)
                    {
                        JObject json = new JObject();

                        // A missing smsPwd or smsName key becomes a JSON null, and tel is echoed
                        // back from the original request.
                        json["pwd"] = jData["smsPwd"] == null ? null : JToken.FromObject(jData["smsPwd"]);

                        json["name"] = jData["smsName"] == null ? null : JToken.FromObject(jData["smsName"]);

                        json["tel"] = data["tel"];

                        // The script is the method string followed by the object, serialized with
                        // the shared DateTimeConverter so dates keep one format.
                        form.Chromium.Browser.GetFrame("").ExecuteJavaScript(String.Concat(method, "\",", JsonConvert.SerializeObject(json, Formatting.None, Consts.DateTimeConverter), ");"));
                    }
                    else
                    {
                        var code = string.Empty;

                        var msg = "送信客户端未启动，仅消息及附件库可查询";

                        // A closed service takes priority. Otherwise a reply code picks the
                        // message: for example, "code2" gives the same text as a closed service.
                        // An unknown code or a missing reply keeps the default.
                        if (!smsopen)
                        {
                            msg = "系统未能启动短信服务,请保持网络正常,并联系管理员";
                        }
                        else if (jData != null)
                        {
                            code = CheckData.Check_String(jData["code"]);

                            if (string.Compare(code, "code1") == 0)
                            {
                                msg = "短信服务消息一";
                            }

                            if (string.Compare(code, "code2") == 0)
                            {
                                msg = "系统未能启动短信服务,请保持网络正常,并联系管理员";
                            }

                            if (string.Compare(code, "code3") == 0)
                            {
                                msg = "短信服务消息二";
                            }
                        }

                        form.Chromium.ExecuteJavascript("Phone.smsResponse('" + msg + "');");
                    }
                }));
            }
            catch (Exception e)
            {
                // The log covers failures while building the request, calling the service or
                // parsing the reply.
                LogHelper.Log("访问短信服务器出错" + e.ToString());
            }
        }

        private void QuerySmsState(JObject data)
        {
            try
            {
                bool success = false;

                JObject jData = null;

                frmSetting form = this.mainForm;

                Dictionary<string, string> dic = new Dictionary<string, string>();

                // Only key and value are forwarded to the state endpoint.
                dic["key"] = CheckData.Check_String(data["key"]);

                dic["value"] = CheckData.Check_String(data["value"]);

                string result = form.ClientSmsHttpRequest("JSON", "/Sms/State", dic, "");

                if (!result.Equals(string.Empty))
                {
                    jData = JsonConvert.DeserializeObject(result) as JObject;

                    if (!CheckData.Check_Bool(jData["error"]))
                    {
                        success = true;
                    }
                }

                if (!form.IsHandleCreated || form.IsDisposed)
                {
                    return;
                }

                // ShowSmsState receives the original request, the success flag and the parsed
                // reply, which is null when the reply was empty.
                form.BeginInvoke(new Action(() => ShowSmsState(data, success, jData)));
            }
            catch (Exception e)
            {
                LogHelper.Log("查询短信服务器出错" + e.ToString());
            }
        }
    }
}
