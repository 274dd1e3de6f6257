/*
 * Implements the main window's script-callable entry points and several navigation, switch and
 * window-state handlers. Most public methods either open a secondary window through FormHelper or
 * hand work to a delegate started with BeginInvoke, so the calling script gets control back before
 * that work finishes. EditVisitorBlack, UpdateWorkOrders and LoadUserTags all start from a visitor
 * ID and read or write the session and setting caches. LoadUserTags fills a JObject, preferring
 * cached tags and falling back to a WeChat request for two channel types. The resize and restore
 * handlers record the last non-minimized window state and switch the maximized layout on or off.
 */
using System;
using System.ComponentModel;
using System.Linq;
using System.Runtime.CompilerServices;
using System.Threading.Tasks;
using System.Windows.Forms;
using System.Xml;
using WCClient.Code;
using WCClient.Code.Common;
using WCClient.Code.Delegates;
using WCClient.Code.Enums;
using WCClient.Code.ExternalModels;
using WCClient.Code.Models;
using WCClient.Code.RequestCommands;
using WCClient.Controls;
using ICSharpCode.SharpZipLib.Zip;
using Net.HtmlUI;
using Newtonsoft.Json;
using Newtonsoft.Json.Linq;
using NPOI.HSSF.UserModel;
using NPOI.SS.UserModel;
using Newtonsoft.Json.Converters;
using ThoughtWorks.QRCode.Codec;
using System.Web;
using System.Data.SQLite;

namespace WCClient.Forms
{
    /// <summary>
    /// 主界面
    /// </summary>
    public partial class frmMain : Formium
    {
        #region JS调用API

        /// <summary>
        /// Blacklists the visitor's cached session with the given expire kind, persists the change
        /// in the background and ends the dialogue; expirekind defaults to 1.
        /// </summary>
        [MethodImpl(MethodImplOptions.NoInlining)]
        public void EditVisitorBlack(string visitorid, int expirekind = 1)
        {
            try
            {
                //编辑黑名单
                SessionItem session = SessionCacheManager.GetCacheModel<SessionItem>(string.Format(SessionCacheKey.Session, visitorid), "");
                // With no cached session there is nothing to blacklist, so no database or cache
                // write happens.
                if (session == null)
                {
                    return;
                }

                // The try block only covers the cache lookup and starting this delegate; the body
                // runs on a pool thread after the method has returned.
                new Action(() =>
                {
                    session.Black = 1;
                    session.Expirekind = expirekind;

                    // Black and Expirekind are set before the task starts so both the SQL update
                    // and the cache update see them; DoExit follows at once and may run before or
                    // while the task persists.
                    Task.Factory.StartNew(() =>
                    {
                        if (session != null)
                        {
                            // The database is written first and the cache second, so the cache is
                            // only refreshed after the store call returns.
                            DataAccess.UpdateSessionToBlack(session);//更新SQL
                            SessionCacheManager.AddOrUpdateCacheModel(session);//更新缓存
                        }
                    });

                    //退出当前对话
                    session.DoExit();
                }).BeginInvoke(null, null);
            }
            catch (Exception ex)
            {
                LogService.DoLog(string.Format(Languages.Language.ExceptionInfo_EditVisitorBlack_Failure, ex.ToString()));
            }
        }

        [MethodImpl(MethodImplOptions.NoInlining)]
        public void ShowSetting()
        {
            FormHelper.OpenForm<frmSetting>();
        }

        [MethodImpl(MethodImplOptions.NoInlining)]
        public void ShowLeaveMessage()
        {
            FormHelper.OpenForm<frmLeaveMessage>();
        }

        [MethodImpl(MethodImplOptions.NoInlining)]
        public void ShowHelp()
        {
            FormHelper.OpenForm<frmHelp>();
        }

        [MethodImpl(MethodImplOptions.NoInlining)]
        public void ShowPersonalSetting()
        {
            // Passes this main window in, unlike the OpenForm calls around it.
            FormHelper.OpenOwnedForm<frmPersonalSetting>(this);
        }

