/*
 * Backs the settings form's embedded Chromium page. URLs containing "upload" are served from the
 * assembly's embedded resources through a per-request resource handler; CEF asks that handler to
 * process the request, then for headers, then reads the body in chunks until a read returns false.
 * Page calls go through the JavaScript functions setCommand, setType and setParms, and the
 * Get*Settings methods fetch settings from the server's Setting/Get endpoint as raw response
 * strings. When the main frame finishes loading, OnLoadEnd gathers Config values and operator
 * cache data into a single object for the page.
 */
namespace WCClient.Forms
{
    using Chromium;
    using Chromium.Event;
    using Chromium.WebBrowser;
    using Net.HtmlUI;
    using Newtonsoft.Json;
    using Newtonsoft.Json.Linq;
    using System;
    using System.Collections.Generic;
    using System.IO;
    using System.Runtime.InteropServices;
    using System.Web;
    using System.Windows.Forms;
    using WCClient.Code;
    using WCClient.Code.Common;
    using WCClient.Code.Models;

    public partial class frmSetting : WinFormium
    {
        private byte[] handlerData;

        private void PostMessageToPage(string cmd)
        {
            // JavaScriptStringEncode escapes quotes and backslashes, so a cmd such as it's becomes
            // it\'s and cannot end the single-quoted JavaScript literal early.
            this.Browser.ExecuteJavascript("setCommand('" + HttpUtility.JavaScriptStringEncode(cmd) + "')");
        }

        /// <summary>
        /// Uses the same escaping as PostMessageToPage, but the value goes to the page's setType
        /// function instead.
        /// </summary>
        private void PostErrorToPage(string type)
        {
            this.Browser.ExecuteJavascript("setType('" + HttpUtility.JavaScriptStringEncode(type) + "')");
        }

        private void OnProcessRequest(object sender, CfxProcessRequestEventArgs e)
        {
            // The response bytes are already in memory, so the request can continue at once;
            // returning true tells CEF the request was accepted.
            e.Callback.Continue();
            e.SetReturnValue(true);
        }

        private void OnReadResponse(object sender, CfxReadResponseEventArgs e)
        {
            byte[] buffer = this.handlerData;
            // Reports the whole handlerData array as read in one call and copies it to CEF's
            // output pointer.
            e.BytesRead = buffer.Length;
            Marshal.Copy(buffer, 0, e.DataOut, buffer.Length);
            e.SetReturnValue(true);
        }

        private void OnGetResponseHeaders(object sender, CfxGetResponseHeadersEventArgs e)
        {
            e.Response.MimeType = "text/html; charset=utf-8";
            // The declared length comes from the same handlerData array that OnReadResponse copies
            // from.
            e.ResponseLength = (long) this.handlerData.Length;
            e.Response.Status = 200;
        }

        private void rfh_ResourceHandlerRequest(object sender, CfxGetResourceHandlerEventArgs e)
        {
            CfxResourceHandler handler;
            try
            {
                // The match is a plain substring test on the full URL, query string included; any
                // other URL gets null, which leaves the request to CEF's default loading.
                if (e.Request.Url.Contains("upload"))
                {
                    handler = new CfxResourceHandler();
                    // Embedded resources are looked up by file name without extension, so
                    // ".../upload/index.html" reads the resource "index". The bytes and read
                    // position belong to this handler alone.
                    byte[] data = (byte[]) Properties.Resources.ResourceManager.GetObject(Path.GetFileNameWithoutExtension(e.Request.Url));
                    // A resource name with no matching entry also returns null rather than an
                    // empty 200 response.
                    if (data == null)
                    {
                        e.SetReturnValue(null);
                        return;
                    }
                    // The lambdas capture offset, so each handler keeps its own read position
                    // across successive OnReadResponse calls.
                    int offset = 0;
                    handler.OnProcessRequest += new CfxProcessRequestEventHandler(this.OnProcessRequest);
                    handler.OnReadResponse += (s, args) =>
                    {
                        // For a 10000-byte resource read 4096 bytes at a time, count is 4096, 4096
                        // and then 1808; on the fourth call count is 0, and returning false ends
                        // the response.
                        int count = Math.Min(args.BytesToRead, data.Length - offset);
                        if (count <= 0)
                        {
                            args.BytesRead = 0;
                            args.SetReturnValue(false);
                            return;
                        }
                        Marshal.Copy(data, offset, args.DataOut, count);
                        offset += count;
                        args.BytesRead = count;
                        args.SetReturnValue(true);
                    };
                    handler.OnGetResponseHeaders += (s, args) =>
                    {
                        args.Response.MimeType = "text/html; charset=utf-8";
                        // The length is the full resource size, matching the total bytes the read
                        // callback will deliver.
                        args.ResponseLength = (long) data.Length;
                        args.Response.Status = 200;
                    };
                    e.SetReturnValue(handler);
                }
                else
                {
                    e.SetReturnValue(null);
                }
            }
            catch (Exception exception)
            {
                // Any failure, such as a resource that is not a byte array and so fails the cast,
                // is shown with its full exception text, and the request then falls back to
                // default handling.
                MessageBox.Show("加载页面资源出错:" + exception.ToString());
                e.SetReturnValue(null);
            }
        }

