/*
 * Loads this account's settings from the configuration server into static properties, runs a
 * data-sync object, and signs the session out. Start sends a GET built from Config and copies the
 * fields of one nested response member into the properties. If a login-success handler is
 * subscribed, it sets CurrentStatus to 0, raises that event and restarts sync. WXExit and the sync
 * error handler both put CurrentStatus back to 4 and stop sync. Only the error handler
 * unsubscribes its handlers and raises the offline event. WXExit posts the SiteID, OperatorID,
 * SessionID and ServerURL that Start stored.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using WCClient.Properties;
using WCClient.Code.Common;
using WCClient.Code.WeiXin.Models;
using System.Web;
using Newtonsoft.Json;
using Newtonsoft.Json.Linq;
using ThoughtWorks.QRCode.Codec;
using System.Windows.Forms;

namespace WCClient.Code.WeiXin
{
    /// <summary>
    /// 系统数据
    /// </summary>
    public partial class WeiXinApp
    {
        /// <summary>
        /// Defaults until Start succeeds. CurrentStatus starts at 4, the same value WXExit
        /// sets, so a fresh process and a signed-out one look alike. AutoReplyTimeout keeps 60
        /// until the server sends its own value.
        /// </summary>
        static WeiXinApp()
        {
            SiteID = string.Empty;
            UserName = string.Empty;
            OperatorID = string.Empty;
            SessionID = string.Empty;
            CurrentStatus = 4;
            ServerURL = string.Empty;
            MaxOnlines = 0;
            LoginWXCount = 0;
            SitePermission = 0L;
            RobotName = string.Empty;
            RobotEnterReply = string.Empty;
            RobotNoAnswerReply = string.Empty;
            RobotReceiveSoundReply = string.Empty;
            RobotRepeatReply = string.Empty;
            RobotReplyDelay = 3;
            RobotMatchMode = 0;
            SensitiveWords = string.Empty;
            FriendCategory = string.Empty;
            DefaultCategory = string.Empty;
            AutoReply = false;
            AutoReplyTxt = string.Empty;
            AutoReplyTimeout = 60;
            AutoreplyTimeoutTxt = string.Empty;
            AutoreplyTimeoutOnlyOnce = false;
        }

        /// <summary>
        /// 注销
        /// </summary>
        private void WXExit()
        {
            try
            {
                HttpHelper httpHelper = new HttpHelper();
                SetPostMode(httpHelper, 1);
                SetHandleCookies(httpHelper, false);
                SetKeepAlive(httpHelper, false);
                // SiteID, OperatorID and SessionID come from Start. Before a successful load
                // they are still the empty defaults.
                httpHelper.AddPostKey("mws_act", "logout");
                httpHelper.AddPostKey("site_id", SiteID);
                httpHelper.AddPostKey("t", OperatorID);
                httpHelper.AddPostKey(GetString(8668), SessionID);
                // Posts to the ServerURL received by Start, not Config.ServerURL, plus "/t/", and
                // reads the reply as JSON.
                string uriString = httpHelper.GetUrl(ServerURL + "/t/");
                // Keeps its initial text when the reply is not a JSON object, so the log line
                // below shows that text instead of a server value.
                string obj = GetString(89544);
                JObject jObject = JsonConvert.DeserializeObject(uriString) as JObject;
                // If the reply lacks the looked-up key, ToString throws, and the catch below runs
                // before the status reset and sync stop.
                if (jObject == null || !string.Equals(obj = jObject[GetString(2022)].ToString(), GetString(64506)))
                {
                    LogHelper.Log(GetString(89560) + obj);
                }
                // Set whatever the server answered, but only when nothing above threw.
                CurrentStatus = 4;
                if (m_SynchData != null)
                {
                    StopSynch(m_SynchData);
                    // Dropping the reference makes the next Start build and subscribe a new
                    // sync object.
                    m_SynchData = null;
                }
            }
            catch (Exception ex)
            {
                LogHelper.Log(GetString(89598) + ex.ToString());
            }
        }

        /// <summary>
        /// 加载配置信息
        /// </summary>
        public void Start()
        {
            try
            {
                Dictionary<string, string> dictionary = new Dictionary<string, string>();
                // The first value is the fixed string returned by c6B6MP7W3bhhGaUQYWl1. The second
                // is the numeric Config.SID as text.
                dictionary.Add(GetString(37680), (string)c6B6MP7W3bhhGaUQYWl1());
                dictionary.Add(GetString(8668), Config.SID.ToString());
                // The URL joins Config.ServerURL, a fixed path piece, the account ID, another
                // fixed piece and the current tick count. The ticks make every request URL differ.
                string[] values = new string[5]
                {
                    Config.ServerURL,
                    GetString(89634),
                    Config.AccountID.ToString(),
                    GetString(10802),
                    DateTime.Now.Ticks.ToString()
                };
                string uriString = string.Concat(values);
                string text2 = RequestCommon.HttpGetData(uriString, GetString(89706), dictionary);
                // A body equal to this fixed text is dropped. Neither success nor fail is raised,
                // and no state changes.
                if (CompareText(GetString(27596), text2) != 0)
                {
                    JObject jObject = JsonConvert.DeserializeObject(text2) as JObject;
                    string text = GetString(87082);
                    // A true value in this flag means the server refused. That case goes to the
                    // else branch.
                    if (jObject != null && !CheckBool(jObject[GetString(27622)]))
                    {
                        // Every setting below comes from the same nested member of the response,
                        // one key per property.
                        OperatorID = CheckString(GetItem(jObject[GetString(27676)], GetString(89730)));
                        SitePermission = CheckLong(GetItem(jObject[GetString(27676)], GetString(89740)));
                        MaxOnlines = CheckInt(GetItem(jObject[GetString(27676)], GetString(89772)));
                        LoginWXCount = CheckInt(GetItem(jObject[GetString(27676)], GetString(89796)));
                        AutoReply = CheckBool(GetItem(jObject[GetString(27676)], GetString(89824)));
                        AutoReplyTxt = UrlDecode(CheckString(GetItem(jObject[GetString(27676)], GetString(89860))));
                        AutoReplyTimeout = CheckInt(GetItem(jObject[GetString(27676)], GetString(89890)));
                        AutoreplyTimeoutTxt = UrlDecode(CheckString(GetItem(jObject[GetString(27676)], GetString(89938))));
                        AutoreplyTimeoutOnlyOnce = CheckBool(GetItem(jObject[GetString(27676)], GetString(89984)));
                        SetRobotName(UrlDecode(CheckString(GetItem(jObject[GetString(27676)], GetString(39352)))));
                        SetRobotEnterReply(UrlDecode(CheckString(GetItem(jObject[GetString(27676)], GetString(90040)))));
                        SetRobotNoAnswerReply(UrlDecode(CheckString(GetItem(jObject[GetString(27676)], GetString(90074)))));
                        SetRobotRepeatReply(UrlDecode(CheckString(GetItem(jObject[GetString(27676)], GetString(90114)))));
                        SetRobotReplyDelay(CheckInt(GetItem(jObject[GetString(27676)], GetString(90150))));
                        SetRobotMatchMode(CheckInt(GetItem(jObject[GetString(27676)], GetString(90184))));
                        SetRobotReceiveSoundReply(UrlDecode(CheckString(GetItem(jObject[GetString(27676)], GetString(90216)))));
                        SetRobotAutoReplyOnce(CheckInt(GetItem(jObject[GetString(27676)], GetString(90264))));
                        // The only key written as a literal here. WXExit later posts the value
                        // under the same name.
                        SiteID = CheckString(GetItem(jObject[GetString(27676)], "site_id"));
                        ServerURL = UrlDecode(CheckString(GetItem(jObject[GetString(27676)], GetString(18840))));
                        FriendCategory = CheckString(GetItem(jObject[GetString(27676)], GetString(90304)));
                        DefaultCategory = CheckString(GetItem(jObject[GetString(27676)], GetString(90336)));
                        // A default category the local list does not hold is cleared. For example,
                        // if the server sends "VIP" and GetCategoryList lacks it, DefaultCategory
                        // becomes empty.
                        if (!IsEmpty(DefaultCategory) && GetCategoryList().IndexOf(DefaultCategory) == -1)
                        {
                            DefaultCategory = string.Empty;
                        }
                        SensitiveWords = CheckString(GetItem(jObject[GetString(27676)], GetString(90370)));
                        SessionID = CheckString(GetItem(jObject[GetString(27676)], GetString(59176)));
                        // With no subscriber, the settings are still stored, but CurrentStatus
                        // stays 4 and sync never starts.
                        if (OnTelsaRenLoginSuccess != null)
                        {
                            CurrentStatus = 0;
                            OnTelsaRenLoginSuccess();
                            // Handlers are attached only when the object is created. A sync object
                            // reused across repeated Start calls is therefore never subscribed
                            // twice.
                            if (m_SynchData == null)
                            {
                                m_SynchData = new TelsaRenSynchData();
                                AddSynchSuccess(m_SynchData, new OnTelsaRenSynchDataSuccessHandler(miCloudDataHandler));
                                AddSynchError(m_SynchData, new OnTelsaRenSynchDataErrorHandler(onMiCloudErrorHandler));
                            }
                            // Stopping first restarts a sync that is already running instead of
                            // starting a second run on it.
                            StopSynch(m_SynchData);
                            StartSynch(m_SynchData, true);
                        }
                    }
                    else
                    {
                        if (jObject != null)
                        {
                            // The failure message comes from the response. When the body did not
                            // parse as a JSON object, the default from above is kept.
                            text = jObject[GetString(27640)].ToString();
                        }
                        if (OnTelsaRenLoginFail != null)
                        {
                            OnTelsaRenLoginFail(text);
                        }
                    }
                }
            }
            catch (Exception ex)
            {
                // This also catches exceptions thrown by login-success subscribers or by starting
                // sync. In that case the fail event fires with a fixed message after success was
                // already raised.
                LogHelper.Log(GetString(89598) + ex.ToString());
                if (OnTelsaRenLoginFail != null)
                {
                    OnTelsaRenLoginFail(GetString(90402));
                }
            }
        }

        /// <summary>
        /// 同步出错：关闭同步并通知离线，已离线(CurrentStatus 为 4)时不再重复
        /// </summary>
        private void onMiCloudErrorHandler(object sender, TelsaRenSynchDataErrorEventArgs e)
        {
            // Status 4 means already offline. The guard makes repeated sync errors raise the
            // offline event once, until Start sets status 0 again.
            if (CurrentStatus == 4)
            {
                return;
            }
            if (m_SynchData != null)
            {
                // Unsubscribing before dropping the reference keeps a late callback from the old
                // object out of these handlers. The next Start builds a fresh object.
                RemoveSynchSuccess(m_SynchData, miCloudDataHandler);
                RemoveSynchError(m_SynchData, onMiCloudErrorHandler);
                StopSynch(m_SynchData);
                m_SynchData = null;
            }
            CurrentStatus = 4;
            if (OnTelsaRenWXOffline != null)
            {
                OnTelsaRenWXOffline(e.Error);
            }
        }

        /// <summary>
        /// 同步成功：返回的数据不另作处理
        /// </summary>
        private void miCloudDataHandler(object sender, TelsaRenSynchDataSuccessEventArgs e)
        {
        }

        /// <summary>
        /// 发消息
        /// </summary>
        public void TelsaRenMsgSend(WXMsg msg, string uin)
        {
            // Nothing is sent by this method itself. It only hands msg and uin to
            // OnTelsaRenMsgSent subscribers and does nothing when there are none.
            if (OnTelsaRenMsgSent == null)
            {
                return;
            }
            OnTelsaRenMsgSent(msg, uin);
        }

        /// <summary>
        /// Returns its own name as a fixed string. Start sends it as the first dictionary value.
        /// </summary>
        internal static object c6B6MP7W3bhhGaUQYWl1()
        {
            return "c6B6MP7W3bhhGaUQYWl1";
        }

        /// <summary>
        /// Most keys and messages in this class are fetched here by number instead of written as
        /// literals.
        /// </summary>
        internal static string GetString(int id)
        {
            return (string)s30DKUxc3TiQUNiwbXv.Agm0O2xlrXeyA4AtOK4.I39m704EPVs(id);
        }
    }
}
