using System.ComponentModel;
using System.Drawing;
using System.Windows.Forms;
using Net.HtmlUI;
using WCClient.Code;

namespace WCClient.Forms
{
    partial class frmMPMaterial
    {
        private System.ComponentModel.IContainer components = null;

        /// <summary> 
        /// 清理所有正在使用的资源。
        /// </summary>
        /// <param name="disposing">如果应释放托管资源，为 true；否则为 false。</param>
        protected override void Dispose(bool disposing)
        {
            // Managed components are released only on an explicit Dispose, not on the finalizer
            // path.
            if (disposing)
            {
                // Stays null unless components were created.
                if (components != null)
                {
                    components.Dispose();
                }
            }
            // Runs in both cases so the base form frees its own resources.
            base.Dispose(disposing);
        }

        #region Windows 窗体设计器生成的代码

        /// <summary>
        /// 设计器支持所需的方法 - 不要修改
        /// 使用代码编辑器修改此方法的内容。
        /// </summary>
        private void InitializeComponent()
        {
            this.SuspendLayout();
            this.AutoScaleDimensions = new System.Drawing.SizeF(8F, 15F);
            this.AutoScaleMode = System.Windows.Forms.AutoScaleMode.Font;
            this.ClientSize = new System.Drawing.Size(1006, 721);
            this.Location = new Point(0, 0);
            this.Name = "frmMPMaterial";
            this.StartPosition = FormStartPosition.CenterScreen;
            this.Load += OnLoad;
            this.ResumeLayout(false);
        }
        #endregion
    }
}
