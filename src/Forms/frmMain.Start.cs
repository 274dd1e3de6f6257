using Chromium.WebBrowser;
using System;
using System.Collections.Generic;
using System.Drawing;
using System.Windows.Forms;
using Net.HtmlUI;
using Newtonsoft.Json;
using WCClient.Code;
using WCClient.Code.Common;
using WCClient.Code.JSObjects;
using WCClient.Code.Models;
using WCClient.Code.WeiXin;
using WCClient.Code.WeiXin.Models;
using WCClient.Code.WeiXin.Services;
using WCClient.Properties;

namespace WCClient.Forms
{
    /// <summary>
    /// 主窗体的启动：构造、登录、注册页面对象、加载主页面，以及启动和退出用到的字段
    /// </summary>
    public partial class frmMain : Formium
    {
        /// <summary>
        /// 系统关闭中(登录取消或退出时为 true)，Program.Main 据此不再运行主窗体
        /// </summary>
        public bool SysShutDown;

        /// <summary>
        /// 会话、消息、轨迹的定时同步
        /// </summary>
        private SynchData synchData;

        /// <summary>
        /// 最小化前的窗口状态，还原主窗口时用
        /// </summary>
        private FormWindowState lastWindowState = FormWindowState.Maximized;

        /// <summary>
        /// 退出询问框(已打开时只激活)
        /// </summary>
        private frmConfirmBox confirmBox;

        public frmMain()
        {
            InitializeComponent();

            this.Chromium.LifeSpanHandler.OnBeforePopup += CfxBrowser1_BeforePopup;

            this.RequestHandler.OnBeforeResourceLoad += CfxBrowser1_BeforeResourceLoad;

            // 加载页面完成
            this.LoadHandler.OnLoadEnd += CfxBrowser1_LoadEnd;

            // 登录取消时不再打开主窗体
            if (!CheckLogin())
            {
                SysShutDown = true;
                return;
            }

            // JSObject设置成全局对象
            this.GlobalObject.Add("jsMainTopObject", new JsMainTopObject(this));
            this.GlobalObject.Add("jsMainDialogueObject", new JsMainDialogueObject(this));
            this.GlobalObject.Add("jsMainObject", new JsMainObject(this));
            this.GlobalObject.Add("jsMainRightObject", new JsMainRightObject(this));
            this.GlobalObject.Add("jsMainLeftObject", new JsMainLeftObject(this));

            LoadMainPage();
        }

        /// <summary>
        /// 当前会话的平台(Send 按 会话ID-平台 取缓存会话)
        /// </summary>
        private int platformId;

        /// <summary>
        /// 加载主页面(frmMain.MainPageLoad.cs 的同名方法：该文件其余成员属于另一版本，不编译)
        /// </summary>
        private void LoadMainPage()
        {
            LoadUrl(string.Concat(StringResources.StringTable.GetString(18936), Application.StartupPath, StringResources.StringTable.GetString(7868)));
        }

        /// <summary>
        /// 资源文本(设计器和各部分共用的查找)
        /// </summary>
        internal static string GetLocalizedString(int id)
        {
            return ResourceLookup.StringTable.kfkltptokUF(id);
        }

        /// <summary>
        /// 打开开发者工具
        /// </summary>
        public void ShowDevTools(IntPtr? parent = null)
        {
            this.Chromium.ShowDevTools(parent);
        }

        /// <summary>
        /// 调用页面函数，参数序列化为 JSON
        /// </summary>
        private void InvokeScript(string function, object args)
        {
            this.ExecuteJavascript(function + "(" + JsonConvert.SerializeObject(args) + ")");
        }

        /// <summary>
        /// 退出登录：关闭客户端后通知服务器，结果由 Logout(string) 处理并退出程序
        /// </summary>
        public void Logout()
        {
            ShutDown();
            new Action(QuitAccount).BeginInvoke(null, null);
        }