        [MethodImpl(MethodImplOptions.NoInlining)]
        public void ShowAbout()
        {
            FormHelper.OpenOwnedForm<frmAbout>(this);
        }

        [MethodImpl(MethodImplOptions.NoInlining)]
        public void ShowCRM()
        {
            FormHelper.OpenForm<frmSCRM>();
        }

        [MethodImpl(MethodImplOptions.NoInlining)]
        public void ShowReport()
        {
            FormHelper.OpenForm<frmReport>();
        }

        [MethodImpl(MethodImplOptions.NoInlining)]
        public void ShowHistory()
        {
            FormHelper.OpenForm<frmHistory>();
        }

        /// <summary>
        /// Reuses an open work order window when one exists, restoring, showing and focusing it,
        /// and otherwise creates one; either way Selected is set to id, which defaults to 0.
        /// </summary>
        [MethodImpl(MethodImplOptions.NoInlining)]
        public void ShowWorkOrder(long id = 0)
        {
            try
            {
                frmWorkOrder dialog = null;

                // Windows are matched by a culture-sensitive, case-sensitive comparison of their
                // Text with the localized WorkOrderTitle, and the first match wins.
                for (int i = 0; i < FormiumManager.Instance.Formiums.Count(); i++)
                {
                    if (string.Compare(FormiumManager.Instance.Formiums.ToArray()[i].Text, Languages.Language.WorkOrderTitle) == 0)
                    {
                        dialog = FormiumManager.Instance.Formiums.ToArray()[i] as frmWorkOrder;
                        dialog.WindowState = FormWindowState.Normal;
                        dialog.Show();
                        dialog.Activate();
                        dialog.Selected = id;

                        return;
                    }
                }

                if (dialog == null)
                {
                    dialog = new frmWorkOrder();
                }

                // Selected is assigned before Show; for example ShowWorkOrder(42) with no matching
                // window creates a frmWorkOrder, sets Selected to 42, then shows it.
                dialog.Selected = id;

                dialog.Show();
            }
            catch (Exception ex)
            {
                LogService.DoLog(string.Format(Languages.Language.ExceptionInfo_ShowWorkOrder_Failure, ex.ToString()));
            }
        }

        /// <summary>
        /// 智能回复
        /// </summary>
        [MethodImpl(MethodImplOptions.NoInlining)]
        public void ShowInteractive()
        {
            FormHelper.OpenForm<frmInteractive>();
        }

        /// <summary>
        /// 云任务
        /// </summary>
        [MethodImpl(MethodImplOptions.NoInlining)]
        public void ShowCloudTask()
        {
            FormHelper.OpenForm<frmCloudTask>();
        }

        /// <summary>
        /// 操作指南
        /// </summary>
        [MethodImpl(MethodImplOptions.NoInlining)]
        public void ShowGuide()
        {
            // Each call creates and shows a new guide page rather than going through FormHelper.
            frmGuidePage form = new frmGuidePage();
            form.Show();
        }

        /// <summary>
        /// 最近对话
        /// </summary>
        [MethodImpl(MethodImplOptions.NoInlining)]
        public void ShowRecentChat()
        {
            FormHelper.OpenForm<frmRecentChat>();
        }

        /// <summary>
        /// 通讯录
        /// </summary>
        [MethodImpl(MethodImplOptions.NoInlining)]
        public void ShowContacts()
        {
            FormHelper.OpenForm<frmContacts>();
        }

        /// <summary>
        /// 最新资讯
        /// </summary>
        [MethodImpl(MethodImplOptions.NoInlining)]
        public void ShowNews()
        {
            FormHelper.OpenForm<frmNews>();
        }

        /// <summary>
        /// 营销任务
        /// </summary>
        [MethodImpl(MethodImplOptions.NoInlining)]
        public void ShowMarketTasks()
        {
            FormHelper.OpenForm<frmMarketing>();
        }


        /// <summary>
        /// 初始化对话信息（与访客的对话）
        /// </summary>
        [MethodImpl(MethodImplOptions.NoInlining)]
        public void InitDialogue()
        {
            // Runs _InitDialogue on a pool thread, so this returns before initialization is done.
            new Action(_InitDialogue).BeginInvoke(null, null);
        }

