/*
 * Gives the main window its entry points for opening secondary windows and starting background
 * work, plus handlers for tray-icon flashing, activation and window-state events. Most Show
 * methods hand a form type to FormHelper. ShowWorkOrder instead finds an open window by its
 * caption and reuses it. Several methods build a small context object that holds this form as
 * Owner and queue one of its methods to a thread-pool thread through Action.BeginInvoke, so the UI
 * thread returns at once. FlashNotifyIcon and the activation handlers share the IsBrowsing flag,
 * and the notify icon's Tag carries the flash phase between calls.
 */
using Newtonsoft.Json;
using Net.HtmlUI;
using System;
using System.Drawing;
using System.Windows.Forms;
using WCClient.Code;
using WCClient.Code.Common;
using WCClient.Code.Models;
using WCClient.Forms;

namespace WCClient.Forms
{
    public partial class frmMain : Formium
    {
        /// <summary>
        /// Pairs a flag object holding the visitor id and expiry kind with a BlockStatusPoller. The
        /// poller's UpdateBlockStatus is started in the background only when a session for that
        /// visitor is found in SessionCacheManager. The cache key comes from a localized format
        /// string filled with the visitor id and a second localized string. If no session is found,
        /// the method returns silently.
        /// </summary>
        [System.Runtime.CompilerServices.MethodImpl(System.Runtime.CompilerServices.MethodImplOptions.NoInlining)]
        public void EditVisitorBlack(string visitorid, int expirekind = 1)
        {
            var flags = new VisitorBlockFlags();
            flags.visitorid = visitorid;
            flags.expirekind = expirekind;
            var poller = new BlockStatusPoller();
            poller.Flags = flags;
            flags.Owner = this;
            try
            {
                poller.session = SessionCacheManager.GetCacheModel<SessionItem>(string.Format(GetLocalizedString(8544), poller.Flags.visitorid, GetLocalizedString(584)), "");
                if (poller.session == null)
                {
                    return;
                }
                // BeginInvoke queues UpdateBlockStatus to a thread-pool thread, and EndInvoke is
                // never called. The catch below therefore only sees exceptions raised while
                // building the poller and reading the cache, not those thrown inside the queued
                // work.
                new Action(poller.UpdateBlockStatus).BeginInvoke(null, null);
            }
            catch (System.Exception ex)
            {
                MessageBox.Show(GetLocalizedString(25250) + ex.ToString());
            }
        }

        [System.Runtime.CompilerServices.MethodImpl(System.Runtime.CompilerServices.MethodImplOptions.NoInlining)]
        public void ShowSetting()
        {
            FormHelper.OpenForm<frmSetting>();
        }

        [System.Runtime.CompilerServices.MethodImpl(System.Runtime.CompilerServices.MethodImplOptions.NoInlining)]
        public void ShowLeaveMessage()
        {
            FormHelper.OpenForm<frmLeaveMessage>();
        }

        [System.Runtime.CompilerServices.MethodImpl(System.Runtime.CompilerServices.MethodImplOptions.NoInlining)]
        public void ShowHelp()
        {
            FormHelper.OpenForm<frmHelp>();
        }

        /// <summary>
        /// Unlike the plain OpenForm calls above and below, this passes the main form into
        /// FormHelper along with the form type.
        /// </summary>
        [System.Runtime.CompilerServices.MethodImpl(System.Runtime.CompilerServices.MethodImplOptions.NoInlining)]
        public void ShowPersonalSetting()
        {
            FormHelper.OpenOwnedForm<frmPersonalSetting>(this);
        }

        [System.Runtime.CompilerServices.MethodImpl(System.Runtime.CompilerServices.MethodImplOptions.NoInlining)]
        public void ShowAbout()
        {
            FormHelper.OpenOwnedForm<frmAbout>(this);
        }

        [System.Runtime.CompilerServices.MethodImpl(System.Runtime.CompilerServices.MethodImplOptions.NoInlining)]
        public void ShowCRM()
        {
            FormHelper.OpenForm<frmSCRM>();
        }

        [System.Runtime.CompilerServices.MethodImpl(System.Runtime.CompilerServices.MethodImplOptions.NoInlining)]
        public void ShowReport()
        {
            FormHelper.OpenForm<frmReport>();
        }

        [System.Runtime.CompilerServices.MethodImpl(System.Runtime.CompilerServices.MethodImplOptions.NoInlining)]
        public void ShowHistory()
        {
            FormHelper.OpenForm<frmHistory>();
        }