        /// <summary>
        /// 退出程序
        /// </summary>
        public void Exit()
        {
            try
            {
                Application.Exit();
            }
            catch (Exception ex)
            {
                LogHelper.Log("退出异常：" + ex.ToString());
            }
        }

        /// <summary>
        /// 账号退出：通知服务器本账号退出
        /// </summary>
        private void QuitAccount()
        {
            try
            {
                Dictionary<string, string> parameters = new Dictionary<string, string>();
                string url = Config.ServerURL + "Quit/" + Config.AccountID.ToString() + "/" + DateTime.Now.Ticks.ToString();
                string ret = RequestCommon.HttpGetData(url, "账号退出", parameters);

                if (!IsHandleCreated || IsDisposed)
                {
                    return;
                }
                Logout(ret);
            }
            catch (Exception ex)
            {
                LogHelper.Log("账号退出异常：" + ex.ToString());
            }
        }

        /// <summary>
        /// 释放托盘图标，窗体关闭时不再拦截
        /// </summary>
        private void ReleaseTrayIcon()
        {
            try
            {
                timer1.Stop();
                timer2.Stop();
                notifyIcon.Visible = false;
                notifyIcon.Dispose();
            }
            catch (Exception ex)
            {
                LogHelper.Log("释放资源异常：" + ex.ToString());
            }
        }

        /// <summary>
        /// 托盘图标的闪烁状态(0/null 不闪烁，1、2 交替)
        /// </summary>
        private static void SetNotifyIconTag(NotifyIcon icon, object tag)
        {
            icon.Tag = tag;
        }

        /// <summary>
        /// 托盘闪烁时与状态图标交替显示的图标(离线的灰色图标)
        /// </summary>
        private Icon GetFlashIcon()
        {
            return Resources.IconOffline;
        }

        /// <summary>
        /// 托盘闪烁时还原的当前状态图标
        /// </summary>
        private Icon GetStatusIcon()
        {
            switch ((EnumOperatorStatus)Config.LoginStatus)
            {
                case EnumOperatorStatus.busy:
                    return Resources.IconBusy;
                case EnumOperatorStatus.leave:
                    return Resources.IconLeave;
                case EnumOperatorStatus.offline:
                    return Resources.IconOffline;
                case EnumOperatorStatus.hide:
                    return Resources.IconHide;
                default:
                    return Resources.IconOnline;
            }
        }

        /// <summary>
        /// 窗体图标
        /// </summary>
        private void InitControls()
        {
            this.Icon = AppInfo.GetIcon();
        }

        /// <summary>
        /// 托盘菜单的状态项文字
        /// </summary>
        private void InitNotifyMenu()
        {
            this.mOnline.Text = Resources.MenuOnline;
            this.mLeave.Text = Resources.MenuLeave;
            this.mBusy.Text = Resources.MenuBusy;
            this.mHide.Text = Resources.MenuHide;
        }

        /// <summary>
        /// 重新读取当前客服的个人设置
        /// </summary>
        private void LoadUserSetting()
        {
            Config.UserSetting = Config.SettingManage.GetSettingItem();
        }

        /// <summary>
        /// 检查更新：服务器版本(登录时取得)高于本地版本时在托盘提示更新地址
        /// </summary>
        private void CheckUpdate()
        {
            try
            {
                if (Config.ServerVersion > AppInfo.Version && !string.IsNullOrEmpty(Config.UpdateURL))
                {
                    if (!IsHandleCreated || IsDisposed)
                    {
                        return;
                    }
                    this.BeginInvoke(new Action(() =>
                    {
                        notifyIcon.ShowBalloonTip(3000, Resources.AppName, Config.UpdateURL, ToolTipIcon.Info);
                    }));
                }
            }
            catch (Exception ex)
            {
                LogHelper.Log("检查更新异常：" + ex.ToString());
            }
        }

