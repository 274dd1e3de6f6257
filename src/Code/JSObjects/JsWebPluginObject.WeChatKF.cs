/*
 * Handles calls from the embedded Chromium page for WeChat customer-service features: loading the
 * service account, storing a refreshed access token, passing external user ID results back, and
 * loading chat material. Each method parses the JSON in Params and works out a success flag. If
 * the host form still has a live handle, it then moves to the UI thread with BeginInvoke and runs
 * JavaScript in the main frame or shows a message. GetWeChatKFNo is the only method that does its
 * own HTTP request, which runs on a background task. Token values are written into
 * SettingCacheManager and Config, which are shared with the rest of the program.
 */
using System;
using System.Collections.Generic;
using System.Threading.Tasks;
using Chromium.WebBrowser;
using Newtonsoft.Json.Linq;
using System.Web;
using Newtonsoft.Json;
using System.Windows.Forms;
using WCClient.Code.Common;

namespace WCClient.Code.JSObjects
{
    public partial class JsWebPluginObject : JSObject
    {
        //获取微信客服账户
        public void GetWeChatKFNo(string Params)
        {
            // appid stays empty unless the account field passes Check_Bool, and even then the
            // request is still sent with the empty value.
            string appid = string.Empty;
            // data is kept so it can be serialized back unchanged into the success callback, which
            // returns the page's own request parameters to it.
            JObject data = JsonConvert.DeserializeObject(Params) as JObject;

            if (CheckData.Check_Bool(data[WeChatResource.WebServerJsonParams_account]))
            {
                appid = CheckData.Check_String(data[WeChatResource.WebServerJsonParams_account]);
            }

            //先抛异步去JS
            Task.Factory.StartNew(() =>
            {
                // This runs on a thread-pool task, so the JavaScript call returns before the
                // request finishes; the request sends the appid and the operator ID as a string,
                // with an empty third argument.
                string wxkfData = hostForm.WXKFHttpRequest(
                    WeChatResource.WR_ApiModule_WXKFCodeG,
                    new Dictionary<string, string>()
                    {
                        { WeChatResource.WR_ApiModule_WXKFCodeG_Params_appid,appid},
                        { WeChatResource.WR_ApiModule_WXKFCodeG_Params_user_uni_id,Config.OperatorID.ToString()}
                    }, "");

                // success is set only when the error field fails Check_Bool; an expired-token
                // reply resets the cached token but leaves success false, so the page still gets
                // the failure message and nothing is retried.
                bool success = false;
                JObject jResult = JsonConvert.DeserializeObject(wxkfData) as JObject;
                if (!CheckData.Check_Bool(jResult[WeChatResource.WebServerJsonParams_Error]))
                {
                    success = true;
                }
                else if (CheckData.Check_String(jResult[WeChatResource.WebServerJsonParams_type]) == WeChatResource.WebServerJsonParams_type_TokenExpired)
                {
                    SettingCacheManager.ResetWXKFAccessToken();
                }

                // Checked on the background thread before BeginInvoke, because WinForms
                // BeginInvoke throws InvalidOperationException when the form has no window handle;
                // in that case the result is dropped silently.
                if (hostForm.IsHandleCreated != true || hostForm.IsDisposed)
                    return;

                // BeginInvoke queues the Chromium calls on the UI thread and does not wait for
                // them, so the task ends right after queuing.
                hostForm.BeginInvoke(new Action(() =>
                {
                    if (success)
                    {
                        hostForm.Chromium.ExecuteJavascript(WeChatResource.Chromium_ShowSuccessMessage_Prefix + MessageText.WeChatKFNoLoaded() + WeChatResource.Chromium_ShowMessage_Suffix);
                        // Formatting.None writes the JSON on a single line; for example, a data
                        // object of {"a":1} is passed as {"a":1} between the callback prefix and
                        // suffix.
                        hostForm.Chromium.Browser.GetFrame(WeChatResource.Chromium_MainFrame_Name).ExecuteJavaScript(WeChatResource.Chromium_MainFrame_GetWeChatKFNoCallBack + JsonConvert.SerializeObject(data, Formatting.None) + WeChatResource.Chromium_MainFrame_CallBack_Suffix);
                    }
                    else
                    {
                        hostForm.Chromium.ExecuteJavascript(WeChatResource.Chromium_ShowMessage_Prefix + MessageText.WeChatKFNoLoadFailed() + WeChatResource.Chromium_ShowMessage_Suffix);
                    }
                }));
            });
        }

