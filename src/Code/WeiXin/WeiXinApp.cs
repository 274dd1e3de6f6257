/*
 * Holds the state for a bound account session: one lazily created shared instance, events that
 * subscribers attach to for login, contact and chat list updates, logout, going offline, message
 * sending and receiving, and sync notifications, plus static fields for account identity, server
 * address, limits, auto-reply, sensitive words and phrase categories. The static fields belong to
 * the type, so every caller sees one set of values; only m_SynchData lives on the object, reached
 * through Instance.
 */
using System.Collections.Concurrent;
using Newtonsoft.Json;
using Newtonsoft.Json.Linq;
using WCClient.Code;
using System.Windows.Forms;

namespace WCClient.Code.WeiXin
{
    public partial class WeiXinApp
    {
        /// <summary>
        /// 单例实例
        /// </summary>
        private static WeiXinApp _instance;
        /// <summary>
        /// Builds the object on the first read and returns that same object on later reads, so
        /// callers going through Instance share one m_SynchData cache.
        /// </summary>
        public static WeiXinApp Instance
        {
            get
            {
                if (_instance == null)
                {
                    _instance = new WeiXinApp();
                    
                }
                return _instance;
            }
        }

        /// <summary>
        /// 登录状态监听
        /// </summary>  
        public event OnTelsaRenLoginSuccessHandler OnTelsaRenLoginSuccess;

        public event OnTelsaRenLoginFailHandler OnTelsaRenLoginFail;

        /// <summary>
        /// 好友列表更新
        /// </summary>
        public event OnTelsaRenContactUpdateHandler OnTelsaRenContactUpdate;

        /// <summary>
        /// 会话列表更新
        /// </summary>  
        public event OnTelsaRenChatListUpdateHandler OnTelsaRenChatListUpdate;

        /// <summary>
        /// 退出账号监听
        /// </summary>   
        public event OnTelsaRenLogoutHandler OnTelsaRenLogout;

        /// <summary>
        /// 离线监听
        /// </summary>   
        public event OnTelsaRenWXOfflineHandler OnTelsaRenWXOffline;

        /// <summary>
        /// 发送消息的委托
        /// </summary>
        public event OnTelsaRenMsgSentEventHandler OnTelsaRenMsgSent;

        /// <summary>
        /// 收到服务器发送回来的消息发送结果
        /// </summary>
        public event OnTelsaRenMsgSentResultEventHandler OnTelsaRenMsgSentResult;

        /// <summary>
        /// 收到消息的通知
        /// </summary>
        public event OnTelsaRenMsgRecvedEventHandler OnTelsaRenMsgRecved;
        
        /// <summary>
        /// 有新消息通知
        /// </summary>
        public event OnTelsaRenWXSyncEventHandler OnTelsaRenWXSync;

        /// <summary>
        /// 有群聊天内容更新
        /// </summary>
        public event OnTelsaRenChatUpdateEventHandler OnTelsaRenChatUpdate;

        //绑定的微信账号
        public static string SiteID = string.Empty;
        /// <summary>
        /// Session identity, kept static and so shared process-wide; each starts empty until
        /// assigned.
        /// </summary>
        public static string UserName = string.Empty;
        public static string OperatorID = string.Empty;
        public static string SessionID = string.Empty;
        public static int CurrentStatus = 0;
        public static string ServerURL = "";
        /// <summary>
        /// These counters and the permission value start at zero until set.
        /// </summary>
        public static int MaxOnlines = 0; //最大绑定同时在线数
        public static int LoginWXCount = 0; //绑定微信总数
        public static long SitePermission = 0; //当前绑定的权限

        /// <summary>
        /// Auto-reply starts switched off, with empty texts and a zero timeout, until these are
        /// assigned.
        /// </summary>
        public static bool AutoReply = false; //自动回复
        public static string AutoReplyTxt = "" ; //自动回复的文案
        public static int AutoReplyTimeout = 0; //自动回复超时时间
        public static string AutoreplyTimeoutTxt = ""; //超时回复文案
        public static bool AutoreplyTimeoutOnlyOnce = false; //超时回复是否仅回复一次
        
        //敏感词
        public static string SensitiveWords = "";

        // 常用词设置
        public static string FriendCategory = string.Empty;
        /// <summary>
        /// Category settings for common phrases, empty until assigned.
        /// </summary>
        public static string DefaultCategory = string.Empty;

        // 当前界面参数
        private TelsaRenSynchData m_SynchData;  // 数据缓存 
        /// <summary>
        /// Remembered view state for the current screen, static and so shared by all instances;
        /// strings start null and the integers 0.
        /// </summary>
        private static string s_LastMyUserName;
        private static string s_CurrentChatUserName;
        private static string s_CurrentPhoneNumber;
        private static string s_CurrentCategory;
        private static string s_CurrentAutoCompleteText;
        private static int s_CurrentFriendOption;
        private static int s_ContactLastVisibleRowIndex;
        private static int s_IndexOfFocusedContact;
    }

}
