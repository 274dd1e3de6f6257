using System.Drawing;
using System.Windows.Forms;
using WCClient.Code.Common;

namespace WCClient.Forms
{
    /// <summary>
    /// 右下角的提示窗口：显示一条提示(未读、敏感词等)，不抢焦点（单键窗体，关闭后再用时重建）
    /// </summary>
    public class frmNotice : Form
    {
        private static frmNotice instance;
        private Label lblNotice;

        public static frmNotice Instance
        {
            get
            {
                if (instance == null || instance.IsDisposed)
                    instance = new frmNotice();
                return instance;
            }
        }

        public frmNotice()
        {
            this.lblNotice = new Label();
            this.lblNotice.Dock = DockStyle.Fill;
            this.lblNotice.TextAlign = ContentAlignment.MiddleCenter;
            this.Controls.Add(this.lblNotice);
            this.Name = "frmNotice";
            this.Text = "frmNotice";
            this.Icon = AppInfo.GetIcon();
            this.ClientSize = new Size(280, 120);
            this.FormBorderStyle = FormBorderStyle.FixedToolWindow;
            this.ShowInTaskbar = false;
            this.TopMost = true;
            this.StartPosition = FormStartPosition.Manual;
            Rectangle area = Screen.PrimaryScreen.WorkingArea;
            this.Location = new Point(area.Right - this.Width, area.Bottom - this.Height);
        }

        protected override bool ShowWithoutActivation
        {
            get { return true; }
        }

        /// <summary>
        /// 显示提示
        /// </summary>
        /// <param name="id">提示编号(消息编号，或调用方新建的 GUID)；窗口只显示最新的一条</param>
        /// <param name="text">提示内容</param>
        public void ShowNotice(string id, string text)
        {
            this.lblNotice.Text = text;
            this.Show();
        }
    }
}