        /// <summary>
        /// 初始化访客的基本信息；
        /// </summary>
        [MethodImpl(MethodImplOptions.NoInlining)]
        public void InitRightTabContent()
        {
            new Action(_InitRightTabContent).BeginInvoke(null, null);
        }


        /// <summary>
        /// 手动刷新客户订单
        /// </summary>
        /// <param name="visitorid">客户ID</param>
        [MethodImpl(MethodImplOptions.NoInlining)]
        public void UpdateWorkOrders(string visitorid)
        {
            // Refreshes only for the visitor currently selected: with "A" selected, a call for
            // "B", or with a null or empty ID, returns without refreshing.
            try
            {
                if (string.IsNullOrEmpty(visitorid))
                {
                    return;
                }

                if (string.Compare(visitorid, AppGlobal.CurrentSelected) != 0)
                {
                    return;
                }

                // The refresh runs on a background delegate, so exceptions from it are not caught
                // by this try block.
                new Action(() => UCVisitorWorkOrderHistoryControl1.RefreshWorkOrders()).BeginInvoke(null, null);
            }
            catch (Exception ex)
            {
                LogService.DoLog(string.Format(Languages.Language.ExceptionInfo_UpdateWorkOrders_Failure, ex.ToString()));
            }
        }

        #endregion


        /// <summary>
        /// 监视RIBBON选项卡变更事件
        /// </summary>
        [MethodImpl(MethodImplOptions.NoInlining)]
        private void navBarControl_SelectedPageChanged(object sender, EventArgs e)
        {
            // Both calls start background delegates, so saving the tab index and reloading message
            // counts may finish in either order.
            try
            {
                ucNav_NavItemChenged();
                LoadMessageCount();
            }
            catch (Exception ex)
            {
                LogService.DoLog(string.Format(Languages.Language.ExceptionInfo_navBarControl_SelectedPageChanged_Failure, ex.ToString()));
            }
        }

        [MethodImpl(MethodImplOptions.NoInlining)]
        private void ucNav_NavItemChenged()
        {
            // Persists the navigation control's selected index as MainSelectedTab in the guide
            // configuration, saving it each time the page changes.
            new Action(() =>
            {
                this.SuspendLayout();
                int selectedIndex = ucNav.SelectedIndex;
                GuideSettingManager.GuideConfigModel.MainSelectedTab = selectedIndex;
                GuideSettingManager.Save();
                this.ResumeLayout();
            }).BeginInvoke(null, null);
        }

        [MethodImpl(MethodImplOptions.NoInlining)]
        private void LoadMessageCount()
        {
            new Action(() => frmMainPresenter.Instance.LoadMessageCount()).BeginInvoke(null, null);
        }

        /// <summary>
        /// The picture's Tag holds the switch state, 1 for off and 2 for on; a click on state 1
        /// shows SwitchOn and sets 2, a click on state 2 shows SwitchOff and sets 1.
        /// </summary>
        [MethodImpl(MethodImplOptions.NoInlining)]
        private void DoSwitchClick(object a, EventArgs b)
        {
            try
            {
                if (IsSwitchLocked())
                {
                    return;
                }

                // A null Tag converts to 0 and leaves the switch unchanged; a non-numeric Tag
                // throws and is logged below.
                int state = Convert.ToInt32(picSwitch.Tag);
                if (state > 0)
                {
                    if (state == 1)
                    {
                        picSwitch.Image = Properties.Resources.SwitchOn;
                        picSwitch.Tag = 2;
                    }
                    else
                    {
                        picSwitch.Tag = 1;
                        picSwitch.Image = Properties.Resources.SwitchOff;
                    }
                }
            }
            catch (Exception ex)
            {
                LogService.DoLog(string.Format(Languages.Language.ExceptionInfo_OnSwitchClick_Failure, ex.ToString()));
            }
        }

        /// <summary>
        /// Restoring the window turns the maximized layout off.
        /// </summary>
        [MethodImpl(MethodImplOptions.NoInlining)]
        private void DoAsstReportRestore(object a, EventArgs b)
        {
            UpdateMaximizedLayout(false);
        }

