using System;
using System.Collections.Generic;
using System.Windows.Forms;
using NetDimension.WinForm;
using Net.HtmlUI;
using WCClient.Code;
using WCClient.Code.Common;
using WCClient.Code.Models;
using Newtonsoft.Json;
using Newtonsoft.Json.Linq;
using System.Web;

namespace WCClient.Forms
{
    public partial class frmMain : Formium
    {
        /// <summary>
        /// Each helper casts its object arguments directly, so an argument of the wrong type throws
        /// InvalidCastException.
        /// </summary>
        private sealed class FetchState
        {
            internal static object DeserializeJson(object text)
            {
                return JsonConvert.DeserializeObject((string)text);
            }

            internal static object GetJsonValue(object json, object key)
            {
                return ((JObject)json)[(string)key];
            }

            internal static bool AsBool(object value)
            {
                return CheckData.Check_Bool(value);
            }

            internal static object AsString(object value)
            {
                return CheckData.Check_String(value);
            }

            internal static object ConcatStrings(object first, object second)
            {
                return string.Concat((string)first, (string)second);
            }

            internal static void WriteLog(object message)
            {
                LogHelper.Log((string)message);
            }

            internal static object GetClientState()
            {
                return ClientStateHost.DefaultsProvider.VuYYoDJGrY();
            }

            internal static object GetProfile()
            {
                return ProfileHost.SystemInfo.RnomC87aov();
            }

            internal static DialogResult ShowModalForm(object form, object owner)
            {
                return ((ModernUIForm)form).ShowDialog((IWin32Window)owner);
            }

            internal static void ExitApplication()
            {
                Application.Exit();
            }
        }

        private sealed partial class LoginWorker
        {
            /// <summary>
            /// 提交登录状态
            /// </summary>
            internal void ProcessLogin()
            {
                try
                {
                    LoginContext context = new LoginContext();
                    context.buv = this;
                    Dictionary<string, string> parameters = new Dictionary<string, string>();
                    parameters.Add(GetString(22488), ((int)status).ToString());
                    string url = Config.ServerURL + GetString(358460) + Config.AccountID + GetString(10246) + DateTime.Now.Ticks;
                    string response = RequestCommon.HttpGetData(url, GetString(362374), parameters);
                    context.success = false;
                    // A response equal to this resource string is not parsed, so success stays
                    // false and the completion still runs without applying the status.
                    if (string.Compare(GetString(25222), response) != 0)
                    {
                        JObject json = JsonConvert.DeserializeObject(response) as JObject;
                        // A true flag marks a rejection: only its message is logged, and the
                        // status is neither stored nor applied.
                        if (CheckData.Check_Bool(json[GetString(25248)]))
                        {
                            LogHelper.Log(GetString(362402) + CheckData.Check_String(json[GetString(25266)]));
                        }
                        else
                        {
                            // Config.LoginStatus must be set first because the persisted settings
                            // value is read back from it.
                            Config.LoginStatus = (int)status;
                            context.success = true;
                            Dictionary<string, object> settings = new Dictionary<string, object>();
                            settings.Add(GetString(16698), Config.LoginStatus);
                            Config.SettingManage.UpdateSettings(settings);
                        }
                    }
                    // The completion goes to the UI thread only while the form still has a live
                    // handle; otherwise it is dropped.
                    if (but.IsHandleCreated && !but.IsDisposed)
                    {
                        but.BeginInvoke(new Action(context.RunCompletion));
                    }
                }
                catch (Exception ex)
                {
                    // Any exception, including a malformed response, skips the completion
                    // entirely, so the UI is never told.
                    LogHelper.Log(GetString(362456) + ex.ToString());
                }
            }

            private static string GetString(int id)
            {
                return StringResources.StringTable.uh64Pyi0bfp(id);
            }
        }

        private sealed partial class LoginContext
        {
            internal void RunCompletion()
            {
                // The form's displayed status changes only after the server accepted it and it was
                // saved.
                if (success)
                {
                    buv.but.ApplyOperatorStatus();
                }
            }
        }

        private sealed partial class BrowserScriptHelpers
        {
            /// <summary>
            /// 提交消息并同步会话
            /// </summary>
            internal void RunSessionSync()
            {
                try
                {
                    MessageSender sender = new MessageSender();
                    sender.bva = this;
                    Dictionary<string, string> parameters = new Dictionary<string, string>();
                    parameters.Add(GetResourceString(23110), msg.clientmsgid);
                    parameters.Add(GetResourceString(23206), HttpUtility.UrlEncode(msg.content));
                    parameters.Add(GetResourceString(23180), msg.contenttype.ToString());
                    parameters.Add(GetResourceString(8128), msg.sessionid.ToString());
                    parameters.Add(GetResourceString(8062), session.visitorid);
                    parameters.Add(GetResourceString(14084), session.accessway.ToString());
                    parameters.Add(GetResourceString(362502), Config.UserSetting.AnnotateMode.ToString());
                    string url = Config.ServerURL + GetResourceString(84380) + Config.AccountID + GetResourceString(10246) + DateTime.Now.Ticks;
                    string response = RequestCommon.HttpGetData(url, GetResourceString(362522), parameters);
                    sender.success = false;
                    string result = string.Empty;
                    // A null, empty or marker response leaves success false but still queues
                    // SendMessage below.
                    if (!string.IsNullOrEmpty(response) && string.Compare(GetResourceString(25222), response) != 0)
                    {
                        JObject json = JsonConvert.DeserializeObject(response) as JObject;
                        // As with login, a false flag means the message was accepted.
                        if (!CheckData.Check_Bool(json[GetResourceString(25248)]))
                        {
                            sender.success = true;
                        }
                        else
                        {
                            result = CheckData.Check_String(json[GetResourceString(25266)]);
                            // Only these two result codes refresh the session; any other rejection
                            // just leaves success false.
                            if (string.Compare(GetResourceString(362540), result) == 0 || string.Compare(GetResourceString(362576), result) == 0)
                            {
                                // The cache is updated on this thread before the refresh is
                                // queued, because RefreshSession reads the session back from the
                                // cache.
                                bux.UpdateSessionCache(session.sessionid, result);
                                bux.BeginInvoke(new Action(RefreshSession));
                            }
                        }
                    }
                    if (bux.IsHandleCreated && !bux.IsDisposed)
                    {
                        // Queued after RefreshSession when both are queued, so on the UI thread
                        // the page is refreshed before SendMessage runs.
                        bux.BeginInvoke(new Action(sender.SendMessage));
                    }
                }
                catch (Exception ex)
                {
                    LogHelper.Log(GetResourceString(23602) + ex.ToString());
                }
            }

            /// <summary>
            /// 重新获取会话并刷新页面
            /// </summary>
            internal void RefreshSession()
            {
                // Replaces the session field, so later uses of it on this helper see the cached
                // copy.
                session = SessionCacheManager.GetCacheModel<SessionItem>(GetResourceString(8102) + session.visitorid + GetResourceString(382), "");
                // The session is passed to the named frame's script as single-line JSON.
                ExecuteScript(GetFrameByName(GetBrowser(bux.Chromium), GetResourceString(17038)), GetResourceString(362606) + SerializeToJsonText(session, Formatting.None) + GetResourceString(500));
            }

            private static string GetResourceString(int id)
            {
                return StringResources.StringTable.uh64Pyi0bfp(id);
            }
        }
    }
}
