/*
 * Serves the settings page's requests from memory and feeds it configuration through script.
 * Requests whose URL contains a fixed marker get their body from Config.AllocUrl, streamed through
 * CEF resource handlers; all other requests load normally. When the main frame finishes loading,
 * the form pushes a JSON snapshot of the session settings, cached operators and role into the
 * page, and two helpers run further scripts with escaped string arguments. Several methods fetch
 * settings from the server through RequestCommon.HttpGetData. Each request's body and read
 * position live in two dictionaries that share one lock.
 */
using Chromium;
using Chromium.Event;
using Chromium.WebBrowser;
using System;
using System.Collections.Generic;
using System.Data;
using System.Linq;
using System.Text;
using System.Windows.Forms;
using Chromium.Remote;
using Chromium.Remote.Event;
using WCClient.Code;
using Net.HtmlUI;
using Newtonsoft.Json;
using Newtonsoft.Json.Linq;
using WCClient.Code.Models;
using System.Windows.Forms.Layout;
using System.Runtime.CompilerServices;
using System.Runtime.InteropServices;
using static ResourceLookup.StringTable;

namespace WCClient.Forms
{
    public partial class frmSetting :WinFormium
    {
        /// <summary>
        /// Body of the latest locally served request. GetResourceHandler sets it; the header
        /// and read callbacks send back the copy stored for their own handler.
        /// </summary>
        private byte[] responseData;

        /// <summary>
        /// Body and read position of each locally served request, keyed by its resource handler.
        /// </summary>
        private readonly Dictionary<object, byte[]> handlerData = new Dictionary<object, byte[]>();
        /// <summary>
        /// Access to this map is guarded by locking handlerData, so both maps change together. A
        /// handler's entries are removed once its body has been fully read.
        /// </summary>
        private readonly Dictionary<object, int> handlerOffsets = new Dictionary<object, int>();

        private void set_wx_main_url(string url)
        {
            
            // The URL is escaped and placed between two fixed script fragments, so it stays inside
            // a string literal whether the script quotes it with single or double quotes.
            Browser.ExecuteJavascript(GetString(42660) + EscapeJavascriptString(url) + GetString(8428));
            
        }

        private static string EscapeJavascriptString(string value)
        {
            // A null value becomes an empty string instead of failing.
            if (value == null)
            {
                return string.Empty;
            }
            // JsonConvert.ToString returns a double-quoted JSON literal, and the Substring strips
            // those quotes. For example, He said "it's" becomes "He said \"it's\"", and trimming
            // leaves He said \"it's\". The Replace calls then escape the apostrophe, giving He
            // said \"it\'s\", which is safe in either quoting style. U+2028 and U+2029 are written
            // as escapes so that neither appears as a raw line terminator in script source.
            string encoded = JsonConvert.ToString(value);
            return encoded.Substring(1, encoded.Length - 2)
                .Replace("'", "\\'")
                .Replace("\u2028", "\\u2028")
                .Replace("\u2029", "\\u2029");
        }


        private void set_send_real_time_message(string message)
        {

            // This builds the script the same way set_wx_main_url does, with a different leading
            // fragment.
            Browser.ExecuteJavascript(GetString(42712) + EscapeJavascriptString(message) + GetString(8428));

        }

        private void frmSetting_Load(object sender, EventArgs e)
         {
             // When PreloadSetting is set, the window handle is created during Load, before the
             // form is first shown, unless it stands already.
             bool needHandle = Code.Config.PreloadSetting;
             if (needHandle && !this.IsHandleCreated)
             {
                 this.CreateHandle();
             }
         }


