/*
 * These partial-class handlers answer V8 callbacks from the settings page's JavaScript. Each
 * handler parses its first argument as a JSON object and then runs its work in a delegate started
 * with BeginInvoke, so the browser callback returns before that work finishes. Settings changes go
 * through SettingHelper and SettingTable. Replies reach the page by running script on the
 * frmSetting instance held in OtBm3wPiLJk. BQdm3YTNxVJ wraps the form's MiniHttpRequest, and
 * NUKm3H2FQxW pushes customer-service data to the page on the form's UI thread.
 */
using System;
using System.Collections.Generic;
using System.Data;
using System.Dynamic;
using System.Windows.Forms;
using Net.HtmlUI;
using Chromium.WebBrowser;
using Newtonsoft.Json.Linq;
using WCClient.Properties;
using WCClient.Code;
using WCClient.Code.Common;
using Newtonsoft.Json;
using WCClient.Code.Models;
using WCClient.Forms;
using System.IO;
using ThoughtWorks.QRCode.Codec;
using System.Diagnostics;
using System.Media;

namespace MiniAppBridge
{
    internal partial class MiniAppJsBridge : JSObject
    {
        /// <summary>
        /// Sends the app title, the login name and the display name to the page's ShowInfoEvent as
        /// one serialized object with the keys Title, LoginName and DisplayName.
        /// </summary>
        void EBkm3SAvcrk(object sender, Chromium.Remote.Event.CfrV8HandlerExecuteEventArgs e)
        {
#pragma warning disable 219, 1692

            // Calls with no arguments are ignored. Only the first argument is read, and if it is
            // not a JSON object string, DeserializeObject throws on the callback thread before any
            // background work starts.
            if (e.Arguments != null && e.Arguments.Length != 0)
            {
                string argument = e.Arguments[0].ToString();
                JObject json = JsonConvert.DeserializeObject<JObject>(argument);

                new Action(() =>
                {
                    dynamic data = new ExpandoObject();

                    data.Title = StringHelper.CheckStringEncode(WCClient.Code.Config.APPName);
                    data.LoginName = StringHelper.CheckStringEncode(XiaoHaoMessage.GetWeChatLoginName());
                    data.DisplayName = StringHelper.CheckStringEncode(XiaoHaoMessage.GetWeChatName());

                    ((frmSetting)OtBm3wPiLJk).ExecuteJavascript("ShowInfoEvent(" + Newtonsoft.Json.JsonConvert.SerializeObject(data) + ");");
                }).BeginInvoke(null, null);
            }
#pragma warning restore 219, 1692

        }

        /// <summary>
        /// Saves the auto-share-moment flag that the page sends as IsAuto.
        /// </summary>
        void i40m3MNUo5h(object sender, Chromium.Remote.Event.CfrV8HandlerExecuteEventArgs e)
        {
#pragma warning disable 219, 1692

            if (e.Arguments != null && e.Arguments.Length != 0)
            {
                string argument = e.Arguments[0].ToString();
                JObject json = JsonConvert.DeserializeObject<JObject>(argument);
                new Action(() =>
                {
                    // The token is converted through its text, so both JSON true and the string
                    // "true" work. For example, {"IsAuto":true} gives "true", then true, and the
                    // setting is written as "True". A missing key throws inside the background
                    // delegate, so no setting is written.
                    bool IsAuto = Convert.ToBoolean(json["IsAuto"].ToString());
                    WCClient.Code.SettingHelper.WriteShareTaskSettingXml(WCClient.Code.DBSetting.AutoShareMoment, IsAuto.ToString());
                }).BeginInvoke(null, null);
            }
#pragma warning restore 219, 1692

        }