        [MethodImpl(MethodImplOptions.NoInlining)]
        private void DoAsstReportSizeChanged(object a, EventArgs b)
        {
            try
            {
                // Only a size change that leaves the window maximized applies the maximized
                // layout; other size changes leave the layout to the restore handler.
                if (IsWindowMaximized(this))
                {
                    UpdateMaximizedLayout(true);
                }
            }
            catch (Exception ex)
            {
                LogService.DoLog(string.Format(Languages.Language.ExceptionInfo_OnAsstReportSizeChanged_Failure, ex.ToString()));
            }
        }

        /// <summary>
        /// Sets the tags entry in data to null first, so the caller sees null unless tags are found
        /// in the cache or fetched.
        /// </summary>
        [MethodImpl(MethodImplOptions.NoInlining)]
        private void LoadUserTags(SessionItem session, ref JObject data)
        {
            data[""] = null;
            UserTag userTag = SettingCacheManager.GetCacheModel<UserTag>(string.Concat("", session.VisitorID, ""), "");

            if (userTag != null)
            {
                // A cached entry with null Tags still yields null tags and does not trigger a new
                // request.
                object cachedTags = userTag.Tags == null ? null : JsonConvert.DeserializeObject(userTag.Tags);
                data[""] = cachedTags == null ? null : JToken.FromObject(cachedTags);
                return;
            }

            // Only channel types 3 and 4 fetch tags remotely; every other type ends with null
            // tags.
            if (session.ChannelType != 3 && session.ChannelType != 4)
            {
                return;
            }

            string result = string.Empty;
            TokenItem token = SettingCacheManager.GetMPAccessToken(true);
            // The request needs an access token; without one the method ends with null tags.
            if (token == null)
            {
                return;
            }

            JObject param = new JObject();
            param[""] = token.AccessToken.ToString();
            param[""] = session.VisitorID;

            // Type 3 goes through the token-based WeChat request and type 4 through the program
            // client request, with the same parameters.
            if (session.ChannelType == 3)
            {
                result = SynchCommonData.WeChat_Token_HttpRequest("", param, "");
            }
            else if (session.ChannelType == 4)
            {
                result = SynchCommonData.WeChatProgramClientHttpRequest("", param, "");
            }

            if (string.Compare("", result) == 0)
            {
                return;
            }

            // JSON that is not an object, such as an array, deserializes to something other than
            // JObject and ends the call without caching.
            JObject response = JsonConvert.DeserializeObject(result) as JObject;
            if (response == null)
            {
                return;
            }

            // A response carrying an error field is never cached; for one specific value the
            // cached access token is also removed, and a later call sends the request again.
            if (response[""] != null)
            {
                if (response[""].ToString() == "")
                {
                    SettingCacheManager.RemoveMPAccessToken();
                }

                return;
            }

            // Caches the fetched tags, serialized with the shared DateTimeConverter, so the next
            // call for this visitor takes the cache branch above.
            userTag = new UserTag();
            userTag.VisitorID = session.VisitorID;
            userTag.Tags = JsonConvert.SerializeObject(response[""], Newtonsoft.Json.Formatting.None, WCClient.Code.Consts.DateTimeConverter);
            SettingCacheManager.AddCacheModel<UserTag>(userTag);

            data[""] = response[""] == null ? null : JToken.FromObject(response[""]);
        }

        [MethodImpl(MethodImplOptions.NoInlining)]
        private void DoAsstReportResize(object a, EventArgs b)
        {
            // Minimizing leaves lastWindowState at its previous Normal or Maximized value.
            if (this.WindowState != FormWindowState.Minimized)
            {
                lastWindowState = this.WindowState;
            }
        }


        #region 窗体操作

        [MethodImpl(MethodImplOptions.NoInlining)]
        protected override void Dispose(bool disposing)
        {
            // Disposes the components container only on an explicit dispose and only if it exists,
            // then lets the base form release the rest.
            if (disposing && components != null)
            {
                components.Dispose();
            }
            base.Dispose(disposing);
        }

        #endregion
    }
}
