using Newtonsoft.Json;
using WCClient.Code.Common;
using System;
using System.Windows.Forms;
using WCClient.Forms;

namespace WCClient.Code.JSObjects
{
    /// <summary>
    /// 自动回复接口：构造函数用到的窗体字段与页面应答
    /// </summary>
    public partial class JsAutoReplyObject
    {
        private frmSetting frm_Setting;

        /// <summary>
        /// 自动回复规则（页面提交与服务器保存的一条规则）
        /// </summary>
        public class SettingParam
        {
            public long id { get; set; }
            public string account_name { get; set; }
            public string script { get; set; }
            public int script_is_use { get; set; }
            public int xgt { get; set; }
            public int is_allReply { get; set; }
            public double allreply_interval { get; set; }
            public string allreply_content { get; set; }
            public int is_writeFile { get; set; }
            public string writeFile_sourcePath { get; set; }
            public string writeFile_sendWxidType { get; set; }
            public string writeFile_sendWxid { get; set; }
            public int writeFile_priceCondition { get; set; }
            public string low_priceSource { get; set; }
            public string low_priceArea { get; set; }
            public double low_priceValue { get; set; }
            public string low_price_writeFilePath { get; set; }
            public int type { get; set; }
            public int noquan { get; set; }
            public int iscopy { get; set; }
            public string copywxid { get; set; }
            public string memo { get; set; }
        }

        /// <summary>
        /// 在后台线程执行，页面调用立即返回
        /// </summary>
        private void StartFunction(Action action)
        {
            new Action(() =>
            {
                try
                {
                    action();
                }
                catch (Exception ex)
                {
                    LogHelper.Log("自动回复执行失败" + ex.ToString());
                }
            }).BeginInvoke(null, null);
        }

        /// <summary>
        /// 把结果交给页面的同名回调
        /// </summary>
        private void SendToHtml(string func, object data)
        {
            if (frm_Setting.IsHandleCreated && !frm_Setting.IsDisposed)
            {
                frm_Setting.BeginInvoke(new Action(() =>
                {
                    frm_Setting.Chromium.ExecuteJavascript(func + "(" + JsonConvert.SerializeObject(data, Formatting.None) + ");");
                }));
            }
        }

        private void ShowMessage(string message)
        {
            if (frm_Setting.IsHandleCreated && !frm_Setting.IsDisposed)
            {
                frm_Setting.BeginInvoke(new Action(() => MessageBox.Show(frm_Setting, message)));
            }
        }

        /// <summary>
        /// 打开自动回复创建界面：页面先要求登录帐号
        /// </summary>
        private void sendLoginRequired()
        {
            SendToHtml("LoginRequired", new { state = 1, message = "" });
        }
    }
}
