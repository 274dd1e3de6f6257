using System.Drawing;
using System.Windows.Forms;
using NetDimension.WinForm;

namespace WCClient.Forms
{
    /// <summary>
    /// 提示框：标题、内容和一个确定按钮
    /// </summary>
    public class frmMessageBox : ModernUIForm
    {
        private Label lblContent;
        private Button btnOK;

        /// <param name="title">标题</param>
        /// <param name="content">内容</param>
        /// <param name="height">窗口高度</param>
        /// <param name="width">窗口宽度</param>
        public frmMessageBox(string title, string content, int height, int width)
        {
            this.Text = title;
            this.ClientSize = new Size(width, height);
            this.FormBorderStyle = FormBorderStyle.FixedDialog;
            this.StartPosition = FormStartPosition.CenterParent;
            this.MaximizeBox = false;
            this.MinimizeBox = false;
            this.ShowInTaskbar = false;

            btnOK = new Button();
            btnOK.Text = "确定";
            btnOK.DialogResult = DialogResult.OK;
            btnOK.Dock = DockStyle.Bottom;

            lblContent = new Label();
            lblContent.Text = content;
            lblContent.TextAlign = ContentAlignment.MiddleCenter;
            lblContent.Dock = DockStyle.Fill;

            this.Controls.Add(lblContent);
            this.Controls.Add(btnOK);
            this.AcceptButton = btnOK;
        }

        /// <summary>
        /// 以模式对话框显示提示
        /// </summary>
        public DialogResult ShowMsgDialog(IWin32Window owner)
        {
            return this.ShowDialog(owner);
        }
    }
}
