/*
 * Exposes calls the embedded browser can make to check login and load mass-message and media data
 * for a WeChat account. Each query method reads the cached access token, posts it to a
 * resource-named endpoint through the main form, parses the JSON reply and sorts it into empty,
 * success or fail. It then queues the matching handler onto the form's UI thread. Re_Token instead
 * resets the token and, on success, runs a script in a named frame of the form's browser.
 */
using Chromium;
using Chromium.WebBrowser;
using Net.HtmlUI;
using System.Drawing.Imaging;
using System;
using Newtonsoft.Json.Linq;
using Newtonsoft.Json;
using WCClient.Code.Common;
using WCClient.Code.Models;

namespace WCClient.Code.JSObjects
{
    /// <summary>
    /// 微信媒体库 相关JS回调
    /// </summary>
    public partial class JsWeChatMediaObject : JSObject
    {
        /// <summary>
        /// 重置Token
        /// </summary>
        /// <param name="cef"></param>
        public void Re_Token(CfxBrowser cef)
        {
            JObject jobj = new JObject();
            // Only a successful reset triggers the script, so a failed reset leaves the page
            // without any callback.
            if (SettingCacheManager.ResetMPAccessToken())
            {
                // BeginInvoke queues the script onto the form's UI thread, and this method returns
                // without waiting for it to run.
                mainForm.BeginInvoke(new Action(delegate ()
                {
                    mainForm.Chromium.Browser.GetFrame(Resources.SContainer_19246).ExecuteJavaScript(Resources.SContainer_441052 + CheckData.Check_String(jobj[Resources.SContainer_27676]) + Resources.SContainer_20094);
                }));
            }
        }
        /// <summary>
        /// 验证是否已经登陆
        /// </summary>
        /// <param name="cef"></param>
        public void Is_Login(CfxBrowser cef)
        {
            var data = new JObject();
            var a = SettingCacheManager.GetMPAccessToken(true);
            // With no cached token the method sends no request and calls no handler.
            if (a == null)
            {
                return;
            }
            data.Add("token", CheckData.Check_String(a.token));
            var retStr = mainForm.WeChat_Token_HttpRequest(Resources.SContainer_173086, data, "");
            // A reply equal to this resource string ends the call silently, so no handler runs for
            // it.
            if (Resources.SContainer_27596.CompareTo(retStr) == 0)
            {
                return;
            }
            // The as-cast yields null for a reply that parses to an array or a plain value, so
            // such replies take the empty path below.
            var retObj = JsonConvert.DeserializeObject(retStr) as JObject;
            // This is checked after the request returns because the form may have closed
            // meanwhile, and BeginInvoke throws on a form without a live handle.
            if (!mainForm.IsHandleCreated || mainForm.IsDisposed)
            {
                return;
            }
            if (retObj == null)
            {
                mainForm.BeginInvoke(new Action(IsLoginEmpty));
                return;
            }
            // A reply without this field gives a null token, which Convert.ToBoolean turns into
            // false, so it reaches IsLoginFail.
            bool ret = Convert.ToBoolean(retObj[Resources.SContainer_27622]);
            if (ret)
            {
                mainForm.BeginInvoke(new Action(IsLoginSuccess));
                return;
            }
            mainForm.BeginInvoke(new Action(IsLoginFail));
        }
        /// <summary>
        /// 查询相关群发
        /// </summary>
        /// <param name="cef"></param>
        public void Get_Msg_List(CfxBrowser cef)
        {
            var data = new JObject();
            var a = SettingCacheManager.GetMPAccessToken(true);
            if (a == null)
            {
                return;
            }
            data.Add("token", CheckData.Check_String(a.token));
            // Same steps as Is_Login against a different endpoint, routed to the MsgList handlers.
            var b = mainForm.WeChat_Token_HttpRequest(Resources.SContainer_173062, data, "");
            bool d = Resources.SContainer_27596.CompareTo(b) == 0;
            if (d)
            {
                return;
            }
            var e = JsonConvert.DeserializeObject(b) as JObject;
            if (!mainForm.IsHandleCreated || mainForm.IsDisposed)
            {
                return;
            }
            if (e == null)
            {
                mainForm.BeginInvoke(new Action(MsgListEmpty));
                return;
            }
            bool c = Convert.ToBoolean(e[Resources.SContainer_27622]);
            if (c)
            {
                mainForm.BeginInvoke(new Action(MsgListSuccess));
                return;
            }
            mainForm.BeginInvoke(new Action(MsgListFail));
        }

        /// <summary>
        /// Same steps as Is_Login against the media endpoint, routed to the MediaData handlers on
        /// the UI thread.
        /// </summary>
        public void Get_Media_Data(CfxBrowser cef)
        {
            var data = new JObject();
            var a = SettingCacheManager.GetMPAccessToken(true);
            if (a == null)
            {
                return;
            }
            data.Add("token", CheckData.Check_String(a.token));
            var b = mainForm.WeChat_Token_HttpRequest(Resources.SContainer_173044, data, "");
            bool d = Resources.SContainer_27596.CompareTo(b) == 0;
            if (d)
            {
                return;
            }
            var e = JsonConvert.DeserializeObject(b) as JObject;
            if (!mainForm.IsHandleCreated || mainForm.IsDisposed)
            {
                return;
            }
            if (e == null)
            {
                mainForm.BeginInvoke(new Action(MediaDataEmpty));
                return;
            }
            bool c = Convert.ToBoolean(e[Resources.SContainer_27622]);
            if (c)
            {
                mainForm.BeginInvoke(new Action(MediaDataSuccess));
                return;
            }
            mainForm.BeginInvoke(new Action(MediaDataFail));
        }
    }
}
