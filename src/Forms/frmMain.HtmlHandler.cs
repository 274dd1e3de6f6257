/*
 * Passes data from the form into the page scripts of its embedded browser. ScreenShot reads the
 * on-screen rectangle of the chat content element from the selected browser tab, appends the
 * account and operator identity, and hands this with the page URL to Parrot.CopyScreenShot; any
 * exception is only logged. InitSystemConfig gathers configuration values, cached operators and
 * the current role's permissions into one JSON object and evaluates it as the argument of
 * ApiFactory.initSystemCfg, so the page must define that function before this runs.
 */
using System;
using System.Windows.Forms;
using WCClient.Code;
using Newtonsoft.Json.Linq;
using WCClient.Code.Models;
using WCClient.Controls;

namespace WCClient.Forms
{
    public partial class frmMain : Net.HtmlUI.Formium
    {
        /// <summary>
        /// 聊天界面截屏时，截屏到剪贴板完成调用的回调函数
        /// </summary>
        public void ScreenShot()
        {
            //获取截屏区段元素，获取范围大于聊天面板，以包含可能发生的左右拖拽

            try
            {
                // With no selected tab there is nothing to capture, so the method returns without
                // calling Parrot.
                if (AppGlobal.CurrentSelected == null) return;
                ChromeBrowser selectedWebControl = AppGlobal.CurrentSelected.Tag as ChromeBrowser;
                string url = selectedWebControl.Url.ToString();
                string script = @"JSON.stringify(document.querySelector('.chat-content').getBoundingClientRect());";
                // The script returns the bounding rectangle serialized as JSON text, which
                // EvaluateScript hands back for ToString.
                string msg = selectedWebControl.MainFrame.EvaluateScript(script).ToString();
                string useridentity = Config.AccountID + "|" + Config.OperatorName;
                // msg ends up shaped like {rectangle JSON}|<AccountID>|<OperatorName>, three parts
                // joined by pipes.
                msg += $"|{useridentity}";
                Parrot.CopyScreenShot(url, msg);
            }
            catch (Exception ex)
            {
                this.LogWrite("截屏" + ex.ToString());
            }
        }

        void InitSystemConfig()
        {
            // These property names are the keys the page reads; renaming one changes what
            // initSystemCfg receives.
            var json =new JObject();


            json["CustomerVisibleFields"] = Config.CustomerVisibleFields;
            json["CustomerFieldsName"] = Config.CustomerFieldsName;
     
            json["GroupID"] = Config.GroupID;
            json["ServerURL"] = Config.ServerURL;
            json["WeChatHost"] = Config.WeChatHost;
            json["MPHost"] = Config.MPHost;
            json["Avatar"] = Config.Avatar;
            // 读取中间库数据
            json["DataAccessTokenURL"] = Config.DataAccessTokenURL;
            json["DataAccessOrderGetURL"] = Config.DataAccessOrderGetURL;
            json["DataAccessWorkOrderPushURL"] = Config.DataAccessWorkOrderPushURL;
            json["DataAccessAppID"] = Config.DataAccessAppID;
            json["DataAccessAppSecret"] = Config.DataAccessAppSecret;

            json["AccountID"] = Config.AccountID;
            json["AccountPermission"] = Config.AccountPermission;
            json["OperatorID"] = Config.OperatorID;
            json["OperatorName"] = Config.OperatorName;
            json["Operators"] = JsonUntility.ConvertToJson(OperatorCacheManager.GetOperators());

            // The role is looked up in the operator cache under the key RoleItemId:<RoleID>.
            var role = OperatorCacheManager.GetCacheModel<RoleItem>($"RoleItemId:{Config.RoleID}", "");
            // When no cached role exists, RolePermissions is sent as an empty string; otherwise it
            // is sent in the form returned by Config.ToHttpBase64String.
            json["RolePermissions"] = role == null ? "" : Config.ToHttpBase64String(role.RolePermissions);

            // 灵敏过滤
            json["TelsaRenBind"] = Config.TelsaRenBind;
            json["SensWords"] = Config.SensWords;
            json["SensEnable"] = Config.SensEnable;
            // 灵敏声音过滤
            json["SensAttWords"] = Config.SensAttWords;
            json["SensAttEnable"] = Config.SensAttEnable;
            json["SensAttColor"] = Config.SensAttColor;
            json["UserSetting"] = JsonUntility.ConvertToJson(Config.UserSetting);
            // 微信邀请/拒绝延时
            json["MInviteEnable"] = Config.MInviteEnable;
            json["MIRefusedForbid"] = Config.MIRefusedForbid;
            json["MIRefusedDelay"] = Config.MIRefusedDelay;

            
            // Evaluated as one script: the JSON text is passed as the argument of
            // ApiFactory.initSystemCfg().
            this.AsynCallJavascript($"eval" ,"ApiFactory.initSystemCfg(" + json.ToString(Newtonsoft.Json.Formatting.None) + ")");
        }
    }
}