        /// <summary>
        /// Windows are matched by caption text against a localized string, not by type. Selected is
        /// assigned in both paths, so the default id of 0 also replaces whatever selection a reused
        /// window held.
        /// </summary>
        [System.Runtime.CompilerServices.MethodImpl(System.Runtime.CompilerServices.MethodImplOptions.NoInlining)]
        public void ShowWorkOrder(long id = 0)
        {
            try
            {
                frmWorkOrder workOrderForm = null;
                int i;
                bool open = false;
                for (i = 0; i < Application.OpenForms.Count; i++)
                {
                    if (string.Compare(Application.OpenForms[i].Text, GetLocalizedString(25304)) == 0)
                    {
                        workOrderForm = Application.OpenForms[i] as frmWorkOrder;
                        open = true;
                        break;
                    }
                }
                // A found window gets the new id first, is then restored to Normal from minimized
                // or maximized, and is brought to the front. No second window is created.
                if (open)
                {
                    workOrderForm.Selected = id;
                    workOrderForm.WindowState = FormWindowState.Normal;
                    workOrderForm.Activate();
                    return;
                }
                // Selected is set before Show, so the id is already in place when the form first
                // loads.
                workOrderForm = new frmWorkOrder();
                workOrderForm.Selected = id;
                workOrderForm.Show();
            }
            catch (System.Exception ex)
            {
                MessageBox.Show(GetLocalizedString(25332) + ex.ToString());
            }
        }

        [System.Runtime.CompilerServices.MethodImpl(System.Runtime.CompilerServices.MethodImplOptions.NoInlining)]
        public void ShowInteractive()
        {
            FormHelper.OpenForm<frmInteractive>();
        }

        [System.Runtime.CompilerServices.MethodImpl(System.Runtime.CompilerServices.MethodImplOptions.NoInlining)]
        public void ShowCloudTask()
        {
            FormHelper.OpenForm<frmCloudTask>();
        }

        /// <summary>
        /// ShowDialog blocks the caller until the guide page closes. The other Show methods here
        /// return as soon as FormHelper has opened their form.
        /// </summary>
        [System.Runtime.CompilerServices.MethodImpl(System.Runtime.CompilerServices.MethodImplOptions.NoInlining)]
        public void ShowGuide()
        {
            frmGuidePage frmGuide = new frmGuidePage();
            frmGuide.ShowDialog();
        }

        [System.Runtime.CompilerServices.MethodImpl(System.Runtime.CompilerServices.MethodImplOptions.NoInlining)]
        public void ShowRecentChat()
        {
            FormHelper.OpenForm<frmRecentChat>();
        }

        [System.Runtime.CompilerServices.MethodImpl(System.Runtime.CompilerServices.MethodImplOptions.NoInlining)]
        public void ShowContacts()
        {
            FormHelper.OpenForm<frmContacts>();
        }

        [System.Runtime.CompilerServices.MethodImpl(System.Runtime.CompilerServices.MethodImplOptions.NoInlining)]
        public void ShowNews()
        {
            FormHelper.OpenForm<frmNews>();
        }

        [System.Runtime.CompilerServices.MethodImpl(System.Runtime.CompilerServices.MethodImplOptions.NoInlining)]
        public void ShowMarketTasks()
        {
            FormHelper.OpenForm<frmMarketing>();
        }

        /// <summary>
        /// Returns immediately, and SendSelectedChatDetails runs on a thread-pool thread with no
        /// result or exception passed back here.
        /// </summary>
        [System.Runtime.CompilerServices.MethodImpl(System.Runtime.CompilerServices.MethodImplOptions.NoInlining)]
        public void InitDialogue()
        {
            new Action(SendSelectedChatDetails).BeginInvoke(null, null);
        }

        /// <summary>
        /// Same pattern as InitDialogue, with SendSelectionDetailsWithWorkOrders as the background
        /// work.
        /// </summary>
        [System.Runtime.CompilerServices.MethodImpl(System.Runtime.CompilerServices.MethodImplOptions.NoInlining)]
        public void InitRightTabContent()
        {
            new Action(SendSelectionDetailsWithWorkOrders).BeginInvoke(null, null);
        }

        /// <summary>
        /// Loads work orders only for the currently selected visitor. string.Compare without
        /// options is culture-sensitive and case-sensitive. For example, if
        /// AppGlobal.CurrentSelected is "v1" and visitorid is "v2", or visitorid is empty, nothing
        /// is queued.
        /// </summary>
        [System.Runtime.CompilerServices.MethodImpl(System.Runtime.CompilerServices.MethodImplOptions.NoInlining)]
        public void UpdateWorkOrders(string visitorid)
        {
            var workOrderContext = new WorkOrderContext();
            workOrderContext.visitorid = visitorid;
            workOrderContext.Owner = this;
            try
            {
                if (string.IsNullOrEmpty(workOrderContext.visitorid) || (string.Compare(workOrderContext.visitorid, AppGlobal.CurrentSelected) != 0))
                {
                    return;
                }
                new Action(workOrderContext.LoadWorkOrders).BeginInvoke(null, null);
            }
            catch (System.Exception ex)
            {
                MessageBox.Show(GetLocalizedString(25380) + ex.ToString());
            }
        }

