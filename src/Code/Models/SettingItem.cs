namespace WCClient.Code.Models
{
    /// <summary>
    /// 本地参数设置项
    /// </summary>
    public class SettingItem
    {
        /// <summary>
        /// 客服ID
        /// </summary>
        public long OperatorID;

        /// <summary>
        /// 客服姓名
        /// </summary>
        public string OperatorName;

        /// <summary>
        /// 客服登录状态
        /// </summary>
        public int LoginStatus;

        /// <summary>
        /// 是否记住密码
        /// </summary>
        public bool RemeberPassword;

        /// <summary>
        /// 登录密码
        /// </summary>
        public string Password;

        /// <summary>
        /// 是否关闭程序时退出,默认为true
        /// </summary>
        public bool CloseDotExit;

        /// <summary>
        /// 发送消息快捷键
        /// </summary>
        public int SendShortCut;

        /// <summary>
        /// 常用联系人记录
        /// </summary>
        public string FriendlyObjects;

        /// <summary>
        /// 是否机器辅助
        /// </summary>
        public int RoboAssisted;

        /// <summary>
        /// 消息标注模式
        /// </summary>
        public int AnnotateMode;

        /// <summary>
        /// 是否启动时显示提示页
        /// </summary>
        public int PromptMode;

        /// <summary>
        /// 历史信息记录中显示的列
        /// </summary>
        public string HistoryColumns;

        /// <summary>
        /// 是否开机自动启动
        /// </summary>
        public int AutoRun;

        /// <summary>
        /// 是否自动登录
        /// </summary>
        public int AutoLogin;

        /// <summary>
        /// 是否允许主窗体置顶
        /// </summary>
        public int MainTopMost;

        /// <summary>
        /// 快捷菜单引用文本显示方式
        /// </summary>
        public int FastReplyQuoteWay;

        /// <summary>
        /// 快捷菜单打开后初始选中状态
        /// </summary>
        public int FastReplyInitState;

        /// <summary>
        /// 是否双击回复快捷消息
        /// </summary>
        public int FastReplyDbClickSend;

        /// <summary>
        /// 唤出主界面快捷键
        /// </summary>
        public string ShowMainShortCut;

        /// <summary>
        /// 截屏快捷键
        /// </summary>
        public string ScreenShortCut;

        /// <summary>
        /// 是否自动更新
        /// </summary>
        public int AutoUpdate;

        /// <summary>
        /// 是否使用代理服务器
        /// </summary>
        public int UseProxy;

        /// <summary>
        /// 代理服务器地址
        /// </summary>
        public string ProxyAddress;

        /// <summary>
        /// 代理服务器端口
        /// </summary>
        public int ProxyPort;

        /// <summary>
        /// 代理服务验证用户名
        /// </summary>
        public string ProxyUsername;

        /// <summary>
        /// 代理服务验证密码
        /// </summary>
        public string ProxyPassword;

        /// <summary>
        /// 代理服务域验证
        /// </summary>
        public string ProxyDomain;

        /// <summary>
        /// 是否启用新聊天提示
        /// </summary>
        public int NewChatRemind;

        /// <summary>
        /// 是否启用新聊天提示
        /// </summary>
        public int NewChatTip;

        /// <summary>
        /// 是否启用新聊天提示音
        /// </summary>
        public int NewChatSound;

        /// <summary>
        /// 新聊天提示音文件名
        /// </summary>
        public string NewChatSoundFile;

        /// <summary>
        /// 是否启用新聊天弹框提示
        /// </summary>
        public int NewChatPop;

        /// <summary>
        /// 是否启用新消息提示
        /// </summary>
        public int NewMsgRemind;

        /// <summary>
        /// 是否启用新消息提示
        /// </summary>
        public int NewMsgTip;

        /// <summary>
        /// 是否启用新消息提示音
        /// </summary>
        public int NewMsgSound;

        /// <summary>
        ///  新消息提示音文件名
        /// </summary>
        public string NewMsgSoundFile;

        /// <summary>
        /// 是否启用新消息弹框提示
        /// </summary>
        public int NewMsgPop;

        /// <summary>
        /// 是否启用未读消息窗体闪动提示。
        /// </summary>
        public int UnreadMsgTip;

        /// <summary>
        /// 是否启用新访客提示
        /// </summary>
        public int NewVisitorRemind;

        /// <summary>
        /// 是否启用新访客提示
        /// </summary>
        public int NewVisitorTip;

        /// <summary>
        /// 是否启用新访客提示音
        /// </summary>
        public int NewVisitorSound;

        /// <summary>
        /// 新访客提示音文件名
        /// </summary>
        public string NewVisitorSoundFile;

        /// <summary>
        /// 是否启用新访客弹框提示
        /// </summary>
        public int NewVisitorPop;

        /// <summary>
        /// 是否启用新等待超时提示
        /// </summary>
        public int NewWaitRemind;

        /// <summary>
        /// 是否启用新等待超时提示
        /// </summary>
        public int NewWaitTip;

        /// <summary>
        /// 是否启用新等待超时提示音
        /// </summary>
        public int NewWaitSound;

        /// <summary>
        /// 新等待超时提示音文件名
        /// </summary>
        public string NewWaitSoundFile;

        /// <summary>
        /// 是否启用新等待超时提示弹框
        /// </summary>
        public int NewWaitPop;

        /// <summary>
        /// 是否关闭等待列表中聊天会话提醒
        /// </summary>
        public int TurnoffWaiting;

        /// <summary>
        /// 是否启用再等待N秒后提示提醒
        /// </summary>
        public int WaitingRemindEnabled;

        /// <summary>
        /// 再等待N秒后提示提醒时间
        /// </summary>
        public int WaitingRemindTimeout;

        /// <summary>
        /// 默认客服翻译语言
        /// </summary>
        public string DefaultTranslateLng;

        /// <summary>
        /// 是否翻译接收的消息
        /// </summary>
        public int TranslateVMsg;

        /// <summary>
        /// 神翻译访客消息语言种类
        /// </summary>
        public string TranslateVLng;

        /// <summary>
        /// 是否翻译发送的消息
        /// </summary>
        public int TranslateOMsg;

        /// <summary>
        /// 神翻译坐席消息语言种类
        /// </summary>
        public string TranslateOLng;

        /// <summary>
        /// 翻译服务地址(TranslateHelper.Translate 请求的外部翻译服务)
        /// </summary>
        public string TranslateURL;

        /// <summary>
        /// 桌面触点模式：浮窗模式
        /// </summary>
        public int DisplayDesktopFloatTip;

        /// <summary>
        /// 桌面触点模式：邀请模式
        /// </summary>
        public int DisplayDesktopInviteTip;

        /// <summary>
        /// 桌面触点模式：标准模式
        /// </summary>
        public int DisplayDesktopStanderdTip;

        /// <summary>
        /// 桌面触点模式：迷你模式
        /// </summary>
        public int DisplayDesktopMiniTip;

        /// <summary>
        /// 移动触点模式：浮窗模式
        /// </summary>
        public int DisplayMobileFloatTip;

        /// <summary>
        /// 移动触点模式：邀请模式
        /// </summary>
        public int DisplayMobileInviteTip;

        /// <summary>
        /// 移动触点模式：标准模式
        /// </summary>
        public int DisplayMobileStanderdTip;

        /// <summary>
        /// 移动触点模式：迷你模式
        /// </summary>
        public int DisplayMobileMiniTip;

        /// <summary>
        /// 微信兼容模式
        /// </summary>
        public int WeChatNetCompatible;

        /// <summary>
        /// 微信同步好友列表
        /// </summary>
        public int WeChatSyncChatlist;

        /// <summary>
        /// 屏蔽群聊消息
        /// </summary>
        public int WeChatShieldGroupMsg;

        /// <summary>
        /// 屏蔽公众号消息
        /// </summary>
        public int WeChatShieldBrandMsg;

        /// <summary>
        /// 自动接收微信好友请求。
        /// </summary>
        public int WeChatAutoAcceptFriend;

        /// <summary>
        /// 流量来源。
        /// </summary>
        public string statisticsource;

        /// <summary>
        /// 搜索词。
        /// </summary>
        public string statisticsearchword;

        /// <summary>
        /// 着陆页URL。
        /// </summary>
        public string statisticlandage;

        /// <summary>
        /// 聊天页URL。
        /// </summary>
        public string statisticchatpage;

        /// <summary>
        /// 当前状态。
        /// </summary>
        public string statisticstate;

        /// <summary>
        /// 访客评价。
        /// </summary>
        public string statisticappraise;

        /// <summary>
        /// 初始化。
        /// </summary>
        public SettingItem() {
            // These are the defaults for a fresh item. Options that are switched on or off take 1
            // or 0 here. ProxyPort is never assigned in this constructor, so it stays 0.
            OperatorID = 0L;
            // Every string field gets a value in this constructor, so a new item holds no null
            // strings.
            OperatorName = string.Empty;
            LoginStatus = 0;
            RemeberPassword = false;
            Password = string.Empty;
            // This is the only bool that starts true, so by default closing the program exits it.
            CloseDotExit = true;
            SendShortCut = 0;
            FriendlyObjects = string.Empty;
            RoboAssisted = 0;
            AnnotateMode = 0;
            PromptMode = 0;
            HistoryColumns = string.Empty;
            AutoRun = 0;
            AutoLogin = 0;
            MainTopMost = 0;
            FastReplyQuoteWay = 0;
            FastReplyInitState = 0;
            FastReplyDbClickSend = 0;
            ShowMainShortCut = string.Empty;
            ScreenShortCut = string.Empty;
            // Automatic updates start at 1, while the other general options above start at 0.
            AutoUpdate = 1;
            UseProxy = 0;
            ProxyAddress = string.Empty;
            ProxyPassword = string.Empty;
            ProxyUsername = string.Empty;
            ProxyDomain = string.Empty;
            // Every alert channel for new chats, new messages, new visitors and wait timeouts
            // starts at 1. The sound file names start empty.
            NewChatRemind = 1;
            NewChatTip = 1;
            NewChatSound = 1;
            NewChatSoundFile = string.Empty;
            NewChatPop = 1;
            NewMsgRemind = 1;
            NewMsgTip = 1;
            NewMsgSound = 1;
            NewMsgSoundFile = string.Empty;
            NewMsgPop = 1;
            UnreadMsgTip = 1;
            NewVisitorRemind = 1;
            NewVisitorTip = 1;
            NewVisitorSound = 1;
            NewVisitorSoundFile = string.Empty;
            NewVisitorPop = 1;
            NewWaitRemind = 1;
            NewWaitTip = 1;
            NewWaitSound = 1;
            NewWaitSoundFile = string.Empty;
            NewWaitPop = 1;
            TurnoffWaiting = 1;
            // The timeout is kept even while the reminder is off. Switching the reminder on later
            // waits 30 seconds unless this value is also changed.
            WaitingRemindEnabled = 0;
            WaitingRemindTimeout = 30;
            // All three translation language settings start with the same two-part value joined by
            // '|'. Translation itself stays off in both directions until TranslateVMsg or
            // TranslateOMsg is set to 1.
            DefaultTranslateLng = "auto|auto";
            TranslateVMsg = 0;
            TranslateVLng = "auto|auto";
            TranslateOMsg = 0;
            TranslateOLng = "auto|auto";
            TranslateURL = string.Empty;
            // All eight contact-point modes, both desktop and mobile, start at 1.
            DisplayDesktopFloatTip = 1;
            DisplayDesktopInviteTip = 1;
            DisplayDesktopStanderdTip = 1;
            DisplayDesktopMiniTip = 1;
            DisplayMobileFloatTip = 1;
            DisplayMobileInviteTip = 1;
            DisplayMobileStanderdTip = 1;
            DisplayMobileMiniTip = 1;
            // The messenger options all start at 0.
            WeChatNetCompatible = 0;
            WeChatSyncChatlist = 0;
            WeChatShieldGroupMsg = 0;
            WeChatShieldBrandMsg = 0;
            WeChatAutoAcceptFriend = 0;
            // The statistics columns default to the literal text "empty", not string.Empty. A
            // check for an empty string will therefore not treat these defaults as unset.
            statisticsource = "empty";
            statisticsearchword = "empty";
            statisticlandage = "empty";
            statisticchatpage = "empty";
            statisticstate = "empty";
            statisticappraise = "empty";
        }
    }
}