        private void GetResourceHandler(object sender, CfxGetResourceHandlerEventArgs e)
        {
          try
          {
            // Only URLs containing the fixed marker are served here. Returning null for any other
            // URL lets CEF load it in the default way.
            bool isSettingsFile = e.Request.Url.Contains(GetString(42756));

            if (!isSettingsFile)
            {
                e.SetReturnValue(null);
                return;
            }

            // The UTF-8 bytes of the text that Config.AllocUrl produces for this URL become the
            // whole response body.
            byte[] data = Encoding.UTF8.GetBytes(Code.Config.AllocUrl(e.Request.Url));
            responseData = data;

            CfxResourceHandler resourceHandler = new CfxResourceHandler();
            // Both entries are stored before the handler is returned, so the header and read
            // callbacks, which look up by sender, find them on their first call.
            lock (handlerData)
            {
                handlerData[resourceHandler] = data;
                handlerOffsets[resourceHandler] = 0;
            }

            resourceHandler.ProcessRequest += new CfxProcessRequestEventHandler(OnProcessRequest);

            resourceHandler.GetResponseHeaders += new CfxGetResponseHeadersEventHandler(OnGetResponseHeaders);

            resourceHandler.ReadResponse += new CfxReadResponseEventHandler(OnReadResponse);
            e.SetReturnValue(resourceHandler);
          }
          catch(Exception ex)
          {
                // If anything fails, the error is logged and null is returned, so the request
                // falls back to default loading.
                LogHelper.Error(GetString(42854) + ex.ToString());
                e.SetReturnValue(null);

          }
          
        }

        private void OnProcessRequest(object sender, CfxProcessRequestEventArgs e)
        {
            // The body is already in memory, so processing continues at once. Returning true tells
            // CEF that this handler takes the request.
            e.Callback.Continue();
            e.SetReturnValue(true);
        }

        private void OnReadResponse(object sender, CfxReadResponseEventArgs e)
        {
            byte[] dataBytes;
            int offset;
            lock (handlerData)
            {
                dataBytes = handlerData[sender];
                offset = handlerOffsets[sender];
            }
            // The body is handed over in pieces no larger than the buffer supplied.
            int count = Math.Min(e.BytesToRead, dataBytes.Length - offset);
            // A count of 0 or less means the body is exhausted. The handler's entries are dropped,
            // and returning false with zero bytes read ends the response.
            if (count <= 0)
            {
                lock (handlerData)
                {
                    handlerData.Remove(sender);
                    handlerOffsets.Remove(sender);
                }
                e.BytesRead = 0;
                e.SetReturnValue(false);
                return;
            }
            // Copies the next slice of the managed body into the native buffer that CEF provides.
            Marshal.Copy(dataBytes, offset, e.DataOut, count);
            lock (handlerData)
            {
                // The offset advances by the bytes just sent, so the next call resumes where this
                // one stopped.
                handlerOffsets[sender] = offset + count;
            }
            e.BytesRead = count;
            e.SetReturnValue(true);
        }

        private void OnGetResponseHeaders(object sender, CfxGetResponseHeadersEventArgs e)
        {
            byte[] data;
            lock (handlerData)
            {
                data = handlerData[sender];
            }
            // The full body length is announced up front, and the read callback then delivers
            // exactly that many bytes. The MIME type comes from the string table, and the status
            // is 200.
            e.ResponseLength = data.Length;
            e.Response.MimeType = GetString(42948);
            e.Response.Status = 200;
        }