        /// <summary>
        /// Saves the AppName sent by the page as it is. A missing key throws inside the background
        /// delegate, so nothing is written.
        /// </summary>
        void FwOm3OyPYxa(object sender, Chromium.Remote.Event.CfrV8HandlerExecuteEventArgs e)
        {
#pragma warning disable 219, 1692

            if (e.Arguments != null && e.Arguments.Length != 0)
            {
                string argument = e.Arguments[0].ToString();
                JObject json = JsonConvert.DeserializeObject<JObject>(argument);
                new Action(() =>
                {
                    string appName = json["AppName"].ToString();
                    WCClient.Code.SettingHelper.WriteShareTaskSettingXml(WCClient.Code.DBSetting.AppName, appName);
                }).BeginInvoke(null, null);
            }
#pragma warning restore 219, 1692

        }

        /// <summary>
        /// Dispatches a settings action by its Type, but only the type that clears activated
        /// accounts does anything.
        /// </summary>
        void Hd9m3jaKxFF(object sender, Chromium.Remote.Event.CfrV8HandlerExecuteEventArgs e)
        {
#pragma warning disable 219, 1692

            if (e.Arguments != null && e.Arguments.Length != 0)
            {
                string argument = e.Arguments[0].ToString();
                JObject json = JsonConvert.DeserializeObject<JObject>(argument);

                new Action(() =>
                {
                    string type = json["Type"].ToString();
                    // Data must be present and must parse as an object, or JObject.Parse throws
                    // before Type is compared.
                    JObject data = JObject.Parse(json["Data"].ToString());

                    if (type == "清空已激活账号")
                    {
                        // Asks the user to confirm clearing activated accounts and warns that
                        // accounts that are running are cleared too. Cancel returns before any
                        // row, key or event is touched.
                        if (MessageBox.Show("确定要清空已激活账号吗?\n若账号运行过程中则会被一起清空", "提示", MessageBoxButtons.OKCancel, MessageBoxIcon.Question) == DialogResult.Cancel)
                        {
                            return;
                        }
                        DataTable dwxidtable = SettingHelper.GetWxList();
                        // Each account row goes back to normal status and has its XiaoHaoId
                        // emptied in memory. SaveToLocal then persists all rows in one step.
                        foreach (DataRow drtt in dwxidtable.Rows)
                        {
                            drtt["Status"] = (int)DBSetting.Status_Normal;
                            drtt["XiaoHaoId"] = "";
                        }
                        SettingTable.SaveToLocal();
                        // Keys are removed and OnRemoveUser is raised only after the cleared rows
                        // are saved.
                        WXKeyHelper.RemoveAllKey();
                        GlobalEvent.OnRemoveUser();
                    }
                }).BeginInvoke(null, null);
            }
#pragma warning restore 219, 1692

        }

        void mkQm3vweDvb(object sender, Chromium.Remote.Event.CfrV8HandlerExecuteEventArgs e)
        {
#pragma warning disable 219, 1692

            if (e.Arguments != null && e.Arguments.Length != 0)
            {
                string argument = e.Arguments[0].ToString();
                JObject json = JsonConvert.DeserializeObject<JObject>(argument);
                new Action(() =>
                {
                    string miniPath = json["miniPath"].ToString();
                }).BeginInvoke(null, null);
            }
#pragma warning restore 219, 1692

        }

        void h38m3ZKBUai(object sender, Chromium.Remote.Event.CfrV8HandlerExecuteEventArgs e)
        {
#pragma warning disable 219, 1692

            if (e.Arguments != null && e.Arguments.Length != 0)
            {
                string argument = e.Arguments[0].ToString();
                JObject json = JsonConvert.DeserializeObject<JObject>(argument);
                new Action(() =>
                {
                }).BeginInvoke(null, null);
            }
#pragma warning restore 219, 1692

        }

        void z8Hm3lk7p55(object sender, Chromium.Remote.Event.CfrV8HandlerExecuteEventArgs e)
        {
#pragma warning disable 219, 1692

            if (e.Arguments != null && e.Arguments.Length != 0)
            {
                string argument = e.Arguments[0].ToString();
                JObject json = JsonConvert.DeserializeObject<JObject>(argument);
                new Action(() =>
                {
                }).BeginInvoke(null, null);
            }
#pragma warning restore 219, 1692

        }

