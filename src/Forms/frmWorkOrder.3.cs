using System;
using System.Drawing;
using System.Windows.Forms;
using WCClient.Code;
using WCClient.Code.Common;
using WCClient.Code.Data;
using WCClient.Code.Models;
using Chromium.Event;
using Newtonsoft.Json;
using Newtonsoft.Json.Linq;
using System.Windows.Forms.Layout;
using System.Drawing.Drawing2D;
using System.Data.Common;
using System.Web;
using System.Runtime.CompilerServices;
using NPOI.SS.Formula.Functions;
using Chromium;
using Net.HtmlUI;

namespace WCClient.Forms
{
    public partial class frmWorkOrder : WinFormium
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

        /// <summary>
        /// The form opens maximized. MinimumSize stops the width going below 1000 pixels, and its
        /// zero height leaves the height unrestricted.
        /// </summary>
        private void InitializeComponent()
        {
            this.SuspendLayout();
            // 
            // frmWorkOrder
            // 
            this.AutoScaleDimensions = new System.Drawing.SizeF(8F, 15F);
            this.AutoScaleMode = System.Windows.Forms.AutoScaleMode.Font;
            this.ClientSize = new System.Drawing.Size(1002, 713);
            this.Location = new System.Drawing.Point(0, 0);
            this.MinimumSize = new System.Drawing.Size(1000, 0);
            this.Name = "frmWorkOrder";
            this.StartPosition = System.Windows.Forms.FormStartPosition.CenterScreen;
            this.Text = "frmWorkOrder";
            this.WindowState = System.Windows.Forms.FormWindowState.Maximized;
            this.Load += new System.EventHandler(this.frmWorkOrder_Load);
            this.ResumeLayout(false);

        }
    }
}