        /// <summary>
        /// Each tick queues two independent background jobs: session-timeout monitoring and cached
        /// dialogue handling. Neither waits for the other. Because both run off the UI thread, a
        /// slow run can still be going when the next tick queues another.
        /// </summary>
        [System.Runtime.CompilerServices.MethodImpl(System.Runtime.CompilerServices.MethodImplOptions.NoInlining)]
        private void timer1_Tick(object sender, EventArgs e)
        {
            try
            {
                RunStartupTasks();
                QueueCachedDialogueAction();
            }
            catch (System.Exception ex)
            {
                MessageBox.Show(GetLocalizedString(25434) + ex.ToString());
            }
        }

        /// <summary>
        /// Only queues MonitorSessionTimeouts; timer1_Tick calls it on every tick.
        /// </summary>
        [System.Runtime.CompilerServices.MethodImpl(System.Runtime.CompilerServices.MethodImplOptions.NoInlining)]
        private void RunStartupTasks()
        {
            new Action(MonitorSessionTimeouts).BeginInvoke(null, null);
        }

        [System.Runtime.CompilerServices.MethodImpl(System.Runtime.CompilerServices.MethodImplOptions.NoInlining)]
        private void QueueCachedDialogueAction()
        {
            new Action(ActionCache.DialogueHandlers.HandleCachedDialogue).BeginInvoke(null, null);
        }

        /// <summary>
        /// The icon's Tag holds the flash phase, and a null Tag converts to 0. A value of 0 or less
        /// leaves the icon alone. A value of 1 switches to the flash icon and stores 2. Any other
        /// positive value restores the status icon and stores 1. Starting from Tag = 1, successive
        /// calls alternate flash, status, flash. Nothing changes while IsBrowsing is true.
        /// </summary>
        [System.Runtime.CompilerServices.MethodImpl(System.Runtime.CompilerServices.MethodImplOptions.NoInlining)]
        private void FlashNotifyIcon(object sender, EventArgs e)
        {
            int iconState;
            try
            {
                if (!IsBrowsing)
                {
                    iconState = Convert.ToInt32(notifyIcon.Tag);
                    if (iconState > 0)
                    {
                        if (iconState == 1)
                        {
                            notifyIcon.Icon = GetFlashIcon();
                            SetNotifyIconTag(notifyIcon, 2);
                        }
                        else
                        {
                            SetNotifyIconTag(notifyIcon, 1);
                            notifyIcon.Icon = GetStatusIcon();
                        }
                    }
                }
            }
            catch (System.Exception ex)
            {
                MessageBox.Show(GetLocalizedString(25484) + ex.ToString());
            }
        }

        /// <summary>
        /// Clearing IsBrowsing lets FlashNotifyIcon resume toggling the icon once the window loses
        /// focus.
        /// </summary>
        [System.Runtime.CompilerServices.MethodImpl(System.Runtime.CompilerServices.MethodImplOptions.NoInlining)]
        private void frmMain_Deactivate(object sender, EventArgs e)
        {
            IsBrowsing = false;
        }

        /// <summary>
        /// IsBrowsing is set only when the caption is null, empty or whitespace. The break means
        /// the loop body runs at most once, so the loop acts as an if.
        /// </summary>
        [System.Runtime.CompilerServices.MethodImpl(System.Runtime.CompilerServices.MethodImplOptions.NoInlining)]
        private void frmMain_Activated(object sender, EventArgs e)
        {
            try
            {
                while (string.IsNullOrWhiteSpace(Text))
                {
                    IsBrowsing = true;
                    break;
                }
            }
            catch (System.Exception ex)
            {
                MessageBox.Show(GetLocalizedString(25540) + ex.ToString());
            }
        }