        /// <summary>
        /// 同步完成：刷新托盘状态
        /// </summary>
        private void OnSynchDataCompleted()
        {
            if (!IsHandleCreated || IsDisposed)
            {
                return;
            }
            this.BeginInvoke(new Action(RefreshOperatorStatus));
        }

        /// <summary>
        /// 同步到新消息：窗口不在前台时托盘闪烁(FlashNotifyIcon 按 Tag 闪烁)
        /// </summary>
        private void OnSynchChatCompleted()
        {
            if (!IsHandleCreated || IsDisposed)
            {
                return;
            }
            this.BeginInvoke(new Action(() =>
            {
                if (!IsBrowsing)
                {
                    SetNotifyIconTag(notifyIcon, 1);
                }
            }));
        }

        /// <summary>
        /// 关闭高亮显示：停止托盘闪烁
        /// </summary>
        private void HideHighLight()
        {
            SetNotifyIconTag(notifyIcon, null);
        }

        /// <summary>
        /// 以脚本调用页面函数，参数为 JSON 文本
        /// </summary>
        private void AsynCallJavascript(string function, string json)
        {
            if (!IsHandleCreated || IsDisposed)
            {
                return;
            }
            this.BeginInvoke(new Action(() =>
            {
                this.ExecuteJavascript(function + "(" + json + ")");
            }));
        }

        /// <summary>
        /// 把 JSON 文本包成 {"data":...} 对象文本
        /// </summary>
        private static string WrapJsonObject(string json)
        {
            return "{\"data\":" + json + "}";
        }

        /// <summary>
        /// 把会话记录转给页面
        /// </summary>
        private void ForwardHistoryToWeb(string json)
        {
            this.ExecuteJavascript("ForwardHistoryToWeb(" + json + ")");
        }

        /// <summary>
        /// 释放页面资源：清除 CfxBrowser1_BeforeResourceLoad 缓存的图片、文件资源
        /// </summary>
        private void ReleaseResources()
        {
            this.Chromium.WebResources.Clear();
        }

        #region 个人微信(TelsaRen)事件

        /// <summary>
        /// 个人微信登录失败
        /// </summary>
        private void OnTelsaRenLoginFail(string error)
        {
            LogHelper.Log("TelsaRen 登录失败：" + error);
        }

        /// <summary>
        /// 个人微信登录成功
        /// </summary>
        private void OnTelsaRenLoginSuccess()
        {
        }

        /// <summary>
        /// 个人微信通讯录更新
        /// </summary>
        private void OnTelsaRenContactUpdate()
        {
        }

        /// <summary>
        /// 个人微信退出登录
        /// </summary>
        private void OnTelsaRenLogout(string reason)
        {
            LogHelper.Log("TelsaRen 退出：" + reason);
        }

        /// <summary>
        /// 个人微信消息已发出
        /// </summary>
        private void OnTelsaRenMsgSent(WXMsg msg, string uin)
        {
        }

        /// <summary>
        /// 收到个人微信消息：窗口不在前台时托盘闪烁
        /// </summary>
        private void OnTelsaRenMsgRecved(WXMsg msg, string uin)
        {
            OnSynchChatCompleted();
        }

        /// <summary>
        /// 个人微信消息发送结果
        /// </summary>
        private void OnTelsaRenMsgSentResult(WXMsg msg, int status, string uin)
        {
        }

        /// <summary>
        /// 个人微信有新消息同步
        /// </summary>
        private void OnTelsaRenWXSync()
        {
        }

        /// <summary>
        /// 个人微信会话列表更新
        /// </summary>
        private void OnTelsaRenChatListUpdate()
        {
        }

        /// <summary>
        /// 个人微信掉线
        /// </summary>
        private void OnTelsaRenWXOffline(string error)
        {
            LogHelper.Log("TelsaRen 掉线：" + error);
        }

        /// <summary>
        /// 个人微信群聊内容更新
        /// </summary>
        private void OnTelsaRenChatUpdate()
        {
        }

        #endregion

