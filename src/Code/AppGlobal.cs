/*
 * Acts as a process-wide hub of static events and shared state for the chat client. Other code
 * calls the public raise methods, such as HistoryDownCompleted or DisplayTip, and each one
 * forwards its arguments unchanged to every subscriber of the matching static event. The static
 * constructor attaches an empty private handler to each event, so subscribers added later run
 * after those no-op handlers. Static fields hold the history-sync time window, the current
 * selection and the input/focus flags, and any caller reads or writes them without locking. Two
 * helpers map an access-way code to a channel number and check the configured account against a
 * fixed pair of ids.
 */
using System;

namespace WCClient.Code
{
    /// <summary>
    /// These delegate types define the events below, and each raise method passes its arguments
    /// straight through, so these signatures fix exactly what subscribers receive.
    /// </summary>
    public delegate void SynchCompletedHandler();
    public delegate void HistorySyncCompletedHandler();
    public delegate void HistorySyncFailHandler(object ex);
    public delegate void HistorySyncProgressHandler(int percent, string data);
    public delegate void HistorySyncCanceledHandler();
    public delegate void NetworkErrorHandler(int count, string msg);
    /// <summary>
    /// OnUntreatedLMNotify and OnUntreatedWONotify share this type. The LM raise method always
    /// sends 0 as the second count, while the WO raise method sends both of its counts.
    /// </summary>
    public delegate void UntreatedNotifyHandler(int b_count, int o_count);
    public delegate void DisplayTipHandler(string txt, bool success);
    public delegate void UnreadNotifyHandler(int count);
    public delegate void SettingUpdateHandler(string name, object value);
    public delegate void IgnoreAllUnreadHandler();
    public delegate void SelectVisitorChatHandler(string visitorid);
    public delegate void TranslateCompletedHandler(object data);

    /// <summary>
    /// 程序全局变量
    /// </summary>
    public class AppGlobal
    {
        /// <summary>
        ///  客户端主动触发的同步完成事件
        /// </summary>
        public static event SynchCompletedHandler ReplySynchCompleted;
        /// <summary>
        /// 码表同步完成的事件
        /// </summary>
        public static event SynchCompletedHandler DictionarySynchCompleted;
        /// <summary>
        /// 历史消息下载完成事件
        /// </summary>
        public static event HistorySyncCompletedHandler HistorySyncCompleted;
        /// <summary>
        /// 历史消息下载失败事件
        /// </summary>
        public static event HistorySyncFailHandler HistorySyncFail;
        /// <summary>
        /// 历史消息下载进度变化
        /// </summary>
        public static event HistorySyncProgressHandler HistorySyncProgress;
        /// <summary>
        /// 历史消息下载被取消
        /// </summary>
        public static event HistorySyncCanceledHandler HistorySyncCanceled;
        /// <summary>
        /// 网络连接错误
        /// </summary>
        public static event NetworkErrorHandler OnNetworkError;
        /// <summary>
        /// 待回复留言变化事件
        /// </summary>
        public static event UntreatedNotifyHandler OnUntreatedLMNotify;
        /// <summary>
        /// 待接入访客变化事件
        /// </summary>
        public static event UntreatedNotifyHandler OnUntreatedWONotify;
        /// <summary>
        /// 需要显示托盘提示信息
        /// </summary>
        public static event DisplayTipHandler OnDisplayTip;
        /// <summary>
        /// 未读消息总数变化
        /// </summary>
        public static event UnreadNotifyHandler OnUnreadNotify;
        /// <summary>
        /// 配置项Setting刷新
        /// </summary>
        public static event SettingUpdateHandler OnSettingUpdate;
        /// <summary>
        /// 忽略所有未读
        /// </summary>
        public static event IgnoreAllUnreadHandler OnIgnoreAllUnread;
        /// <summary>
        /// 通知选定访客窗口
        /// </summary>
        public static event SelectVisitorChatHandler OnSelectVisitorChat;
        /// <summary>
        /// 自动翻译成功
        /// </summary>
        public static event TranslateCompletedHandler OnAutoTranslateCompleted;

        /// <summary>
        /// These are integer flags shared across the program. The static constructor sets both to
        /// 0, which is the same as the int default.
        /// </summary>
        public static int IsInputState;
        public static int IsFocus;

