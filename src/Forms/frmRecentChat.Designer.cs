using Net.HtmlUI;
using System;
using System.ComponentModel;
using System.Diagnostics.CodeAnalysis;
using System.Drawing;
using System.Windows.Forms;
using WCClient.Code;
using Chromium;
using Chromium.Event;
using WCClient.Code.Common;

namespace WCClient.Forms
{
    /// <summary>
    /// 首页
    /// </summary>
    partial class frmRecentChat
    {
        private System.ComponentModel.IContainer components = null;

        protected override void Dispose(bool disposing)
        {
            if (disposing && (components != null))
            {
                components.Dispose();
            }

            base.Dispose(disposing);
        }

        #region Windows Form Designer generated code

        private void InitializeComponent()
        {
            this.SuspendLayout();
            this.AutoScaleDimensions = new System.Drawing.SizeF(6F, 12F);
            this.AutoScaleMode = System.Windows.Forms.AutoScaleMode.Font;
            this.ClientSize = new System.Drawing.Size(1208, 729);
            this.Name = "Form";
            this.StartPosition = FormStartPosition.CenterScreen;
            this.Text = "Form";
            this.Load += new System.EventHandler(this.frmRecentChat_Load);
            this.ResumeLayout(false);
        }

        #endregion
    }
}