        protected override void WndProc(ref Message m)
        {
            // Calls the base first so the form's normal message processing runs before the
            // dev-tools check.
            base.WndProc(ref m);
            if (m.Msg == WinAPI.DevToolsMessage && (int) m.WParam == WinAPI.DevToolsKey)
            {
                this.Browser.ShowDevTools(null);
            }
        }

        /// <summary>
        /// This is the only settings getter that sends POST; the others send GET. The r parameter
        /// holds the current tick count, so every URL differs and no cached response is reused. The
        /// parameter list is sent as one JSON string in the parms field.
        /// </summary>
        public string GetSettings(List<SettingParam> parms, long groupid = 1L)
        {
            Dictionary<string, string> pms = new Dictionary<string, string>();
            pms.Add("groupid", groupid.ToString());
            pms.Add("parms", JsonConvert.SerializeObject(parms));
            return RequestCommon.HttpGetData(Config.ServerURL + "/API/Account/" + Config.AccountID + "/Setting/Get?r=" + DateTime.Now.Ticks, "POST", pms);
        }

        /// <summary>
        /// GetLMSettings, GetAutoReplySettings, GetChannelSettings and GetRobotSettings all build
        /// the same groupid and parms request against the same endpoint.
        /// </summary>
        public string GetLMSettings(List<SettingParam> parms, long groupid = 1L)
        {
            Dictionary<string, string> pms = new Dictionary<string, string>();
            pms.Add("groupid", groupid.ToString());
            pms.Add("parms", JsonConvert.SerializeObject(parms));
            return RequestCommon.HttpGetData(Config.ServerURL + "/API/Account/" + Config.AccountID + "/Setting/Get?r=" + DateTime.Now.Ticks, "GET", pms);
        }

        public string GetAutoReplySettings(List<SettingParam> parms, long groupid = 1L)
        {
            Dictionary<string, string> pms = new Dictionary<string, string>();
            pms.Add("groupid", groupid.ToString());
            pms.Add("parms", JsonConvert.SerializeObject(parms));
            return RequestCommon.HttpGetData(Config.ServerURL + "/API/Account/" + Config.AccountID + "/Setting/Get?r=" + DateTime.Now.Ticks, "GET", pms);
        }

        public string GetChannelSettings(List<SettingParam> parms, long groupid = 1L)
        {
            Dictionary<string, string> pms = new Dictionary<string, string>();
            pms.Add("groupid", groupid.ToString());
            pms.Add("parms", JsonConvert.SerializeObject(parms));
            return RequestCommon.HttpGetData(Config.ServerURL + "/API/Account/" + Config.AccountID + "/Setting/Get?r=" + DateTime.Now.Ticks, "GET", pms);
        }