        /// <summary>
        /// This runs once, before AppGlobal is first used. Attaching a private no-op handler to
        /// each event means outside code has no direct reference with which to unsubscribe it. Each
        /// event therefore keeps a subscriber, the null checks in the raise methods pass, and real
        /// subscribers run after the no-op.
        /// </summary>
        static AppGlobal()
        {
            IsInputState = 0;
            ReplySynchCompleted += new SynchCompletedHandler(AppGlobal_ReplySynchCompleted);
            DictionarySynchCompleted += new SynchCompletedHandler(AppGlobal_DictionarySynchCompleted);
            IsFocus = 0;
            HistorySyncCompleted += new HistorySyncCompletedHandler(MyHistorySyncCompleted);
            HistorySyncFail += new HistorySyncFailHandler(MyHistorySyncFail);
            HistorySyncProgress += new HistorySyncProgressHandler(MyHistorySyncProgress);
            HistorySyncCanceled += new HistorySyncCanceledHandler(MyHistorySyncCanceled);
            OnNetworkError += new NetworkErrorHandler(MyNetworkError);
            OnUntreatedLMNotify += new UntreatedNotifyHandler(MyUntreatedLMNotify);
            OnUntreatedWONotify += new UntreatedNotifyHandler(MyUntreatedWONotify);
            OnDisplayTip += new DisplayTipHandler(MyDisplayTip);
            OnUnreadNotify += new UnreadNotifyHandler(MyUnreadNotify);
            OnSettingUpdate += new SettingUpdateHandler(MySettingUpdate);
            OnIgnoreAllUnread += new IgnoreAllUnreadHandler(MyIgnoreAllUnread);
            OnSelectVisitorChat += new SelectVisitorChatHandler(MySelectVisitorChat);
            OnAutoTranslateCompleted +=new TranslateCompletedHandler(MyAutoTranslateCompleted);
        }
        /// <summary>
        /// These empty bodies exist only so that each event has a subscriber from the start;
        /// raising an event runs them and does nothing.
        /// </summary>
        private static void MyHistorySyncCompleted()
        {
        }
        private static void MyHistorySyncFail(object data)
        {
        }
        private static void MyHistorySyncProgress(int percent, string data)
        {
        }
        private static void MyHistorySyncCanceled()
        {
        }
        private static void MyNetworkError(int count, string msg)
        {
        }
        private static void MyUntreatedLMNotify(int b_count, int o_count)
        {
        }
        private static void MyUntreatedWONotify(int b_count, int o_count)
        {
        }
        /// <summary>
        /// The parameter is declared as object rather than string. C# delegate parameter
        /// contravariance lets this method bind to DisplayTipHandler, whose string argument is
        /// accepted as object.
        /// </summary>
        private static void MyDisplayTip(object txt, bool success)
        {
        }
        private static void MyUnreadNotify(int count)
        {
        }
        private static void MySettingUpdate(string name, object value)
        {
        }
        private static void MyIgnoreAllUnread()
        {
        }
        private static void MySelectVisitorChat(string visitorid)
        {
        }
        private static void MyAutoTranslateCompleted(object data)
        {
        }
        private static void AppGlobal_ReplySynchCompleted()
        {
        }
        private static void AppGlobal_DictionarySynchCompleted()
        {
        }

        /// <summary>
        /// 当前会话选定视角下第1条消息的接入时间, 在最早的一条消息不存在时为空
        /// </summary>
        public static DateTime SyncHistoryBegin = DateTime.MinValue;
        /// <summary>
        /// 当前会话选定视角下历史消息最晚的一条已下载消息的时间
        /// </summary>
        public static DateTime SyncHistoryEnd = DateTime.MinValue;
        
        //当前视角下历史消息上下范围
        public static DateTime SyncHistoryMinTime = DateTime.MinValue;
        /// <summary>
        /// DateTime.MinValue leaves each of these times unset. The window bounds keep that value
        /// until something assigns them.
        /// </summary>
        public static DateTime SyncHistoryMaxTime = DateTime.MinValue;
        /// <summary>
        /// HistoryDownCompleted stamps this before raising HistorySyncCompleted, so handlers
        /// already see the new time. MinValue means no history download has completed yet.
        /// </summary>
        public static DateTime LastSyncCompleteTime = DateTime.MinValue;

        /// <summary>
        /// 海选访客或坐席代表的通道标识
        /// </summary>
        public static string CurrentSelected = string.Empty;

        /// <summary>
        /// 客户管理窗口标题(文本不在代码中，同其他资源文本以其名称代替)
        /// </summary>
        public static string CRM_TITLE = "CRM_TITLE";

        public static long CurrentSelectedMsgTicks = 0L;
        public static long CurrentSelectedTrackTicks = 0L;

