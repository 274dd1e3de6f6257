using System.Drawing;
using System.Windows.Forms;
using Net.HtmlUI;

namespace WCClient.Forms
{
    /// <summary>
    /// 群发任务的编辑窗口(云任务页面 editTask 打开)
    /// </summary>
    public class frmMassLabel : WinFormium
    {
        /// <summary>
        /// 编辑的任务项编号(页面的 itemid)
        /// </summary>
        public int ID { get; set; }

        public frmMassLabel()
        {
            this.ClientSize = new Size(1006, 721);
            this.Name = "frmMassLabel";
            this.StartPosition = FormStartPosition.CenterScreen;
        }
    }
}