        private void frmSetting_LoadEnd(object sender, CfxOnLoadEndEventArgs e)
        {
            try
            {
                
                // Only the main frame's load end triggers the push, so subframes finishing do not
                // send the data again.
                if (e.Frame.IsMain)
                {
                    JObject jObject = new JObject();
                    jObject.Add(GetString(4810), Code.Config.Token);
                    jObject.Add(GetString(5140), Code.Config.AccountName);
                    jObject.Add(GetString(4100), Code.Config.AccountID);
                    jObject.Add(GetString(4150), Code.Config.OperatorID);
                    jObject.Add(GetString(4122), Code.Config.OperatorName);
                    jObject.Add(GetString(8768), Code.Config.GroupID);
                    jObject.Add(GetString(8786), Code.Config.ServerURL);
                    jObject.Add(GetString(29104), Code.Config.WebURL);
                    jObject.Add(GetString(29120), Code.Config.StaticHost);
                    jObject.Add(GetString(29144), Code.Config.ImageHost);
                    jObject.Add(GetString(8808), Code.Config.FileHost);
                    jObject.Add(GetString(29172), Code.Config.SocketHost);
                    jObject.Add(GetString(8830), Code.Config.LoginName);
                    jObject.Add(GetString(8848), Code.Config.NickName);
                    jObject.Add(GetString(8870), Code.Config.Avatar);
                    // UserSetting is converted as a whole object into a nested JSON token, not a
                    // string.
                    jObject.Add(GetString(20552), JToken.FromObject(Code.Config.UserSetting));
                    jObject.Add(GetString(11138), Code.Config.WeChatMode);
                    jObject.Add(GetString(42970), Code.Config.ShieldTencent);
                    jObject.Add(GetString(10936), Convert.ToString(Code.Config.AccountPermission));
                    jObject.Add(GetString(9790), Code.Config.MPHost);
                    jObject.Add(GetString(11114), Code.Config.WeChatHost);
                    jObject.Add(GetString(29192), Code.Config.WeiboHost);
                    jObject.Add(GetString(43000), Code.Config.SMSHost);
                    jObject.Add(GetString(35900), Code.Config.QYHost);

                    List<OperatorGroupItem> ValueListItems = OperatorCacheManager.GetCacheList<OperatorGroupItem>(null, "");
                    // When a cache lookup returns null, the key is still added, with a JSON null
                    // value.
                    jObject.Add(GetString(37414), (ValueListItems == null) ? null : JToken.FromObject(ValueListItems));
                    List<SimpleOperatorItem> userListItems = OperatorCacheManager.GetOperators();
                    jObject.Add(GetString(8940), (userListItems == null) ? null : JToken.FromObject(userListItems));

                    // The role is looked up by a fixed key prefix plus Config.RoleID. If no role
                    // is found, its name, permissions and menus are all sent as empty strings.
                    RoleItem roleItem = OperatorCacheManager.GetCacheModel<RoleItem>(GetString(11936) + Code.Config.RoleID, "");
                    jObject.Add(GetString(11954), (roleItem == null) ? "" : Convert.ToString(roleItem.RoleName));
                    jObject.Add(GetString(43018), (roleItem == null) ? "" : Convert.ToString(roleItem.Permissions));
                    jObject.Add(GetString(43050), (roleItem == null) ? "" : Convert.ToString(roleItem.Menus));
                    jObject.Add(GetString(22986), Convert.ToString(Code.Config.ClientVersion));

                   // The compact JSON object sits directly between two script fragments as an
                   // object literal, so it is not passed through EscapeJavascriptString.
                   ExecuteJavascript(GetString(43082) + jObject.ToString(Formatting.None) + GetString(702));
                }
            }
            catch (Exception ex2)
            {
                LogHelper.Error(GetString(43128) + ex2.ToString());
            }
        }

        protected override void WndProc(ref Message m)
        {
            // The base handler processes every message first. Only the one message and parameter
            // pair defined in NativeConstants opens the browser's developer tools.
            base.WndProc(ref m);
            if (m.Msg == NativeConstants.DevToolsMessage && m.WParam.ToInt32() == NativeConstants.DevToolsCommand)
            {
                Browser.ShowDevTools();
            }
        }

