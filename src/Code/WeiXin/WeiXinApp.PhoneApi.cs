/*
 * Posts a friend's group change to the server and, on success, records the new group on the local
 * user object. It also passes message send, send-result and receive events to subscribers, and
 * tears down the sync connection when that connection reports an error. It holds static robot
 * reply settings, some of whose setters normalise their input. The error handler and MiCloudClose
 * share CurrentStatus: closing sets it to 4, and an error that arrives while it is still 4 returns
 * early, so the shutdown and offline event do not run again. The server call and the shutdown path
 * catch their own exceptions and show them in an error box instead of throwing.
 */
using System;
using System.Linq;
using Newtonsoft.Json.Linq;
using WCClient.Code.Common;
using WCClient.Code.WeiXin.Models;
using System.Windows.Forms;
using WCClient.Code.WeiXin.Response;

namespace WCClient.Code.WeiXin
{
    /// <summary>
    /// 微信应用程序接口类
    /// </summary>
    public partial class WeiXinApp
    {

        #region 手机接口-GetSyncMsg方式相关函数
        /// <summary>
        /// 转移通讯录成员的账号分组
        /// </summary>
        /// <param name="selUser">当前用户</param>
        /// <param name="group">需要转移到的分组</param>
        /// <returns></returns>
        public bool ModifyWXFriendGroup(WXUser selUser, string group)
        {
            // Stays false on a failed reply or an exception; only a success reply sets it true.
            bool b = false;
            try
            {
                JObject jValues = new JObject();
                jValues[RequestDefine.LITEAPP_METHOD] = RequestDefine.API_MODIFY_FRIEND_GROUP;
                jValues[RequestDefine.WX_ACCOUNTNAME] = ChangeSpecialChar(selUser.UserAccount);
                jValues[RequestDefine.WX_NICKNAME] = ChangeSpecialChar(selUser.UserNickName);
                // The default friend group is sent as an empty label rather than by its name; any
                // other group is escaped with ChangeSpecialChar like the other text fields.
                if (group == WXGroup.AC_FRIEND_GROUP)
                {
                    jValues[RequestDefine.WX_LABEL] = "";
                }
                else
                {
                    jValues[RequestDefine.WX_LABEL] = ChangeSpecialChar(group);
                }
                jValues[RequestDefine.WX_OWNER] = ChangeSpecialChar(selUser.Owner);
                jValues[RequestDefine.WX_OPERATORID] = OperatorID;
                jValues[RequestDefine.WX_KSTYPE] = "1";
                jValues[RequestDefine.WX_SITE_ID] = SiteID;
                jValues[RequestDefine.WX_SESSIONID] = SessionID;
                string ksURL = ServerURL + "/XLeer.htm";
                HttpHelper helper = new HttpHelper();
                helper.AddHeader("Keep-Alive", "300");
                helper.AddHeader("Connection", "Keep-Alive");
                helper.AddHeader("Cache-Control", "no-cache");
                helper.AddHeader(RequestDefine.WX_SITE_ID, SiteID);
                // The whole request object is serialised without indentation into one post field;
                // the operator ID is also sent as its own field, and the site ID as a header.
                helper.AddPostField(RequestDefine.LITEAPP_JSON, jValues.ToString(Newtonsoft.Json.Formatting.None));
                helper.AddPostField(RequestDefine.WX_OPERATORID, OperatorID);
                // Passing null as the file makes this a plain form post; the reply is cast to
                // string for parsing.
                string strResp = (string)helper.UploadFile(ksURL, null);
                JObject jsRes = JSIOHelper.ParseJSContent(strResp) as JObject;
                // An unparseable reply (null) and a result code other than RESULT_SUCC both count
                // as failure, and the local user is then left unchanged.
                if (jsRes == null || jsRes[RequestDefine.LITEAPP_RES].ToString() != RequestDefine.RESULT_SUCC)
                {
                    // 请求失败
                    b = false;
                }
                else
                {
                    // 修改用户分组
                    selUser.UserGroup = group;
                    // The local group and this flag are changed only after the server confirms, so
                    // a failed request leaves the in-memory user as it was.
                    selUser.UserGroupChanged = 1;
                    b = true;
                }
            }
            catch (Exception ex)
            {
                // After the error is shown, the method returns false.
                UITools.ErrorBox(ex.ToString());
            }
            return b;
        }
        #endregion

        #region 微云IM相关方法
        private void onMiCloudErrorHandler(object sender, TelsaRenSynchDataErrorEventArgs e)
        {
            try
            {
                // MiCloudClose sets status 4, so an error arriving after the connection was closed
                // is ignored and the shutdown does not repeat.
                bool bTelsaRenKeyError = CurrentStatus == 4;
                if (bTelsaRenKeyError)
                {
                    return;
                }
                // The application and database are shut down first, then the sync object is
                // detached and stopped. Only after that are subscribers told the account went
                // offline, with the event's error.
                QuitAppication();
                MiCloudClose();
                if (OnTelsaRenWXOffline != null)
                {
                    OnTelsaRenWXOffline(e.Error);
                }
            }
            catch (Exception ex)
            {
                UITools.ErrorBox(string.Concat("onMiCloudErrorHandler", ex.ToString()));
            }
        }

        private void miCloudDataHandler(object sender, TelsaRenSynchDataSuccessEventArgs e)
        {
            if (e.data == null)
            {
                return;
            }
            try
            {
            }
            catch (Exception ex)
            {
                UITools.ErrorBox(string.Concat("miCloudDataHandler", ex.ToString()));
            }
        }

