using System;
using System.Runtime.CompilerServices;
using System.Windows.Forms;
using Net.HtmlUI;
using Newtonsoft.Json;
using Newtonsoft.Json.Linq;
using WCClient.Code;
using WCClient.Code.Common;
using WCClient.Code.Models;

namespace WCClient.Forms {
    public partial class frmMain : Formium {
        [MethodImpl(MethodImplOptions.NoInlining)]
        public void ShowContacts() {
            FormHelper.OpenForm<frmContacts>();
        }
        [MethodImpl(MethodImplOptions.NoInlining)]
        public void ShowNews() {
            FormHelper.OpenForm<frmNews>();
        }
        [MethodImpl(MethodImplOptions.NoInlining)]
        public void ShowMarketTasks() {
            FormHelper.OpenForm<frmMarketing>();
        }
        // 初始化对话列表.
        [MethodImpl(MethodImplOptions.NoInlining)]
        public void InitDialogue() {
            Invoke(new Action(() => {
                this.initDialogueList();
            }));
        }
        // 初始化右侧标签页内容
        [MethodImpl(MethodImplOptions.NoInlining)]
        public void InitRightTabContent() {
            Invoke(new Action(() => {
                if (AppGlobal.CurrentSelected.GetLong() < 1) {
                    InitRightBottomContent();
                } else {
                    openVisitorPageAndUpdateUI();
                }
            }));
        }
        // 会话接入后自动分配工单的情况下，同步调用此方法以更新工单数据
        [MethodImpl(MethodImplOptions.NoInlining)]
        public void UpdateWorkOrders(string visitorid) {
            try {
                if (string.IsNullOrWhiteSpace(visitorid) || string.Compare(visitorid, AppGlobal.CurrentSelected) != 0) {
                    return;
                }
                Invoke(new Action(() => {
                    this.loadMarketWorks("", visitorid, "", "", 1, 5);
                }));
            } catch (Exception ex) {
                LogHelper.AppendSystemLog("UpdateWorkOrders error" + ex.ToString());
            }
        }
        [MethodImpl(MethodImplOptions.NoInlining)]
        private void visitGroup_Changed(object sender, EventArgs e) {
            try {
                this.invokeUpdateVisitGroupUI();
                this.invokeSyncAutoWorkOrders();
            } catch (Exception ex) {
                LogHelper.AppendSystemLog("visitGroup_Changed_error" + ex.ToString());
            }
        }
        [MethodImpl(MethodImplOptions.NoInlining)]
        private void invokeUpdateVisitGroupUI() {
            Invoke(new Action(() => {
                this.UpdateRightBottomSelecedVisitGroupUI();
            }));
        }
        [MethodImpl(MethodImplOptions.NoInlining)]
        private void invokeSyncAutoWorkOrders() {
            Invoke(new Action(() => {
                SyncAutoWorkOrders();
            }));
        }
        [MethodImpl(MethodImplOptions.NoInlining)]
        private void btnToggle_Click(object sender, EventArgs e) {
            try {
                bool canToggle = !isToggleLocked();
                if (canToggle) {
                    int state = Convert.ToInt32(btnToggle.Tag);
                    if (state > 0) {
                        if (state == 1) {
                            btnToggle.Image = Properties.Resources.toggle_on;
                            btnToggle.Tag = 2;
                        } else {
                            btnToggle.Tag = 1;
                            btnToggle.Image = Properties.Resources.toggle_off;
                        }
                    }
                }
            } catch (Exception ex) {
                LogHelper.AppendSystemLog("btnToggle_Click_error" + ex.ToString());
            }
        }
        [MethodImpl(MethodImplOptions.NoInlining)]
        private void frmMain_Deactivate(object sender, EventArgs e) {
            setActiveState(false);
        }
        [MethodImpl(MethodImplOptions.NoInlining)]
        private void frmMain_Activated(object sender, EventArgs e) {
            try {
                if (this.Visible) {
                    setActiveState(true);
                }
            } catch (Exception ex) {
                LogHelper.AppendSystemLog("frmMain_lbbaiban_click" + ex.ToString());
            }
        }
        [MethodImpl(MethodImplOptions.NoInlining)]
        private void loadWeChatUserTags(SessionItem session, ref JObject visitorInfoJson) {
            visitorInfoJson["weChatTags"] = null;
            UserTag tag = SettingCacheManager.GetCacheModel<UserTag>(string.Concat("weChat-", session.Account, "-usertags"), "");
            if (tag != null) {
                object cachedTags = tag.Tags == null ? null : JsonConvert.DeserializeObject(tag.Tags);
                visitorInfoJson["weChatTags"] = cachedTags == null ? null : JToken.FromObject(cachedTags);
                return;
            }
            if (session.SourceID != 3 && session.SourceID != 4) {
                return;
            }
            string response = string.Empty;
            TokenItem user = SettingCacheManager.GetMPAccessToken(true);
            if (user == null) {
                return;
            }
            JObject list = new JObject();
            list.Add("wxid", user.authorizer_appid.ToString());
            list.Add("username", session.Account.ToString());
            if (session.SourceID == 3) {
                response = SynchCommonData.WeChat_Token_HttpRequest("getusertags", list, "");
            } else if (session.SourceID == 4) {
                response = SynchCommonData.WeChatProgramClientHttpRequest("getusertags", list, "");
            }
            if (string.Compare("error", response) == 0) {
                return;
            }
            JObject resultJson = JsonConvert.DeserializeObject(response) as JObject;
            if (resultJson == null) {
                return;
            }
            if ((bool)resultJson["flag"]) {
                if (resultJson["state"].ToString() == "ok") {
                    SettingCacheManager.RefreshMPAccessToken();
                }
                return;
            }
            tag = new UserTag();
            tag.Account = session.Account;
            tag.Tags = JsonConvert.SerializeObject(resultJson["data"], Formatting.None, new JsonConverter[] { Consts.DateTimeConverter });
            SettingCacheManager.AddCacheModel<UserTag>(tag);
            visitorInfoJson["weChatTags"] = resultJson["data"] == null ? null : JToken.FromObject(resultJson["data"]);
        }
        [MethodImpl(MethodImplOptions.NoInlining)]
        private void frmMain_Resize(object sender, EventArgs e) {
            bool notMinimized = this.WindowState != FormWindowState.Minimized;
            if (notMinimized) {
                lastWindowState = this.WindowState;
            }
        }
        [MethodImpl(MethodImplOptions.NoInlining)]
        protected override void Dispose(bool disposing) {
            if (disposing && components != null) {
                components.Dispose();
            }
            base.Dispose(disposing);
        }
    }
}