        /// <summary>
        /// NoInlining keeps each of these fetch methods as its own call frame.
        /// </summary>
        [MethodImpl(MethodImplOptions.NoInlining)]
        public string GetSettings(List<SettingParam> parms, long groupid = 1L)
        {
            Dictionary<string, string> parameters = new Dictionary<string, string>();
            // The group id, which defaults to 1, and the JSON-serialized parameter list are sent
            // as request parameters.
            parameters.Add(GetString(37954), groupid.ToString());
            parameters.Add(GetString(10614), Newtonsoft.Json.JsonConvert.SerializeObject(parms));
            // The URL is the server address, a fixed path, the account id and the current DateTime
            // ticks. The ticks make each request URL differ from the previous one.
            string url = WCClient.Code.Config.ServerURL + GetString(37972)
                                                        + WCClient.Code.Config.AccountID + GetString(10704) + System.DateTime.Now.Ticks;
            // The fixed second argument is the only thing that sets this call apart from the other
            // settings fetches. The server's reply is returned unparsed, and any failure handling
            // is left to HttpGetData.
            string result = RequestCommon.HttpGetData(url, GetString(38044), parameters);
            return result;
        }
        [MethodImpl(MethodImplOptions.NoInlining)]
        public string GetLMSettings(List<SettingParam> parms, long groupid = 1L)
        {
            Dictionary<string, string> parameters = new Dictionary<string, string>();
            parameters.Add(GetString(37954), groupid.ToString());
            parameters.Add(GetString(10614), Newtonsoft.Json.JsonConvert.SerializeObject(parms));
            string url = WCClient.Code.Config.ServerURL + GetString(37972)
                                                        + WCClient.Code.Config.AccountID + GetString(10704) + System.DateTime.Now.Ticks;
            // This fetch differs from GetSettings only in the fixed second argument.
            string result = RequestCommon.HttpGetData(url, GetString(43198), parameters);
            return result;
        }
        [MethodImpl(MethodImplOptions.NoInlining)]
        public string GetAutoReplySettings(List<SettingParam> parms, long groupid = 1L)
        {
            Dictionary<string, string> parameters = new Dictionary<string, string>();
            parameters.Add(GetString(37954), groupid.ToString());
            parameters.Add(GetString(10614), Newtonsoft.Json.JsonConvert.SerializeObject(parms));
            string url = WCClient.Code.Config.ServerURL + GetString(37972)
                                                        + WCClient.Code.Config.AccountID + GetString(10704) + System.DateTime.Now.Ticks;
            // Same as GetSettings except for the fixed second argument.
            string result = RequestCommon.HttpGetData(url, GetString(43228), parameters);
            return result;
        }

        [MethodImpl(MethodImplOptions.NoInlining)]
        public string GetChannelSettings(List<SettingParam> parms, long groupid = 1L)
        {
            Dictionary<string, string> parameters = new Dictionary<string, string>();
            parameters.Add(GetString(37954), groupid.ToString());
            parameters.Add(GetString(10614), Newtonsoft.Json.JsonConvert.SerializeObject(parms));
            string url = WCClient.Code.Config.ServerURL + GetString(37972)
                                                        + WCClient.Code.Config.AccountID + GetString(10704) + System.DateTime.Now.Ticks;
            // Same as GetSettings except for the fixed second argument.
            string result = RequestCommon.HttpGetData(url, GetString(43272), parameters);
            return result;
        }

        [MethodImpl(MethodImplOptions.NoInlining)]
        public string GetRobotSettings(List<SettingParam> parms, long groupid = 1L)
        {
            Dictionary<string, string> parameters = new Dictionary<string, string>();
            parameters.Add(GetString(37954), groupid.ToString());
            parameters.Add(GetString(10614), Newtonsoft.Json.JsonConvert.SerializeObject(parms));
            string url = WCClient.Code.Config.ServerURL + GetString(37972)
                                                        + WCClient.Code.Config.AccountID + GetString(10704) + System.DateTime.Now.Ticks;
            // Same as GetSettings except for the fixed second argument.
            string result = RequestCommon.HttpGetData(url, GetString(43312), parameters);
            return result;
        }
        [MethodImpl(MethodImplOptions.NoInlining)]
        public string GetKeywordReplySettings(int accessway = 0)
        {
            Dictionary<string,string> parameters = new Dictionary<string, string>();
            // Unlike the methods above, this one sends no group id or parameter list, only the
            // access-way number, which defaults to 0.
            parameters.Add(GetString(14702), accessway.ToString());
            string url = WCClient.Code.Config.ServerURL + GetString(37972)
                                                        + WCClient.Code.Config.AccountID + GetString(10704) + System.DateTime.Now.Ticks;
            string result = RequestCommon.HttpGetData(url, GetString(43348), parameters);
            return result;
        }

    }
}
