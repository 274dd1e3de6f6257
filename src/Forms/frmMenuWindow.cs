using Net.HtmlUI;
using WCClient.Code.Common;

namespace WCClient.Forms
{
    /// <summary>
    /// 主窗口菜单打开的窗口（名称与标题取窗口的类名）
    /// </summary>
    public class frmMenuWindow : WinFormium
    {
        private System.ComponentModel.IContainer components = null;

        public frmMenuWindow()
        {
            InitializeComponent();
            this.Icon = AppInfo.GetIcon();
        }

        protected override void Dispose(bool disposing)
        {
            if (disposing && (components != null))
            {
                components.Dispose();
            }
            base.Dispose(disposing);
        }

        private void InitializeComponent()
        {
            this.SuspendLayout();
            this.AutoScaleDimensions = new System.Drawing.SizeF(6F, 12F);
            this.AutoScaleMode = System.Windows.Forms.AutoScaleMode.Font;
            this.ClientSize = new System.Drawing.Size(800, 600);
            this.Name = GetType().Name;
            this.StartPosition = System.Windows.Forms.FormStartPosition.CenterScreen;
            this.Text = GetType().Name;
            this.ResumeLayout(false);
        }
    }
}
