/*
 * Prepares the report window and, after its main page loads, calls window.loadInitData with one
 * JSON object. That object carries the signed-in operator's identity and permission strings,
 * service URLs, the visible operators and groups, and the message types.
 */
using System;
using System.Collections.Generic;
using Chromium.Event;
using Newtonsoft.Json;
using Newtonsoft.Json.Linq;
using WCClient.Code;
using WCClient.Code.Common;
using WCClient.Code.Models;

namespace WCClient.Forms
{
    public partial class frmReport
    {
        private System.ComponentModel.IContainer components = null;

        private void InitializeComponent()
        {
            this.SuspendLayout();
            this.AutoScaleDimensions = new System.Drawing.SizeF(6F, 12F);
            this.AutoScaleMode = System.Windows.Forms.AutoScaleMode.Font;
            this.ClientSize = new System.Drawing.Size(916, 799);
            this.Margin = new System.Windows.Forms.Padding(2, 2, 2, 2);
            this.Name = "frmReport";
            this.StartPosition = System.Windows.Forms.FormStartPosition.CenterScreen;
            this.Text = "frmReport";
            this.WindowState = global::System.Windows.Forms.FormWindowState.Maximized;
            this.FormClosing += new System.Windows.Forms.FormClosingEventHandler(this.frmReport_FormClosing);
            this.Load += new System.EventHandler(this.frmReport_Load);
            this.ResumeLayout(false);
        }

        private void frmReport_LoadEnd(object sender, Chromium.Event.CfxOnLoadEndEventArgs e)
        {
            try
            {
                // Load-end also fires for subframes; only the main frame gets the data, so
                // loadInitData runs once per page load.
                if (e.Frame.IsMain)
                {
                    JObject main = new JObject();
                    main.Add("operatorid", Config.OperatorID);
                    main.Add("operatorname", Config.OperatorName);
                    main.Add("groupid", Config.GroupID);
                    // The role is looked up in the operator cache by the role id as a string; when
                    // no role is cached, roleid is sent as an empty string instead of a permission
                    // string.
                    RoleItem role = OperatorCacheManager.GetCacheModel<RoleItem>(Config.RoleID + "", "");
                    main.Add("roleid", role == null ? "" : PermissionHelper.GetOperatorPermissionString(role.permission));
                    main.Add("head", Config.Avatar);
                    main.Add("restapiurl", Config.ServerURL);
                    main.Add("account_permission", PermissionHelper.GetAccountPermissionString(Config.AccountPermission));
                    main.Add("app_name", AppInfo.AppTitle);
                    main.Add("file_url", Config.UploadURL);
                    main.Add("face_url", Config.FaceURL);
                    main.Add("avatar_url", Config.AvatarURL);


                    // Operators and groups are sent as JSON null when the cache returns null, so
                    // the page must accept null for these two keys.
                    List<SimpleOperatorItem> items = OperatorCacheManager.GetOperators();
                    main.Add("让当前操作员可以看到的员工", items == null ? null : JToken.FromObject(items));
                    List<OperatorGroupItem> groups = OperatorCacheManager.GetCacheList<OperatorGroupItem>(null, "");
                    main.Add("让当前操作员可以看到的分组", groups == null ? null : JToken.FromObject(groups));
                    List<DictionaryItem> types = SettingCacheManager.GetCacheList<DictionaryItem>($"{EnumDictionaryType.message}", "");
                    main.Add("消息类型", JToken.FromObject(types));
                    ExecuteJavascript($"window.loadInitData({JsonConvert.SerializeObject(main, Formatting.None)})");
                }
            }
            catch (Exception ex)
            {
                // Any failure while gathering the data is only logged, and the page then receives
                // no init data.
                LogHelper.Log("[加载报表初始化数据异常]" + ex.ToString());
            }
        }


    }
}