        /// <summary>
        /// 重置企业微信Token
        /// </summary>
        /// <param name="Params"></param>
        public void RefreshWXKFAccessToken(string Params)
        {
            string CorpAccessToken = string.Empty;
            string CorpExpires = string.Empty;
            JObject jData = JsonConvert.DeserializeObject(Params) as JObject;
            bool success = false;

            // success comes only from the result flag; the token fields are read only when that
            // flag passes.
            if (CheckData.Check_Bool(jData[WeChatResource.WebServerJsonParams_Result]))
            {
                success = true;
                CorpAccessToken = CheckData.Check_String(jData[WeChatResource.ResetWeChatKFTokenCallbackParam_CorpAccessToken]);
                CorpExpires = CheckData.Check_String(jData[WeChatResource.ResetWeChatKFTokenCallbackParam_CorpExpires]);
            }

            // Saving runs before the form check and only on a successful result, so the token is
            // stored even when the page can no longer be told.
            if (success)
                Save_RefreshWXKFAccessToken(jData);

            if (hostForm.IsHandleCreated != true || hostForm.IsDisposed)
                return;

            hostForm.BeginInvoke(new Action(() =>
            {
                if (success)
                {
                    // JToken.ToString() writes indented JSON, so the callback argument may span
                    // several lines, unlike the compact form used in GetWeChatKFNo.
                    hostForm.Chromium.Browser.GetFrame(WeChatResource.Chromium_MainFrame_Name).ExecuteJavaScript(WeChatResource.Chromium_MainFrame_RefreshWXKFAccessTokenCallBack + jData[WeChatResource.WebServerJsonParams_data].ToString() + WeChatResource.Chromium_MainFrame_CallBack_Suffix);
                }
                else
                {
                    // On failure, the type field picks the not-authorized message or the generic
                    // failure message.
                    string type = CheckData.Check_String(jData[WeChatResource.WebServerJsonParams_type]);
                    if (type == WeChatResource.ResetWeChatKFTokenCallbackParam_type_NotAuthorized)
                    {
                        hostForm.Chromium.ExecuteJavascript(WeChatResource.Chromium_ShowMessage_Prefix + TokenMessageText.NotAuthorized() + WeChatResource.Chromium_ShowMessage_Suffix);
                    }
                    else
                    {
                        hostForm.Chromium.ExecuteJavascript(WeChatResource.Chromium_ShowMessage_Prefix + MessageText.OperationFailed() + WeChatResource.Chromium_ShowMessage_Suffix);
                    }
                    // On both failure paths the corp-info callback constant runs as it is, with no
                    // data and no suffix added.
                    hostForm.Chromium.Browser.GetFrame(WeChatResource.Chromium_MainFrame_Name).ExecuteJavaScript(WeChatResource.Chromium_MainFrame_ConfiGetCorpInfoCallBack);
                }
            }));
        }



        /// <summary>
        /// 向浏览器中触发侧边栏对应的用户别名缓存的方法
        /// </summary>
        /// <param name="Params"></param>
#pragma warning disable CS1591 // 缺少对公共可见类型或成员的 XML 注释
        public void CallFontsendExternalUserID(string Params)
#pragma warning restore CS1591 // 缺少对公共可见类型或成员的 XML 注释
        {
            JObject jData = JsonConvert.DeserializeObject(Params) as JObject;
            // success is worked out before the type check, but it is only used inside the Friend
            // branch.
            bool success = CheckData.Check_Bool(jData[WeChatResource.WebServerJsonParams_Result]);

            string type = CheckData.Check_String(jData[WeChatResource.WebServerJsonParams_type]);
            // Only the Friend type does anything; any other type returns without touching the
            // page.
            if (type == WeChatResource.PrefontsendExternalUserID_Type_Friend)
            {
                if (hostForm.IsHandleCreated != true || hostForm.IsDisposed)
                    return;

                hostForm.BeginInvoke(new Action(() =>
                {
                    if (success)
                    {
                        hostForm.Chromium.Browser.GetFrame(WeChatResource.Chromium_MainFrame_Name).ExecuteJavaScript(WeChatResource.Chromium_MainFrame_CallFontsendExternalUserIDCallBack + jData[WeChatResource.WebServerJsonParams_data].ToString() + WeChatResource.Chromium_MainFrame_CallBack_Suffix);
                    }
                    else
                    {
                        hostForm.Chromium.ExecuteJavascript(WeChatResource.Chromium_ShowMessage_Prefix + MessageText.OperationFailed() + WeChatResource.Chromium_ShowMessage_Suffix);
                        // On failure, the message is shown first and then a separate main-frame
                        // function is called, so the page gets both.
                        hostForm.Chromium.Browser.GetFrame(WeChatResource.Chromium_MainFrame_Name).ExecuteJavaScript(WeChatResource.Chromium_MainFrame_CallFrontgetFriendUserInfoDictByUserID);
                    }
                }));
            }

        }


