using System.Drawing;
using System.Windows.Forms;
using NetDimension.WinForm;

namespace WCClient.Forms
{
    /// <summary>
    /// 询问框：标题、内容、确定和取消按钮，确定时 DialogResult 为 OK
    /// </summary>
    public class frmConfirmBox : ModernUIForm
    {
        private Label lblContent;
        private FlowLayoutPanel panButtons;
        private Button btnOK;
        private Button btnCancel;

        /// <param name="title">标题</param>
        /// <param name="content">内容</param>
        /// <param name="height">窗口高度</param>
        /// <param name="width">窗口宽度</param>
        public frmConfirmBox(string title, string content, int height, int width)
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

            btnCancel = new Button();
            btnCancel.Text = "取消";
            btnCancel.DialogResult = DialogResult.Cancel;

            panButtons = new FlowLayoutPanel();
            panButtons.FlowDirection = FlowDirection.RightToLeft;
            panButtons.Dock = DockStyle.Bottom;
            panButtons.Height = btnOK.Height + 12;
            panButtons.Controls.Add(btnCancel);
            panButtons.Controls.Add(btnOK);

            lblContent = new Label();
            lblContent.Text = content;
            lblContent.TextAlign = ContentAlignment.MiddleCenter;
            lblContent.Dock = DockStyle.Fill;

            this.Controls.Add(lblContent);
            this.Controls.Add(panButtons);
            this.AcceptButton = btnOK;
            this.CancelButton = btnCancel;
        }
    }
}