        /// <summary>
        /// Puts the visitor's tag list into result under one localized key, taken first from the
        /// settings cache and otherwise from a remote request. The key is set to null up front, so
        /// every early return leaves it present but null.
        /// </summary>
        [System.Runtime.CompilerServices.MethodImpl(System.Runtime.CompilerServices.MethodImplOptions.NoInlining)]
        private void LoadUserTags(WCClient.Code.Models.SessionItem session, ref Newtonsoft.Json.Linq.JObject result)
        {
            WCClient.Code.Models.UserTag userTag;
            string strGetUserTag;
            WCClient.Code.Models.TokenItem accessToken;
            Newtonsoft.Json.Linq.JObject op, jo;
            result[GetLocalizedString(25596)] = null;
            userTag = SettingCacheManager.GetCacheModel<UserTag>(string.Format(GetLocalizedString(25620), session.visitorid, GetLocalizedString(584)), "");
            // A cached entry wins even when its list is null. In that case the key stays null and
            // no request is made.
            if (userTag != null)
            {
                object cachedList = userTag.list == null ? null : JsonConvert.DeserializeObject(userTag.list);
                result[GetLocalizedString(25596)] = cachedList == null ? null : Newtonsoft.Json.Linq.JToken.FromObject(cachedList);
                return;
            }
            // Only the source types 公众微信号 and 企业微信客服 have a remote tag query, so any other source
            // ends with a null entry.
            if (DataIOFactory.GetCurrentSourceType(session) != XtHelper.SrcType.公众微信号 && DataIOFactory.GetCurrentSourceType(session) != XtHelper.SrcType.企业微信客服)
            {
                return;
            }
            strGetUserTag = string.Empty;
            // Without an access token no request is sent, and the entry stays null.
            accessToken = SettingCacheManager.GetMPAccessToken(true);
            if (accessToken == null)
            {
                return;
            }
            op = new Newtonsoft.Json.Linq.JObject();
            op[GetLocalizedString(25638)] = Convert.ToString(accessToken.token);
            op[GetLocalizedString(9312)] = session.visitorid;
            // Both source types send the same payload of token and visitor id, but through
            // different request helpers and endpoint keys.
            if (DataIOFactory.GetCurrentSourceType(session) == XtHelper.SrcType.公众微信号)
            {
                strGetUserTag = WCClient.Code.SynchCommonData.WeChat_Token_HttpRequest(GetLocalizedString(25652), op, "");
            }
            else if (DataIOFactory.GetCurrentSourceType(session) == XtHelper.SrcType.企业微信客服)
            {
                strGetUserTag = WCClient.Code.SynchCommonData.WeChatProgramClientHttpRequest(GetLocalizedString(25676), op, "");
            }
            // A response equal to this localized string ends the method before any parsing,
            // leaving the entry null.
            if (string.Compare(GetLocalizedString(25694), strGetUserTag) == 0)
            {
                return;
            }
            // A reply that parses to something other than a JSON object gives null from the as
            // cast and ends here.
            jo = JsonConvert.DeserializeObject(strGetUserTag) as Newtonsoft.Json.Linq.JObject;
            if (jo == null)
            {
                return;
            }
            // A true value under this key marks an error reply. When its code matches the given
            // value, the cached access token is reset through SettingCacheManager. In either case
            // nothing is cached and the entry stays null.
            if ((bool)jo[GetLocalizedString(25720)])
            {
                if (jo[GetLocalizedString(25738)].ToString() == GetLocalizedString(25748))
                {
                    SettingCacheManager.ResetMPAccessToken();
                }
                return;
            }
            // On success, the list is serialized with Consts.DateTimeConverter and added to the
            // settings cache, with the visitor id stored in appid.
            userTag = new UserTag();
            userTag.appid = session.visitorid;
            userTag.list = JsonConvert.SerializeObject(jo[GetLocalizedString(25774)], Formatting.None, new JsonConverter[] { Consts.DateTimeConverter });
            SettingCacheManager.AddCacheModel<UserTag>(userTag);
            // A reply without a list gives a null entry, even though the cache entry was already
            // added above.
            result[GetLocalizedString(25596)] = jo[GetLocalizedString(25774)] == null ? null : Newtonsoft.Json.Linq.JToken.FromObject(jo[GetLocalizedString(25774)]);
        }

        /// <summary>
        /// Records only non-minimized states, so after the window is minimized lastWindowState
        /// still holds Normal or Maximized from before.
        /// </summary>
        [System.Runtime.CompilerServices.MethodImpl(System.Runtime.CompilerServices.MethodImplOptions.NoInlining)]
        private void TrackWindowState(object sender, EventArgs e)
        {
            if (WindowState != FormWindowState.Minimized)
            {
                lastWindowState = WindowState;
            }
        }

        /// <summary>
        /// Disposes the designer component container before the base Formium cleanup. This happens
        /// only when disposing is true, the standard pattern that avoids touching other managed
        /// objects during finalization.
        /// </summary>
        [System.Runtime.CompilerServices.MethodImpl(System.Runtime.CompilerServices.MethodImplOptions.NoInlining)]
        protected override void Dispose(bool disposing)
        {
            if (disposing && components != null)
            {
                components.Dispose();
            }
            base.Dispose(disposing);
        }
    }
}