        /// <summary>
        /// Once the argument parses as JSON, runs JFBkaC57C21LhAHf148C in a background delegate.
        /// </summary>
        void RuPm3xtWAWw(object sender, Chromium.Remote.Event.CfrV8HandlerExecuteEventArgs e)
        {
#pragma warning disable 219, 1692

            if (e.Arguments != null && e.Arguments.Length != 0)
            {
                string argument = e.Arguments[0].ToString();
                JObject json = JsonConvert.DeserializeObject<JObject>(argument);
                new Action(() =>
                {
                    JFBkaC57C21LhAHf148C();
                }).BeginInvoke(null, null);
            }
#pragma warning restore 219, 1692

        }

        /// <summary>
        /// Sends paramItems, serialized as JSON in form field "a", through the form's
        /// MiniHttpRequest with the given action. Returns a tuple of success and result. For
        /// example, the response {"IsError":false,"Result":{...}} with action "GetOne" gives (true,
        /// Result), and the same response with any other action gives (true, null).
        /// </summary>
        private Tuple<bool, JToken> BQdm3YTNxVJ(List<MiniParamItem> paramItems, string action)
        {
            JToken result = null;
            bool success = false;
#pragma warning disable 219, 1692

            Dictionary<string, string> dictionary = new Dictionary<string, string>
            {
            { "a", JsonConvert.SerializeObject(paramItems) }
            };
            string response = ((frmSetting)OtBm3wPiLJk).MiniHttpRequest(action, dictionary, "", "");
            JObject responseJson = null;
            // The failure text means that reading failed and the user should check the
            // authorization code. A null response passes the Compare test but is stopped by
            // IsNullOrEmpty, so both cases leave success false. A response that is not JSON makes
            // DeserializeObject throw out of this method.
            if (string.Compare(response, "读取失败，请检测您的授权码是否正确！") != 0 && !string.IsNullOrEmpty(response))
            {
                responseJson = JsonConvert.DeserializeObject<JObject>(response);
                if (!CheckData.Check_Bool(responseJson["IsError"]))
                {
                    success = true;
                    if (action == "GetOne")
                        result = responseJson["Result"];
                }
            }
#pragma warning restore 219, 1692
            return Tuple.Create<bool, JToken>(success, result);
        }

        /// <summary>
        /// Sends the customer-service host and the cached operator list to the page's
        /// defaultobj.CheckKF.
        /// </summary>
        void NUKm3H2FQxW()
        {
#pragma warning disable 219, 1692

            try
            {
                JObject data = new JObject();
                data.Add("Tag", Config.APPKFHost);
                List<OperatorItem> litAppItems = OperatorCacheManager.GetCacheList<OperatorItem>(null, "");
                // appitems holds a JSON string nested inside the object, or null when the cache is
                // null or empty, so the page has to parse it a second time.
                data.Add("appitems", (litAppItems == null || litAppItems.Count == 0) ? null : JsonConvert.SerializeObject(litAppItems));
                // The script runs only when HaveLogWinAuth is true and the form is not disposed.
                // It is marshalled to the form's UI thread with BeginInvoke.
                if (((frmSetting)OtBm3wPiLJk).HaveLogWinAuth() && !((frmSetting)OtBm3wPiLJk).IsDisposed)
                {
                    ((frmSetting)OtBm3wPiLJk).BeginInvoke(new Action(() =>
                    {
                        ((frmSetting)OtBm3wPiLJk).ExecuteJavascript("defaultobj.CheckKF(" + Newtonsoft.Json.JsonConvert.SerializeObject(data) + ");");
                    }));
                }
            }
            catch (Exception ex)
            {
                // Errors are logged and not rethrown. The message says that checking for online
                // customer service failed. Exceptions thrown later inside the marshalled script
                // action run on the UI thread and are not caught here.
                Log.Debug("检测是否在线客服报错:" + ex.ToString());
            }
#pragma warning restore 219, 1692

        }
    }
}
