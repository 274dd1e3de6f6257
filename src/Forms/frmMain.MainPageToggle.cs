/*
 * Part of the main form that opens the client's other windows through FormHelper, queues slow
 * initialisation and refresh work with Action.BeginInvoke so the calling thread returns at once,
 * and handles load, activation, resize and toggle-button events. It also builds a visitor's mobile
 * profile for a JSON payload. The profile is read from a settings cache first and otherwise
 * fetched from a WeChat or mini-program endpoint, then written back to that cache so later calls
 * can skip the request.
 */
using System;
using System.Media;
using System.Runtime.InteropServices;
using System.Threading;
using System.Windows.Forms;
using Newtonsoft.Json;
using Newtonsoft.Json.Linq;
using Net.HtmlUI;
using WCClient.Code;
using WCClient.Code.Common;
using WCClient.Code.Models;

namespace WCClient.Forms
{
    /// <summary>
    /// 转接页面
    /// </summary>
    public partial class frmMain : Formium
    {
        /// <summary>
        /// 加入黑名单
        /// </summary>
        /// <param name="visitorid"></param>
        /// <param name="expirekind"></param>
        public void EditVisitorBlack(string visitorid, int expirekind = 1)
        {
            try
            {
                // The session cache key is built as corpid_visitorid_SessionItem; if no session is
                // cached for this visitor, nothing is queued and the method just returns.
                var session = WCClient.Code.SessionCacheManager.GetCacheModel<WCClient.Code.Models.SessionItem>(WCClient.Code.AppGlobal.CurrentCorpid + "_" + visitorid + "_SessionItem", "");
                if (session == null)
                    return;
                // The blacklist update runs on a thread-pool thread, so the surrounding catch only
                // covers the cache lookup and the queuing, not the work inside the delegate.
                new Action(() =>
                {
                    EditInteractiveBlackItem(visitorid, expirekind, true);
                }).BeginInvoke(null, null);
            }
            catch (Exception error)
            {
                ClassLogHelper.CallWriteTxtLogExtParam("加入黑名单" + error.ToString());
            }
        }

        /// <summary>
        /// 打开设置页
        /// </summary>
        public void ShowSetting()
        {
            FormHelper.OpenForm<frmSetting>();
        }

        /// <summary>
        /// 打开客服消息页
        /// </summary>
        public void ShowLeaveMessage()
        {
            FormHelper.OpenForm<frmLeaveMessage>();
        }
        /// <summary>
        /// 打开使用帮助
        /// </summary>
        public void ShowHelp()
        {
            FormHelper.OpenForm<frmHelp>();
        }

        /// <summary>
        /// 打开个人设置页
        /// </summary>
        public void ShowPersonalSetting()
        {
            // Unlike the OpenForm calls, this passes the main form as owner.
            FormHelper.OpenOwnedForm<frmPersonalSetting>(this);
        }


        /// <summary>
        /// 打开关于设置页
        /// </summary>
        public void ShowAbout()
        {
            FormHelper.OpenOwnedForm<frmAbout>(this);
        }


        /// <summary>
        /// 打开CRM
        /// </summary>
        public void ShowCRM()
        {
            FormHelper.OpenForm<frmSCRM>();
        }
        /// <summary>
        /// 打开报表
        /// </summary>
        public void ShowReport()
        {
            FormHelper.OpenForm<frmReport>();
        }


        /// <summary>
        /// 打开历史聊天记录
        /// </summary>
        public void ShowHistory()
        {
            FormHelper.OpenForm<frmHistory>();
        }
        /// <summary>
        /// 打开工单
        /// </summary>
        public void ShowWorkOrder(long id = 0)
        {
            try
            {
                // Scans FormHelper.formHistory for a form whose Name is "frmWorkOrder" and reuses
                // the first match instead of creating a second work order window.
                frmWorkOrder workorderForm = null;
                bool is_exit_form = false;
                for (int i = 0; i < FormHelper.formHistory.Count; i++)
                {
                    if (FormHelper.formHistory[i].Name == "frmWorkOrder")
                    {
                        workorderForm = FormHelper.formHistory[i] as frmWorkOrder;
                        is_exit_form = true;
                        break;
                    }
                }
                if (is_exit_form)
                {
                    // The existing window is restored from a minimized state, shown, brought to
                    // the front and only then told which work order id to go to; id 0 is the
                    // default when none is given.
                    workorderForm.WindowState = FormWindowState.Normal;
                    workorderForm.Show();
                    workorderForm.Activate();
                    workorderForm.OpenFormRedirectWorkOrderMsg(id);
                }
                else
                {
                    // A new window receives the id through Selected before AddForm takes it, so
                    // the id is already set when FormHelper handles it.
                    workorderForm = new frmWorkOrder();
                    workorderForm.Selected = id;
                    FormHelper.AddForm(workorderForm);
                }
            }
            catch (Exception error)
            {
                ClassLogHelper.CallWriteTxtLogExtParam("显示工单窗体错误信息:" + error.ToString());
            }
        }


