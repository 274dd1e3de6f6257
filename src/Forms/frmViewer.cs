using System;
using System.Windows.Forms;
using WCClient.Code.Models;

namespace WCClient.Forms
{
    /// <summary>
    /// 查看器：显示页面交来的各项（单键窗体，关闭后再用时重建）
    /// </summary>
    public class frmViewer : Form
    {
        private static frmViewer instance;
        private ListBox listItems;

        public static frmViewer Instance
        {
            get
            {
                if (instance == null || instance.IsDisposed)
                    instance = new frmViewer();
                return instance;
            }
        }

        public frmViewer()
        {
            this.listItems = new ListBox();
            this.listItems.Dock = DockStyle.Fill;
            this.Controls.Add(this.listItems);
            this.Name = "frmViewer";
            this.Text = "frmViewer";
            this.StartPosition = FormStartPosition.CenterScreen;
        }

        /// <summary>
        /// 显示各项
        /// </summary>
        public void ShowViewer(ViewerData data)
        {
            this.listItems.Items.Clear();
            foreach (var item in data.items)
            {
                this.listItems.Items.Add(item.ToString());
            }
            this.Show();
            this.BringToFront();
        }
    }
}
