/*
 * Hosts a Chromium page in a WinFormium form. Once the main frame finishes loading, it pushes
 * operator, server and account settings into the page by calling the page's SetData JavaScript
 * function. When dev tools are enabled, a hotkey opens them. WeChat_Token_HttpRequest calls the
 * account API with an access token taken from SettingCacheManager. Page data is built on a
 * background thread and handed back to the UI thread through the form's BeginInvoke.
 */
using System;
using System.Collections.Generic;
using System.Web;
using System.Windows.Forms;
using Chromium.Event;
using Chromium.WebBrowser;
using Net.HtmlUI;
using Newtonsoft.Json;
using Newtonsoft.Json.Linq;
using WCClient.Code;
using WCClient.Code.Common;
using WCClient.Code.Models;

namespace WCClient.Forms
{
    public partial class frmMPMaterial : WinFormium
    {
        public string AppID { get; set; }

        private void OnLoad(object sender, EventArgs e)
        {
            if (AppGlobal.DevToolsEnabled())
            {
                HotKeyHelper.Register(this);
            }
        }

        protected override void WndProc(ref Message m)
        {
            // The base handler runs first, so normal key processing is kept, and only then is the
            // message checked for the dev-tools key.
            base.WndProc(ref m);
            //Hook keyDown Event
            if (m.Msg == HotKeyHelper.WM_KEYDOWN)
            {
                if ((int)m.WParam == HotKeyHelper.VK_DEVTOOLS)
                {
                    Chromium.ShowDevTools();
                }
            }
        }

        /// <summary>
        /// 页面加载完毕
        /// </summary>
        /// <param name="sender"></param>
        /// <param name="e"></param>
        private void OnLoadEnd(object sender, CfxOnLoadEndEventArgs e)
        {
            try
            {
                // Only the main frame triggers the push, so loads of child frames do not call
                // SetData again.
                if (e.Frame.IsMain)
                {
                    // A delegate BeginInvoke runs SendPageData on a thread-pool thread and returns
                    // at once.
                    new Action(SendPageData).BeginInvoke(null, null);
                }
            }
            catch (Exception exception)
            {
                LogHelper.Log("Load end:" + exception.ToString());
            }
        }

        private void SendPageData()
        {
            try
            {
                var data = new JObject();
                data.Add(nameof(Config.OperatorID), Config.OperatorID);
                data.Add(nameof(Config.OperatorName), Config.OperatorName);
                data.Add("GroupID", Config.GroupID);
                data.Add(nameof(Config.ServerURL), Config.ServerURL);
                data.Add("UploadURL", Config.UploadURL);
                data.Add("FaceURL", Config.FaceURL);
                data.Add("AvatarURL", Config.AvatarURL);
                data.Add("Iconfig", Config.Avatar);
                data.Add(nameof(Config.AccountID), Config.AccountID);
                data.Add("Host", Config.MPHost);
                data.Add("AppID", AppID);
                // Control.BeginInvoke needs a live window handle, so the script call is skipped if
                // the form has no handle yet or is already disposed.
                if (IsHandleCreated && !IsDisposed)
                {
                    this.BeginInvoke(new Action(() =>
                    {
                        ExecuteJavascript($"SetData({JsonConvert.SerializeObject(data, Formatting.None)})");
                    }));
                }
            }
            catch (Exception exception)
            {
                LogHelper.Log("Load end:" + exception.ToString());
            }
        }

        public string Content { get; set; }
        public int Contenttype { get; set; }
        public string AppData { get; set; }

        /// <summary>
        /// 发起微信请求
        /// </summary>
        /// <param name="act"></param>
        /// <param name="obj"></param>
        /// <param name="file"></param>
        /// <returns></returns>
        public string WeChat_Token_HttpRequest(string act, JObject obj, string file = "")
        {
            // The first call passes false and the retry passes true. If both return null, the
            // method returns an empty string instead of making the request.
            var request_token = SettingCacheManager.GetMPAccessToken(false);
            if (request_token == null)
            {
                request_token = SettingCacheManager.GetMPAccessToken(true);
            }
            if (request_token == null)
            {
                return "";
            }
            var requestParams = new Dictionary<string, string>();
            // With a null obj, postdata is null. Otherwise obj is serialized as compact JSON and
            // then URL-encoded.
            requestParams.Add("postdata", obj == null ? null : HttpUtility.UrlEncode(JsonConvert.SerializeObject(obj, Formatting.None)));
            // DateTime.Now.Ticks gives each request URL a different rnd value.
            var url = $"http://{Config.MPHost}/accountapi/GetApiResult.ashx?accountid={Config.AccountID}&rnd={DateTime.Now.Ticks}&accesstoken={request_token.token}";

            return RequestCommon.HttpGetData(url, act, requestParams, file);
        }
    }
}
