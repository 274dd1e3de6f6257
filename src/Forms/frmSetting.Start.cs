using System;
using System.Web;
using Chromium.Remote.Event;

namespace WCClient.Forms
{
    /// <summary>
    /// 设置：窗体的启动（构造函数）与 LoadModule 用到的页面脚本方法
    /// </summary>
    public partial class frmSetting : Net.HtmlUI.WinFormium
    {
        public frmSetting()
        {
            InitializeComponent();
            this.LoadHandler.OnLoadEnd += OnLoadEnd;
            // 页面菜单调用 LoadModule(module, parms) 打开各设置模块
            this.GlobalObject.AddFunction("LoadModule").Execute += OnLoadModule;
        }

        private void OnLoadModule(object sender, CfrV8HandlerExecuteEventArgs e)
        {
            if (e.Arguments == null || e.Arguments.Length == 0)
            {
                return;
            }
            LoadModule((string)e.Arguments[0], e.Arguments.Length > 1 ? (string)e.Arguments[1] : null);
        }

        /// <summary>
        /// 在页面中执行脚本
        /// </summary>
        private void Execute(string script)
        {
            this.ExecuteJavascript(script);
        }

        /// <summary>
        /// 在页面中显示提示
        /// </summary>
        private void ShowMessage(string message)
        {
            this.ExecuteJavascript("actionResult({error:'true',errmsg:'" + HttpUtility.JavaScriptStringEncode(message) + "'})");
        }
    }
}