        /// <summary>
        /// 截屏热键：注销原来的，unregister 为 false 时按设置 ScreenShortCut("修饰键|键")重新注册(设置修改后也调用此处)。
        /// 热键消息由 WndProc 打开截图窗体(frmMain.ScreenShot.cs)
        /// </summary>
        public void HotKeyScreenShot_Reg(bool unregister)
        {
            WinAPI.UnregisterHotKey(this, ScreenShotHotKeyId);
            if (!unregister)
            {
                RegisterScreenShotHotKey(Config.UserSetting.ScreenShortCut);
            }
        }

        /// <summary>
        /// 翻译完成：把译文交给页面
        /// </summary>
        private void ShowTranslateResult(MessageItem msg)
        {
            this.ExecuteJavascript("app.showTranslateResult(" + JsonConvert.SerializeObject(new { msgid = msg.msgid, content = msg.content }) + ")");
        }

        /// <summary>
        /// 退出前保存会话列表和消息缓存：两者只在内存中(SessionCacheManager、MessageCacheManager)，下次登录由同步重新取得，无需保存
        /// </summary>
        private void SaveSessionsAndMsgs()
        {
        }

        /// <summary>
        /// 页面元素操作
        /// </summary>
        private PageElement PageElements()
        {
            return new PageElement(this);
        }

        /// <summary>
        /// 页面元素操作：按选择器给元素加样式类
        /// </summary>
        private sealed class PageElement
        {
            private readonly frmMain owner;

            internal PageElement(frmMain owner)
            {
                this.owner = owner;
            }

            internal void Update(string className, string selector)
            {
                owner.ExecuteJavascript("document.querySelectorAll(" + JsonConvert.ToString(selector) + ").forEach(function(e){e.classList.add(" + JsonConvert.ToString(className) + ");})");
            }
        }

        /// <summary>
        /// 当前聊天的信息(选中项和聊天状态)交给页面
        /// </summary>
        private void SendSelectedChatDetails()
        {
            try
            {
                Newtonsoft.Json.Linq.JObject data = new Newtonsoft.Json.Linq.JObject();
                data["selected"] = AppGlobal.CurrentSelected;
                data["chatstate"] = (int)AppGlobal.CurrentSelectedKind;
                if (this.IsDisposed || this.Disposing) return;
                this.BeginInvoke(new Action(() =>
                {
                    this.ExecuteJavascript("app.onReceiveCurrentChatInfo(" + JsonConvert.SerializeObject(data) + ")");
                }));
            }
            catch (Exception ex)
            {
                LogHelper.Log("GetCompanyStateList_Error:" + ex.ToString());
            }
        }

        /// <summary>
        /// 当前选中项的工单信息交给页面
        /// </summary>
        private void SendSelectionDetailsWithWorkOrders()
        {
            try
            {
                Newtonsoft.Json.Linq.JObject data = new Newtonsoft.Json.Linq.JObject();
                data["selected"] = AppGlobal.CurrentSelected;
                data["chatstate"] = (int)AppGlobal.CurrentSelectedKind;
                if (this.IsDisposed || this.Disposing) return;
                this.BeginInvoke(new Action(() =>
                {
                    this.ExecuteJavascript("app.onReceiveCurrentWorkOrderInfo(" + JsonConvert.SerializeObject(data) + ")");
                }));
            }
            catch (Exception ex)
            {
                LogHelper.Log("GetCompanyWorkOrderList_Error:" + ex.ToString());
            }
        }

        /// <summary>
        /// 工单更新：当前选中访客的工单重新交给页面
        /// </summary>
        private sealed class WorkOrderContext
        {
            internal string visitorid;

            internal frmMain Owner;

            internal void LoadWorkOrders()
            {
                Owner.SendSelectionDetailsWithWorkOrders();
            }
        }

