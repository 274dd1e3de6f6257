/*
 * Two page-callable actions each parse a JSON filter into a string dictionary, send it to the CRM
 * server and report the outcome back to the page by running script in the form's browser. The work
 * runs inside a delegate handed to Global.N278gTlBAYkJrQaS5B3DI, and the reply is sent through
 * scrmForm.BeginInvoke. Both methods depend on the shared scrmForm field, which must cast to
 * FrmSCrmShowWeb for the action to start and to WinFormium for the reply to run.
 */
using System;
using System.Collections.Generic;
using Chromium.WebBrowser;
using Net.HtmlUI;
using Newtonsoft.Json;
using Newtonsoft.Json.Linq;
using WCClient.Code.Common;
using WCClient.Code.Models;

namespace WCClient.Code.JSObjects
{
    public partial class JsSCrmObject : JSObject
    {
        /// <summary>
        /// Every URL part, request name, JSON key and script fragment here comes from this lookup,
        /// so changing an id changes the wire format.
        /// </summary>
        private static string Str(int id)
        {
            return (string)s30DKUxc3TiQUNiwbXv.Agm0O2xlrXeyA4AtOK4.I39m704EPVs(id);
        }

        /// <summary>
        /// 客户链接Scrm
        /// </summary>
        public void ConnectCRM(string filter)
        {
            FrmSCrmShowWeb form = scrmForm as FrmSCrmShowWeb;

            // If the form is another type or its WebView is disposed, nothing runs and the page
            // gets no reply.
            if (form != null && !form.WebView.IsDisposed)
            {
                Code.Common.Global.N278gTlBAYkJrQaS5B3DI(() =>
                {
                    // This stays false on any exception or on the sentinel response, which sends
                    // the page down the failure script.
                    bool success = false;

                    try
                    {
                        Dictionary<string, string> param = JsonConvert.DeserializeObject<Dictionary<string, string>>(filter);

                        // Appending the current tick count makes each request URL differ from the
                        // last.
                        string url = Config.ServerURL + Str(66066) + Config.AccountID.ToString() + Str(10802) + DateTime.Now.Ticks.ToString();
                        string data = RequestCommon.HttpGetData(url, Str(404528), param);

                        // A response equal to this sentinel string is not parsed.
                        if (data != Str(27596))
                        {
                            JObject jo = JsonConvert.DeserializeObject<JObject>(data);
                            // The call succeeds only when Check_Bool reads this field as false.
                            success = !CheckData.Check_Bool(jo[Str(27622)]);
                        }
                    }
                    catch (Exception ex)
                    {
                        // Bad filter JSON or request errors are logged and swallowed, so the page
                        // still receives the failure script below.
                        LogHelper.Log(Str(404546) + ex.ToString());
                    }

                    // The form may have closed while the request ran, and BeginInvoke needs a live
                    // handle.
                    if (scrmForm.IsHandleCreated && !scrmForm.IsDisposed)
                    {
                        scrmForm.BeginInvoke(new Action(() =>
                        {
                            // A success runs two scripts in order, and a failure runs one.
                            if (success)
                            {
                                ((WinFormium)scrmForm).Chromium.ExecuteJavascript(Str(404592) + RI9rMYFyoMH56L87Bi.fNwy4QbERupawDiy8X.KQ99xkYdCa() + Str(8526));
                                ((WinFormium)scrmForm).Chromium.ExecuteJavascript(Str(404642));
                            }
                            else
                            {
                                ((WinFormium)scrmForm).Chromium.ExecuteJavascript(Str(120976) + LN8K0GDVoautjanoaK.ut9Du2WVWKguLglrjN.HoM6G6wN0S() + Str(8526));
                            }
                        }));
                    }
                });
            }
        }

        /// <summary>
        /// 线索列表
        /// </summary>
        public void CrmClueList(string filter)
        {
            FrmSCrmShowWeb form = scrmForm as FrmSCrmShowWeb;

            if (form != null && !form.WebView.IsDisposed)
            {
                Code.Common.Global.N278gTlBAYkJrQaS5B3DI(() =>
                {
                    // The defaults give the page the same object shape even when the request
                    // fails.
                    JObject jdata = new JObject();
                    try
                    {
                        Dictionary<string, string> param = JsonConvert.DeserializeObject<Dictionary<string, string>>(filter);

                        // A missing key throws here and is logged, and the page then receives
                        // jdata holding only the keys set before the throw.
                        jdata[Str(12762)] = param[Str(131940)];
                        jdata[Str(37488)] = param[Str(37488)];
                        jdata[Str(12778)] = 0;
                        jdata[Str(12800)] = 0;
                        jdata[Str(69438)] = null;

                        string url = Config.ServerURL + Str(66066) + Config.AccountID.ToString() + Str(10802) + DateTime.Now.Ticks.ToString();

                        // Without the k8 permission, the operator's own id is added to the query
                        // parameters.
                        if (!Config.Permission.HasFlag(EnumOperatorPermission.k8))
                        {
                            param[Str(68604)] = Config.OperatorID.ToString();
                        }

                        string data = RequestCommon.HttpGetData(url, Str(404682), param);

                        if (data != Str(27596))
                        {
                            JObject jo = JsonConvert.DeserializeObject<JObject>(data);

                            // The defaults are replaced only when Check_Bool reads this field as
                            // false.
                            if (!CheckData.Check_Bool(jo[Str(27622)]))
                            {
                                jdata[Str(69438)] = jo[Str(27676)];
                                jdata[Str(12800)] = jo[Str(162012)];
                                // XoPm3tveoQT combines the count stored just above with the param
                                // value that was copied into jdata earlier.
                                jdata[Str(12778)] = XoPm3tveoQT(CheckData.Check_Int(jo[Str(162012)]), CheckData.Check_Int(param[Str(37488)]));
                            }
                        }
                    }
                    catch (Exception ex)
                    {
                        LogHelper.Log(Str(404702) + ex.ToString());
                    }

                    if (scrmForm.IsHandleCreated && !scrmForm.IsDisposed)
                    {
                        // The script calls the page function only if it exists, so an unloaded
                        // page does not raise a script error.
                        scrmForm.BeginInvoke(new Action(() =>
                        {
                            ((WinFormium)scrmForm).Chromium.ExecuteJavascript(string.Format(@"if(typeof({0}) == 'function') {0}({1});",
                        vCH5TLBA1Xhflh7DmKAH(), JsonConvert.SerializeObject(jdata)));
                        }));
                    }
                });
            }
        }
    }
}
