using Net.HtmlUI;
using WCClient.Code.Models;

namespace WCClient.Forms
{
    public partial class frmInteractive : WinFormium
    {
        private System.ComponentModel.IContainer components = null;

        /// <summary>
        /// 互动平台账户(首页取令牌后保存)
        /// </summary>
        internal IPAccountItem IPAccount { get; set; }

        public frmInteractive()
        {
            InitializeComponent();
            // 打开时进入首页模块
            LoadModule("home");
        }
    }
}