        /// <summary>
        /// 清除超时会话：缓存超过 6000 个会话或 Balance 为 1 时，按会话超时设置清除
        /// </summary>
        private void MonitorSessionTimeouts()
        {
            try
            {
                //查看session是否超时
                int iTimeout = Settings.Default.SessionTimeout < 15 ? 30 : Settings.Default.SessionTimeout;

                if (SessionCacheManager.GetCacheCount<SessionItem>("") > 6000)
                {
                    iTimeout = 30;
                }
                else if (Settings.Default.Balance != 1)
                {
                    return;
                }

                DateTime now = new DateTime(SynchData.ServerTicks);
                if (now == DateTime.MinValue) return;

                SessionCacheManager.ClearTimeoutSessions(now.AddMinutes(0 - iTimeout));
            }
            catch (Exception ex)
            {
                LogHelper.Log("ClearTimeOutSessions_Error:" + ex.ToString());
            }
        }

        /// <summary>
        /// 窗体加载时排队的缓存动作
        /// </summary>
        private static class ActionCache
        {
            internal static class DialogueHandlers
            {
                internal static void HandleCachedDialogue()
                {
                }
            }
        }

        /// <summary>
        /// 下载消息图片到图片缓存目录，并替换页面里的加载中图片
        /// </summary>
        private void DownloadMsgImage(string url, string uin, string msgid, string extension)
        {
            try
            {
                ChatService service = GlobalService.GetService(uin) as ChatService;
                if (service == null) return;
                string name = msgid + Resource.cstr112 + extension;
                if (WeiXinApp.SaveMsgImage(service.GetMsgImg(msgid, false), name))
                {
                    ReplaceWebResource(url, Chromium.LoadFileResource(System.IO.Path.Combine(Config.CacheImageDir, name)));
                }
            }
            catch (Exception ex)
            {
                LogHelper.Log("DownloadMsgImage:" + ex.ToString());
            }
        }

        /// <summary>
        /// 下载联系人头像，替换页面里的默认头像
        /// </summary>
        private void DownloadHeadImage(string url, string uin, string username)
        {
            try
            {
                ChatService service = GlobalService.GetService(uin) as ChatService;
                Image img = service == null ? null : service.GetIcon(username);
                if (img != null)
                {
                    ReplaceWebResource(url, Chromium.CreateResource(img, Resource.cstr121));
                }
            }
            catch (Exception ex)
            {
                LogHelper.Log("DownloadHeadImage:" + ex.ToString());
            }
        }

        /// <summary>
        /// 下载群头像，替换页面里的默认头像
        /// </summary>
        private void DownloadRoomHeadImage(string url, string uin, string username)
        {
            try
            {
                ChatService service = GlobalService.GetService(uin) as ChatService;
                Image img = service == null ? null : service.GetHeadImg(username);
                if (img != null)
                {
                    ReplaceWebResource(url, Chromium.CreateResource(img, Resource.cstr121));
                }
            }
            catch (Exception ex)
            {
                LogHelper.Log("DownloadRoomHeadImage:" + ex.ToString());
            }
        }

        /// <summary>
        /// 替换以 url 开头的已缓存页面资源(在界面线程)
        /// </summary>
        private void ReplaceWebResource(string url, WebResource resource)
        {
            if (resource == null || !IsHandleCreated || IsDisposed) return;
            this.BeginInvoke(new Action(() =>
            {
                foreach (string key in new List<string>(Chromium.WebResources.Keys))
                {
                    if (key.StartsWith(url))
                    {
                        Chromium.WebResources[key] = resource;
                    }
                }
            }));
        }

        /// <summary>
        /// 访客拉黑的参数：访客、过期类型和主窗体
        /// </summary>
        private sealed class VisitorBlockFlags
        {
            internal string visitorid;

            internal int expirekind;

            internal frmMain Owner;
        }

        private sealed partial class BlockStatusPoller
        {
            internal VisitorBlockFlags Flags;
        }

        private sealed partial class RemoveVisitorBlackSession
        {
            internal VisitorBlockFlags Flags;
        }
    }
}