        /// <summary>
        /// 打开互动页
        /// </summary>
        public void ShowInteractive()
        {
            FormHelper.OpenForm<frmInteractive>();
        }

        /// <summary>
        /// 打开云任务
        /// </summary>
        public void ShowCloudTask()
        {
            FormHelper.OpenForm<frmCloudTask>();
        }


        /// <summary>
        /// 打开首次使用引导
        /// </summary>
        public void ShowGuide()
        {
            // Bypasses FormHelper, so each call creates a new guide window.
            new frmGuidePage().Show();
        }


        /// <summary>
        /// 打开最近联系人
        /// </summary>
        public void ShowRecentChat()
        {
            FormHelper.OpenForm<frmRecentChat>();
        }
        /// <summary>
        /// 打开联系人
        /// </summary>
        public void ShowContacts()
        {
            FormHelper.OpenForm<frmContacts>();
        }

        /// <summary>
        /// 新消息提示页
        /// </summary>
        public void ShowNews()
        {
            FormHelper.OpenForm<frmNews>();
        }
        /// <summary>
        /// 打开营销任务
        /// </summary>
        public void ShowMarketTasks()
        {
            FormHelper.OpenForm<frmMarketing>();
        }
        /// <summary>
        /// 初始化聊天区域
        /// </summary>
        public void InitDialogue()
        {
            // Like InitRightTabContent below, this queues the invoker on the thread pool and
            // returns immediately.
            new Action(InitDialogueInvoker).BeginInvoke(null, null);
        }

        /// <summary>
        /// 初始化右侧Tab内容
        /// </summary>
        public void InitRightTabContent()
        {
            new Action(InitRightTabContentInvoker).BeginInvoke(null, null);
        }

    /// <summary>
    /// 更新工单信息数据
    /// </summary>
    public void UpdateWorkOrders(string visitorid)
    {
        try
        {
            // Only the visitor currently selected in AppGlobal is refreshed; a null or empty id,
            // or any other visitor, is ignored.
            if (string.IsNullOrEmpty(visitorid) || visitorid != AppGlobal.CurrentSelected)
            {
                return;
            }
            new Action(() => UpdateWorkOrdersInvoker(visitorid)).BeginInvoke(null, null);
        }
        catch (Exception error)
        {
            ClassLogHelper.CallWriteTxtLogExtParam(SystemResource.UpdateWorkOrders + error.ToString());
        }
    }


        private void frmMain_Load(object sender, EventArgs e)
        {
            try
            {
                // Both calls only queue work, so the form finishes loading without waiting for
                // either; the splash has its own delay before it appears.
                InitMainPage();
                ShowSplashAsync();
            }
            catch (Exception error)
            {
                ClassLogHelper.CallWriteTxtLogExtParam("窗体加载错误:" + error.ToString());
            }
        }

        /// <summary>
        /// 初始化主页面
        /// </summary>
        private void InitMainPage()
        {
            new Action(InitMainPageInvoker).BeginInvoke(null, null);
        }

        /// <summary>
        /// 显示启动画面
        /// </summary>
        private void ShowSplashAsync()
        {
            new Action(() =>
            {
                // The one-second pause runs on the pool thread, so it does not block the UI while
                // the main page initialisation is queued.
                Thread.Sleep(1000);
                ShowFormSplash();
            }).BeginInvoke(null, null);
        }

        /// <summary>
        /// 切换按钮状态
        /// </summary>
        /// <param name="sender"></param>
        /// <param name="e"></param>
        private void BtnToggle_Click(object sender, EventArgs e)
        {
            try
            {
                // While the toggle is locked, clicks leave the state and image unchanged.
                if (!IsToggleLocked())
                {
                    // The Tag holds the toggle state: 1 is off and 2 is on. A null Tag converts to
                    // 0, so it and negative values do nothing. For example, Tag 1 becomes 2 and
                    // shows ToggleOnImage, while Tag 2 or any value above 1 becomes 1 and shows
                    // ToggleOffImage.
                    int state = Convert.ToInt32(btnToggle.Tag);
                    if (state > 0)
                    {
                        if (state == 1)
                        {
                            btnToggle.Image = ToggleOnImage;
                            btnToggle.Tag = 2;
                        }
                        else
                        {
                            btnToggle.Tag = 1;
                            btnToggle.Image = ToggleOffImage;
                        }
                    }
                }
            }
            catch (Exception error)
            {
                ClassLogHelper.CallWriteTxtLogExtParam("切换按钮错误:" + error.ToString());
            }
        }

