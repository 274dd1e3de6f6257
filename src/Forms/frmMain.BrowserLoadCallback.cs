/*
 * Reports a login status change to the server on a background thread. When the server accepts it,
 * the method stores the status in Config and in the saved settings, then notifies the UI thread.
 * The call returns at once. The status travels as a cookie, and OnLoginStatusUpdated runs only
 * after both stores have been updated.
 */
using Net.HtmlUI;
using Newtonsoft.Json;
using Newtonsoft.Json.Linq;
using System;
using System.Collections.Generic;
using WCClient.Code;
using WCClient.Code.Common;

namespace WCClient.Forms
{
    /// <summary>
    /// 主窗口类
    /// </summary>
    public partial class frmMain : Formium
    {
        /// <summary>
        /// 更新登录状态
        /// </summary>
        /// <param name="status"></param>
        private void browerLoadCallback(LoginStatus status)
        {
            // The delegate's BeginInvoke runs the body on a thread-pool thread with no callback or
            // EndInvoke, so every exception has to be caught inside the body.
            new Action(() =>
            {
                try
                {
                    Dictionary<string, string> cookies = new Dictionary<string, string>();
                    // The enum is sent as its integer value, so a status whose numeric value is 2
                    // goes out as the string "2".
                    cookies.Add(LanguageHelper.GetLanguageText("loginmainframe95"), ((int)status).ToString());

                    // Appending DateTime.Now.Ticks makes the URL different on each call.
                    string url = string.Concat(WCClient.Code.Config.ServerURL, LanguageHelper.GetLanguageText("loginmainframe96"), WCClient.Code.Config.AccountID, LanguageHelper.GetLanguageText("loginmainframe97"), DateTime.Now.Ticks);
                    string html = WCClient.Code.RequestCommon.HttpGetData(url, LanguageHelper.GetLanguageText("MmZeSBLpxO"), cookies);

                    bool success = false;

                    // Any reply other than the looked-up text is parsed as JSON. When the reply
                    // matches that text, success stays false and nothing is stored.
                    if (string.Compare(LanguageHelper.GetLanguageText("loginmainframe98"), html) != 0)
                    {
                        JObject token = JsonConvert.DeserializeObject(html) as JObject;

                        bool check_status = CheckData.Check_Bool(token[LanguageHelper.GetLanguageText("logo20")]);

                        if (check_status)
                        {
                            LogHelper.Log(LanguageHelper.GetLanguageText("loginmainframe17") + CheckData.Check_String(token[LanguageHelper.GetLanguageText("logo21")]));
                        }
                        else
                        {
                            // This branch runs only when the flag field is false.
                            // Config.LoginStatus must be set first because the settings dictionary
                            // below reads its value from there.
                            WCClient.Code.Config.LoginStatus = (int)status;

                            success = true;

                            Dictionary<string, object> settings = new Dictionary<string, object>();
                            settings.Add(LanguageHelper.GetLanguageText("JGOZQTQWhV"), WCClient.Code.Config.LoginStatus);
                            WCClient.Code.Config.SettingManage.UpdateSettings(settings);
                        }
                    }

                    // Checking the handle and disposal keeps BeginInvoke from being called on a
                    // form that has no window yet or has already been closed.
                    if (this.IsHandleCreated && !this.IsDisposed)
                    {
                        this.BeginInvoke(new Action(() =>
                        {
                            if (success)
                                this.OnLoginStatusUpdated();
                        }));
                    }
                }
                catch (Exception ex)
                {
                    LogHelper.Log(LanguageHelper.GetLanguageText("loginmainframe99") + ex.ToString());
                }
            }).BeginInvoke(null, null);
        }
    }
}