        public string GetRobotSettings(List<SettingParam> parms, long groupid = 1L)
        {
            Dictionary<string, string> pms = new Dictionary<string, string>();
            pms.Add("groupid", groupid.ToString());
            pms.Add("parms", JsonConvert.SerializeObject(parms));
            return RequestCommon.HttpGetData(Config.ServerURL + "/API/Account/" + Config.AccountID + "/Setting/Get?r=" + DateTime.Now.Ticks, "GET", pms);
        }

        /// <summary>
        /// Sends only accessway and no groupid or parms fields.
        /// </summary>
        public string GetKeywordReplySettings(int accessway = 0)
        {
            Dictionary<string, string> pms = new Dictionary<string, string>();
            pms.Add("accessway", accessway.ToString());
            return RequestCommon.HttpGetData(Config.ServerURL + "/API/Account/" + Config.AccountID + "/Setting/Get?r=" + DateTime.Now.Ticks, "GET", pms);
        }

        private void OnLoadEnd(object sender, CfxOnLoadEndEventArgs e)
        {
            try
            {
                // Loads finishing in subframes are ignored, so setParms runs once for each
                // main-document load.
                if (!e.Frame.IsMain)
                {
                    return;
                }
                JObject jobj = new JObject();
                jobj["CompanyDomain"] = Config.WeChatHost;
                jobj["MpDomain"] = Config.MPHost;
                jobj["WeiboDomain"] = Config.WeiboHost;
                jobj["ServerURL"] = Config.ServerURL;
                // The key name comes from the string table and is used as returned.
                jobj[ResourceLookup.StringTable.GetString(27478)] = Config.WebURL;
                jobj["AccountID"] = Config.AccountID;
                jobj[ResourceLookup.StringTable.GetString(4150)] = Config.OperatorID;
                jobj[ResourceLookup.StringTable.GetString(8768)] = Config.GroupID;
                jobj["WebAssets"] = Config.StaticHost;
                jobj["CurrVersion"] = Config.AppVersion;
                jobj["CurrBuild"] = Config.Build;
                jobj["WeChatMode"] = Config.WeChatMode;
                jobj[ResourceLookup.StringTable.GetString(41122)] = Config.ShieldTencent;
                jobj["RoleName"] = Config.RoleName;
                jobj["OperatorName"] = Config.OperatorName;
                jobj["AccountPermission"] = Config.AccountPermission.ToString();
                jobj["Avatar"] = Config.Avatar;
                // Nested objects are added as serialized JSON strings rather than JSON objects, so
                // the page has to parse these values a second time.
                jobj[ResourceLookup.StringTable.GetString(19016)] = StringHelper.Serialize(Config.UserSetting);
                List<OperatorGroupItem> groups = OperatorCacheManager.GetCacheList<OperatorGroupItem>(null, "");
                // A null cache list becomes JSON null, while a missing role below yields empty
                // strings instead.
                jobj["Groups"] = (groups == null) ? null : StringHelper.Serialize(groups);
                List<SimpleOperatorItem> operators = OperatorCacheManager.GetOperators();
                jobj["Operators"] = (operators == null) ? null : StringHelper.Serialize(operators);
                // The role is looked up in the operator cache by a RoleID condition string built
                // from Config.RoleID.
                RoleItem role = OperatorCacheManager.GetCacheModel<RoleItem>("RoleID=" + Config.RoleID, "");
                jobj["RoleSetting"] = (role == null) ? "" : role.Setting;
                jobj["GroupRange"] = (role == null) ? "" : role.GroupRange;
                jobj["QYDomain"] = Config.QYHost;
                jobj["SMSDomain"] = Config.SMSHost;
                // The object is inserted directly as a JavaScript object literal argument to
                // setParms.
                base.ExecuteJavaScript("setParms(" + JsonConvert.SerializeObject(jobj, Formatting.None) + ");");
            }
            catch (Exception exception)
            {
                // The message prefix comes from the string table, and the exception is shown
                // rather than rethrown, so a failed load leaves the page without parameters.
                MessageBox.Show(ResourceLookup.StringTable.GetString(41280) + exception.ToString());
            }
        }
    }
}