        public void GetWeChatKFMaterial(string Params)
        {
            JObject jData = JsonConvert.DeserializeObject(Params) as JObject;
            bool success = CheckData.Check_Bool(jData[WeChatResource.WebServerJsonParams_Result]);
            // url decides which branch runs; both branches handle success and failure the same
            // way, and any other url returns without a callback.
            string url = CheckData.Check_String(jData[WeChatResource.GetWeChatKFMaterialCallbackParam_url]);

            if (url == WeChatResource.GetWeChatKFMaterialCallbackParam_url_chatFilePath)
            {
                // Each branch makes its own form check, so an unknown url never reaches the form
                // at all.
                if (hostForm.IsHandleCreated != true || hostForm.IsDisposed)
                    return;

                hostForm.BeginInvoke(new Action(() =>
                {
                    if (success)
                    {
                        hostForm.Chromium.Browser.GetFrame(WeChatResource.Chromium_MainFrame_Name).ExecuteJavaScript(WeChatResource.Chromium_MainFrame_GetWeChatKFMaterialCallBack + jData[WeChatResource.WebServerJsonParams_data].ToString() + WeChatResource.Chromium_MainFrame_CallBack_Suffix);
                    }
                    else
                    {
                        hostForm.Chromium.ExecuteJavascript(WeChatResource.Chromium_ShowMessage_Prefix + MessageText.MaterialLoadFailed() + WeChatResource.Chromium_ShowMessage_Suffix);
                        // On failure, the failure callback runs with no argument, after the
                        // failed-to-load message.
                        hostForm.Chromium.Browser.GetFrame(WeChatResource.Chromium_MainFrame_Name).ExecuteJavaScript(WeChatResource.Chromium_MainFrame_GetWeChatKFMaterialFailCallBack);
                    }
                }));
            }
            else if (url == WeChatResource.GetWeChatKFMaterialCallbackParam_url_chatFilesPath)
            {
                // Same handling as the branch above, for the second url value.
                if (hostForm.IsHandleCreated != true || hostForm.IsDisposed)
                    return;

                hostForm.BeginInvoke(new Action(() =>
                {
                    if (success)
                    {
                        hostForm.Chromium.Browser.GetFrame(WeChatResource.Chromium_MainFrame_Name).ExecuteJavaScript(WeChatResource.Chromium_MainFrame_GetWeChatKFMaterialCallBack + jData[WeChatResource.WebServerJsonParams_data].ToString() + WeChatResource.Chromium_MainFrame_CallBack_Suffix);
                    }
                    else
                    {
                        hostForm.Chromium.ExecuteJavascript(WeChatResource.Chromium_ShowMessage_Prefix + MessageText.MaterialLoadFailed() + WeChatResource.Chromium_ShowMessage_Suffix);
                        hostForm.Chromium.Browser.GetFrame(WeChatResource.Chromium_MainFrame_Name).ExecuteJavaScript(WeChatResource.Chromium_MainFrame_GetWeChatKFMaterialFailCallBack);
                    }
                }));

            }
        }


        public void CallFontsendExternalAsyncCallBack(string Params)
        { 
             JObject jData = JsonConvert.DeserializeObject(Params) as JObject;

            
        }

        #region Save功能

        /// <summary>
        /// Picks the storage target from the token-info field; a value that matches neither case
        /// saves nothing, and the caller gives no sign of that.
        /// </summary>
        private void Save_RefreshWXKFAccessToken(JObject jData)
        {
            switch (CheckData.Check_String(jData[WeChatResource.ResetWeChatKFTokenCallbackParam_GetTokenInfo]))
            {
                case ("OpenSource"):
                    {
                        // The first case stores the token and expiry in WXKFSetting; the second
                        // stores the secret, token and expiry in the self-built app setting
                        // instead.
                        SettingCacheManager.WXKFSetting.WXKFAccessToken = CheckData.Check_String(jData[WeChatResource.ResetWeChatKFTokenCallbackParam_CorpAccessToken]);
                        // Convert.ToInt32 on a string returns 0 for null and throws
                        // FormatException for non-numeric text. For example, "7200" becomes 7200.
                        // An exception here leaves RefreshWXKFAccessToken before the page is told
                        // anything.
                        SettingCacheManager.WXKFSetting.WXKFExpires = Convert.ToInt32(CheckData.Check_String(jData[WeChatResource.ResetWeChatKFTokenCallbackParam_CorpExpires]));
                        // The cid is saved through Config in both cases, after the token fields
                        // have been set.
                        Config.SaveOperatorCid(Convert.ToInt32(CheckData.Check_String(jData[WeChatResource.ResetWeChatKFTokenCallbackParam_CorpCid])));
                    }
                    break;
                case ("ElmedexCommercial"):
                    {
                        // Each of the three lookups uses the same default app name; each value
                        // goes into whatever setting object that lookup returns.
                        SettingCacheManager.GetASelfBuildAppCustomizeSetting(WeChatResource.DefaultAppName_WeChackKF).Secret = CheckData.Check_String(jData[WeChatResource.ResetWeChatKFTokenCallbackParam_CorpSecret]);
                        SettingCacheManager.GetASelfBuildAppCustomizeSetting(WeChatResource.DefaultAppName_WeChackKF).CorpAccessToken = CheckData.Check_String(jData[WeChatResource.ResetWeChatKFTokenCallbackParam_CorpAccessToken]);
                        SettingCacheManager.GetASelfBuildAppCustomizeSetting(WeChatResource.DefaultAppName_WeChackKF).Expires = Convert.ToInt32(CheckData.Check_String(jData[WeChatResource.ResetWeChatKFTokenCallbackParam_CorpExpires]));
                      
                        // As in the first case, a cid that is not an integer string throws only
                        // after the secret, token and expiry have already been written.
                        Config.SaveOperatorCid(Convert.ToInt32(CheckData.Check_String(jData[WeChatResource.ResetWeChatKFTokenCallbackParam_CorpCid])));
                    }
                    break;
            }


        }
        #endregion
    }
}
