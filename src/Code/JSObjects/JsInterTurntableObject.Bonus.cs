/*
 * Lets page script fetch a user's info or a bonus from a web service and get the answer back as a
 * script call. Each public method passes its work as a lambda to Fx.BeginInvoke. The lambda posts
 * its arguments to a service endpoint and parses the JSON reply, then uses the browser control's
 * BeginInvoke to run a page function. A reply succeeds only when it is neither the literal "null"
 * nor "false" and its code field checks false. On success the data field goes to a page callback;
 * otherwise a localized failure message is shown.
 */
using System;
using System.Collections.Generic;
using System.Windows.Forms;
using Chromium.WebBrowser;
using Newtonsoft.Json;
using Newtonsoft.Json.Linq;
using WCClient.Code.Common;
using WCClient.Properties;

namespace WCClient.Code.JSObjects
{
    /// <summary>
    /// 微转盘
    /// </summary>
    public partial class JsInterTurntableObject : JSObject
    {
        /// <summary>
        /// 请求OpenId
        /// </summary>
        public void RequestOpenId(string tid)
        {
            Fx.BeginInvoke(() =>
            {
                try
                {
                    // success stays false unless a parsed reply passes the code check, so every
                    // other outcome, including the "null" or "false" reply, leads to the failure
                    // message.
                    var success = false;
                    JObject jData = null;
                    var rdata = string.Empty;
                    var dic = new Dictionary<string, string>();
                    dic.Add("tid", tid);
                    // The endpoint receives the ticket id as its only parameter, and the third
                    // argument is passed empty.
                    var result = InvokeWebService("user/myinfo", dic, "");
                    if (string.Compare(result, "null") != 0 && string.Compare(result, "false") != 0)
                    {
                        jData = JsonConvert.DeserializeObject(result) as JObject;
                        // A truthy code marks a service-side error, so success stays false even
                        // though the reply parsed.
                        if (CheckData.Check_Bool(jData["code"]))
                        {
                            rdata = CheckData.Check_String(jData["errormsg"]);
                        }
                        else
                        {
                            success = true;
                        }
                    }

                    // Skips the UI work once the browser form is closed, since BeginInvoke on a
                    // control without a live handle throws.
                    if (_winBrowser.IsHandleCreated && !_winBrowser.IsDisposed)
                    {
                        _winBrowser.BeginInvoke(new Action(() =>
                        {
                            if (success)
                            {
                                // Backslashes are doubled before single quotes are escaped, so the
                                // JSON can sit inside a single-quoted script literal; in the other
                                // order, the backslash added before a quote would be doubled too.
                                // For example, the serialized text "O'Neil" becomes "O\'Neil".
                                _winBrowser.Chromium.ExecuteJavascript("$.GetOpenID(true,'" + JsonConvert.SerializeObject(jData["data"], Newtonsoft.Json.Formatting.None, Consts.DateTimeConverter).Replace("\\", "\\\\").Replace("'", "\\'") + "')");
                            }
                            else
                            {
                                _winBrowser.Chromium.ExecuteJavascript("$.ShowMessage('" + Resources.RequestOpenIdFailed + "');");
                            }
                        }));
                    }
                }
                catch (Exception ex)
                {
                    // This catch covers only the service call and parsing; errors thrown later
                    // inside the UI lambda fall outside it.
                    LogHelper.Log("方法RequestOpenId错误：" + ex.ToString());
                }
            });
        }

        /// <summary>
        /// Follows the same flow as RequestOpenId, but sends both tid and openid to the bonus
        /// endpoint and reports through $.GetBonus.
        /// </summary>
        public void GetBonus(string tid, string openid)
        {
            Fx.BeginInvoke(() =>
            {
                try
                {
                    var success = false;
                    JObject jData = null;
                    var rdata = string.Empty;
                    var dic = new Dictionary<string, string>();
                    dic.Add("tid", tid);
                    dic.Add("openid", openid);
                    var result = InvokeWebService("QYBonus/getBonus", dic, "");
                    if (string.Compare(result, "null") != 0 && string.Compare(result, "false") != 0)
                    {
                        jData = JsonConvert.DeserializeObject(result) as JObject;
                        if (CheckData.Check_Bool(jData["code"]))
                        {
                            rdata = CheckData.Check_String(jData["errormsg"]);
                        }
                        else
                        {
                            success = true;
                        }
                    }

                    if (_winBrowser.IsHandleCreated && !_winBrowser.IsDisposed)
                    {
                        _winBrowser.BeginInvoke(new Action(() =>
                        {
                            if (success)
                            {
                                // Uses the same escaping as the open-id callback, so the bonus
                                // data arrives as one string argument after true.
                                _winBrowser.Chromium.ExecuteJavascript("$.GetBonus(true,'" + JsonConvert.SerializeObject(jData["data"], Newtonsoft.Json.Formatting.None, Consts.DateTimeConverter).Replace("\\", "\\\\").Replace("'", "\\'") + "')");
                            }
                            else
                            {
                                _winBrowser.Chromium.ExecuteJavascript("$.ShowMessage('" + Resources.GetBonusFailed + "');");
                            }
                        }));
                    }
                }
                catch (Exception ex)
                {
                    LogHelper.Log("方法GetBounsOpenId错误：" + ex.ToString());
                }
            });
        }
    }
}
