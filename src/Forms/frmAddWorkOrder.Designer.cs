using System;
using System.Windows.Forms;

namespace WCClient.Forms
{
    public partial class frmAddWorkOrder
    {
        private System.ComponentModel.IContainer components = null;

        private void InitializeComponent()
        {
            this.SuspendLayout();
            // 
            // frmAddWorkOrder
            // 
            this.AutoScaleDimensions = new System.Drawing.SizeF(6F, 12F);
            this.AutoScaleMode = System.Windows.Forms.AutoScaleMode.Font;
            this.ClientSize = new System.Drawing.Size(586, 682);
            this.Margin = new System.Windows.Forms.Padding(2, 2, 2, 2);
            this.Name = "frmAddWorkOrder";
            this.StartPosition = System.Windows.Forms.FormStartPosition.CenterScreen;
            this.Text = "frmAddWorkOrder";
            this.FormClosing += new System.Windows.Forms.FormClosingEventHandler(this.frmAddWorkOrder_FormClosing);
            this.Load += new System.EventHandler(this.frmAddWorkOrder_Load);
            this.ResumeLayout(false);
        }
    }
}