        private void frmMain_Deactivate(object sender, EventArgs e)
        {
            SetActiveState(false);
        }

        private void frmMain_Activated(object sender, EventArgs e)
        {
            try
            {
                // An Activated event on a hidden form does not mark the form active.
                if (this.Visible)
                {
                    SetActiveState(true);
                }
            }
            catch (Exception error)
            {
                ClassLogHelper.CallWriteTxtLogExtParam("窗体激活错误:" + error.ToString());
            }
        }

        /// <summary>
        /// 获取手机端会话
        /// </summary>
        /// <param name="item"></param>
        /// <param name="data"></param>
        private void GetMobileSession(SessionItem item, ref JObject data)
        {
            UserTag cache_visitor = null;
            // mobile_info is cleared first, so every early return below leaves it null unless the
            // cache or the remote call supplies data.
            data["mobile_info"] = null;
            // The user tag cache key is corpid_visitorid_UserTag.
            cache_visitor = SettingCacheManager.GetCacheModel<UserTag>(AppGlobal.CurrentCorpid + "_" + item.visitorid + "_UserTag", "");
            if (cache_visitor != null)
            {
                // The cached profile is stored as a JSON string; it is parsed back and turned into
                // a JToken, and a null string gives a null token.
                object cached_info = cache_visitor.mobile_info == null ? null : JsonConvert.DeserializeObject(cache_visitor.mobile_info);
                data["mobile_info"] = cached_info == null ? null : JToken.FromObject(cached_info);
                // Any cache hit, even one with no mobile_info, ends here without a remote request.
                return;
            }
            // Only UserBasic values 3 and 4 are looked up remotely: 3 uses the wx endpoint and 4
            // the wxapp endpoint.
            if (item.UserBasic != 3 && item.UserBasic != 4)
            {
                return;
            }
            string result = string.Empty;
            // Without an access token no request is made and mobile_info stays null.
            TokenItem token = SettingCacheManager.GetMPAccessToken(true);
            if (token == null)
            {
                return;
            }
            JObject json = new JObject();
            json.Add("access_token", token.access_token.ToString());
            json.Add("visitorid", item.visitorid);
            if (item.UserBasic == 3)
            {
                result = SynchCommonData.WeChat_Token_HttpRequest("wx/visitor_userinfo", json, "");
            }
            else if (item.UserBasic == 4)
            {
                result = SynchCommonData.WeChatProgramClientHttpRequest("wxapp/visitor_userinfo", json, "");
            }
            // An empty response from either endpoint leaves mobile_info null.
            if (result == "")
            {
                return;
            }
            JObject res = JsonConvert.DeserializeObject(result) as JObject;
            if (res == null)
            {
                return;
            }
            // is_error is cast straight to bool. An errcode of -977 sends the user back to login;
            // every error leaves mobile_info null and caches nothing.
            if ((bool)res["is_error"])
            {
                if (res["errcode"].ToString() == "-977")
                {
                    FormHelper.RedirectLogin();
                }
                return;
            }
            cache_visitor = new UserTag();
            cache_visitor.visitorid = item.visitorid;
            // The data node is serialized with Consts.DateTimeConverter into the cached string,
            // which the cache branch above parses on later calls.
            cache_visitor.mobile_info = JsonConvert.SerializeObject(res["data"], Formatting.None, new JsonConverter[] { Consts.DateTimeConverter });
            SettingCacheManager.AddCacheModel<UserTag>(cache_visitor);
            data["mobile_info"] = res["data"] == null ? null : JToken.FromObject(res["data"]);
        }

        private void frmMain_SizeChanged(object sender, EventArgs e)
        {
            if (this.WindowState != FormWindowState.Minimized)
            {
                // Only non-minimized states are remembered, so after Maximized then Minimized,
                // lastWindowState still holds Maximized.
                lastWindowState = this.WindowState;
            }
        }

        protected override void Dispose(bool disposing)
        {
            // components is released only on explicit disposal, not from a finalizer, before the
            // base class disposes its own resources.
            if (disposing && components != null)
            {
                components.Dispose();
            }
            base.Dispose(disposing);
        }
    }
}