        /// <summary>
        /// 发消息
        /// </summary>
        /// <param name="msg"></param>
        /// <param name="uin"></param>
        public void TelsaRenMsgSend(WXMsg msg, string uin)
        {
            // The event is raised only when it has subscribers; with none, the call does nothing.
            // The two methods below follow the same pattern.
            if (OnTelsaRenMsgSent == null)
            {
                return;
            }
            OnTelsaRenMsgSent(msg, uin);
        }

        /// <summary>
        /// 消息处理结果回应
        /// </summary>
        /// <param name="msg"></param>
        /// <param name="status"></param>
        /// <param name="uin"></param>
        public void TelsaRenMsgSentResult(WXMsg msg, int status, string uin)
        {
            if (OnTelsaRenMsgSentResult == null)
            {
                return;
            }
            OnTelsaRenMsgSentResult(msg, status, uin);
        }

        /// <summary>
        /// 收到微云的消息
        /// </summary>
        /// <param name="msg"></param>
        /// <param name="uin"></param>
        public void TelsaRenMsgRecved(WXMsg msg, string uin)
        {
            if (OnTelsaRenMsgRecved == null)
            {
                return;
            }
            OnTelsaRenMsgRecved(msg, uin);
        }

        /// <summary>
        /// The handlers are removed before StopSynch so that no success or error callback reaches
        /// this object as it stops. The field is then cleared, so a second call only sets the
        /// status.
        /// </summary>
        private void MiCloudClose()
        {
            // 关闭之前已经存在的
            if (m_SynchData != null)
            {
                m_SynchData.RemoveSynchDataSuccessHandler(miCloudDataHandler);
                m_SynchData.ErrorHandler -= onMiCloudErrorHandler;
                m_SynchData.StopSynch();
                m_SynchData = null;
            }
            // Set even when there was no sync object, which marks the session closed for
            // onMiCloudErrorHandler.
            CurrentStatus = 4;
        }

        private void QuitAppication()
        {
            try
            {
                ApplicationExitNoDialog();
                DBManager.CloseSQLObject();
                CloseWXAccountObject();
            }
            catch(Exception ex)
            {
                UITools.ErrorBox(string.Concat("QuitAppication", ex.ToString()));
            }
        }

        private void CloseWXAccountObject(){
        }

        #endregion

        #region 小奥微信机器人相关配置
        /// <summary>
        /// Backing fields for the robot properties below; because they are static, the settings are
        /// shared by every WeiXinApp instance.
        /// </summary>
        private static string bkHXADXAtD;
        private static string l8aXSfo5hX;
        private static string jovXMK4oss;
        private static string Al0XOVq3Cd;
        private static string AZAXjhRpK2;
        private static int kYvXvtRkKh;
        private static int R2MXZuPSES;
        private static int QsHXlE5ow8;

        public static string RobotName
        {
            get
            {
                return bkHXADXAtD;
            }
            set
            {
                string tempv = value;
                // Null or empty falls back to ROBOT_DEFAULT_WX_NAME, and the result is trimmed, so
                // "  Bot " is stored as "Bot".
                if (string.IsNullOrEmpty(tempv))
                {
                    tempv = InfoDefine.ROBOT_DEFAULT_WX_NAME;
                }
                bkHXADXAtD = tempv.Trim();
            }
        }
        public static string RobotEnterReply
        {
            get
            {
                return l8aXSfo5hX;
            }
            set
            {
                string tempv = value;
                // Null, empty, or exactly ROBOT_DEFAULT_ENTER_INFO is stored as an empty string;
                // any other text is trimmed before it is stored.
                if (string.IsNullOrEmpty(tempv))
                {
                    tempv = "";
                }
                else if (tempv == InfoDefine.ROBOT_DEFAULT_ENTER_INFO)
                {
                    tempv = "";
                }
                l8aXSfo5hX = tempv.Trim();
            }
        }
        public static string RobotNoAnswerReply
        {
            get
            {
                return jovXMK4oss;
            }
            set
            {
                // Unlike the enter and repeat replies, this value is stored as given, with no
                // trimming or default filtering, and may be null.
                jovXMK4oss = value;
            }
        }
        public static string RobotReceiveSoundReply
        {
            get
            {
                return Al0XOVq3Cd;
            }
            set
            {
                Al0XOVq3Cd = value;
            }
        }
        public static string RobotRepeatReply
        {
            get
            {
                return AZAXjhRpK2;
            }
            set
            {
                string tempv = value;
                // Same rule as RobotEnterReply, except that ROBOT_DEFAULT_REPEAT_INFO is the text
                // that is treated as empty.
                if (string.IsNullOrEmpty(tempv))
                {
                    tempv = "";
                }
                else if (tempv == InfoDefine.ROBOT_DEFAULT_REPEAT_INFO)
                {
                    tempv = "";
                }
                AZAXjhRpK2 = tempv.Trim();
            }
        }
        /// <summary>
        /// This and the two int settings below are stored without range checks.
        /// </summary>
        public static int RobotAutoReplyOnce
        {
            get
            {
                return kYvXvtRkKh;
            }
            set
            {
                kYvXvtRkKh = value;
            }
        }
        public static int RobotReplyDelay
        {
            get
            {
                return R2MXZuPSES;
            }
            set
            {
                R2MXZuPSES = value;
            }
        }

        public static int RobotMatchMode
        {
            get
            {
                return QsHXlE5ow8;
            }
            set
            {
                QsHXlE5ow8 = value;
            }
        }
        #endregion
    }
}