        /// <summary>
        /// Selection state starts with zero tick counts and the visitor kind. Nothing in AppGlobal
        /// changes these values afterwards.
        /// </summary>
        public static EnumSelectedKind CurrentSelectedKind = EnumSelectedKind.visitor;
        #region 事件触发动作
        /// <summary>
        /// 客户端主动触发了一次同步后，触发的事件
        /// </summary>
        public static void ReplyComplete()
        {
            // The null check avoids invoking an event that has no subscribers. Invoking a
            // multicast delegate calls every handler in subscription order, and an exception
            // thrown by one handler stops the rest and propagates to the caller.
            if (ReplySynchCompleted != null)
                ReplySynchCompleted();
        }
        /// <summary>
        /// 从服务器下载码表更新成功
        /// </summary>
        public static void DictionaryComplete()
        {
            if (DictionarySynchCompleted != null)
                DictionarySynchCompleted();
        }
        /// <summary>
        /// 历史消息下载完成
        /// </summary>
        public static void HistoryDownCompleted()
        {
            //记录上次同步的时间
            LastSyncCompleteTime = DateTime.Now;

            // The completion time is recorded even when nobody is subscribed, because the
            // assignment comes before this check.
            if (HistorySyncCompleted != null)
                HistorySyncCompleted();

        }
        /// <summary>
        /// 历史消息下载失败
        /// </summary>
        /// <param name="data"></param>
        public static void HistoryDownFail(object data)
        {
            // data is typed as object, so subscribers must cast it themselves; whatever the caller
            // supplied reaches them unchanged.
            if (HistorySyncFail != null)
                HistorySyncFail(data);
        }
        /// <summary>
        /// 历史消息下载进度
        /// </summary>
        /// <param name="percent"></param>
        /// <param name="data"></param>
        public static void HistoryDownProgress(int percent, string data)
        {
            // percent is not range-checked here. Subscribers receive it exactly as given, along
            // with the accompanying text.
            if (HistorySyncProgress != null)
                HistorySyncProgress(percent, data);
        }
        /// <summary>
        /// 用户取消了历史数据下载操作
        /// </summary>
        public static void HistoryDownCanceled()
        {
            if (HistorySyncCanceled != null)
                HistorySyncCanceled();
        }
        /// <summary>
        /// 网络连接错误
        /// </summary>
        public static void NetworkError(int count, string msg)
        {
            if (OnNetworkError != null)
                OnNetworkError(count, msg);
        }
        /// <summary>
        /// 待回复留言数量变化
        /// </summary>
        /// <param name="count"></param>
        public static void UntreatedLMNotify(int count)
        {
            // Only one count is taken, so subscribers always receive it as b_count with o_count
            // fixed at 0.
            if (OnUntreatedLMNotify != null)
                OnUntreatedLMNotify(count, 0);

        }
        /// <summary>
        /// 待接入对话数量变化
        /// </summary>
        /// <param name="selfCount"></param>
        /// <param name="allCount"></param>
        public static void UntreatedWONotify(int selfCount, int allCount)
        {
            // In the handler's terms, selfCount arrives as b_count and allCount arrives as
            // o_count.
            if (OnUntreatedWONotify != null)
                OnUntreatedWONotify(selfCount, allCount);
        }
        /// <summary>
        /// 显示托盘信息
        /// </summary>
        /// <param name="txt"></param>
        /// <param name="success"></param>
        public static void DisplayTip(string txt, bool success = true)
        {
            // success defaults to true, so a caller that passes only text raises the tip as a
            // successful one.
            if (OnDisplayTip != null)
                OnDisplayTip(txt, success);
        }
        /// <summary>
        /// 未读消息总数变化
        /// </summary>
        /// <param name="count"></param>
        public static void UnreadNotify(int count)
        {
            if (OnUnreadNotify != null)
                OnUnreadNotify(count);
        }

        /// <summary>
        /// name and value are forwarded untyped. Subscribers must interpret value according to
        /// name, because nothing here enforces its type.
        /// </summary>
        public static void SettingUpdate(string name, object value)
        {
            if (OnSettingUpdate != null)
                OnSettingUpdate(name, value);
        }

        public static void IgnoreAllUnread()
        {
            if (OnIgnoreAllUnread != null)
                OnIgnoreAllUnread();
        }

        /// <summary>
        /// visitorid is not validated, so a null or empty id reaches subscribers as given.
        /// </summary>
        public static void SelectVisitorChat(string visitorid)
        {
            if (OnSelectVisitorChat != null)
                OnSelectVisitorChat(visitorid);
        }
        /// <summary>
        /// 消息自动翻译成功
        /// </summary>
        /// <param name="data"></param>
        public static void AutoTranslateCompleted(object data)
        {
            // The translated data is passed on as a plain object, so each subscriber decides how
            // to read it.
            if (OnAutoTranslateCompleted != null)
                OnAutoTranslateCompleted(data);
        }
        #endregion
        /// <summary>
        /// 输入数量接待模式转换成聊天通道
        /// </summary>
        /// <param name="accessway"></param>
        /// <returns></returns>
        public static int AccesswayToChannel(int accessway)
        {
            // The chained conditional maps each listed code to a channel. Codes 0 and 1 both give
            // 0, codes 3 to 5 give the code minus 2, and codes 6 to 13 give the code minus 1. Any
            // other value, including 2 and negatives, falls through to 4, which no listed code
            // produces. For example, 4 gives 2, 9 gives 8 and 2 gives 4.
            return
                accessway == 0 ? 0 :
                accessway == 1 ? 0 :
                accessway == 3 ? 1 :
                accessway == 4 ? 2 :
                accessway == 5 ? 3 :
                accessway == 6 ? 5 :
                accessway == 7 ? 6 :
                accessway == 8 ? 7 :
                accessway == 9 ? 8 :
                accessway == 10 ? 9 :
                accessway == 11 ? 10 :
                accessway == 12 ? 11 :
                accessway == 13 ? 12 :

                4;
        }
        /// <summary>
        /// 判断开发者、排错模式开关
        /// </summary>
        /// <returns></returns>
        public static bool DevToolsEnabled()
        {
            // This returns true only when Config.AccountID equals one of the two fixed ids; every
            // other account gets false.
            return Config.AccountID == 100162 || Config.AccountID == 112244;
        }
    }
}
