/*
 * Sets up the work-order form: it applies the window layout, registers three script objects under
 * fixed global names for the page, and attaches the popup and load-end handlers defined alongside
 * the cache code.
 */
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
using WCClient.Code.JSObjects;

namespace WCClient.Forms
{
    public partial class frmWorkOrder : WinFormium
    {
        private System.ComponentModel.IContainer components = null;

        /// <summary>
        /// 打开时要选中的工单（0 表示不选）
        /// </summary>
        public long Selected { get; set; }

        public frmWorkOrder()
        {
            // Runs first so the form properties and the Load handler exist before the script
            // objects and browser handlers are attached.
            InitializeComponent();

            //注册页面对象
            this.GlobalObject.Add("jsWorkOrderObject", new JsWorkOrderObject(this));
            // Each object receives this form, and the page's script reaches it by the given global
            // name.
            this.GlobalObject.Add("jsWorkOrderLeftObject", new JsWorkOrderLeftObject(this));
            this.GlobalObject.Add("jsWorkOrderDialogueObject", new JsWorkOrderDialogueObject(this));

            //禁止弹出新窗口
            this.Chromium.LifeSpanHandler.OnBeforePopup += _Browser_OnBeforePopup;

            //页面加载完成
            this.LoadHandler.OnLoadEnd += Chromium_LoadEnd;
        }

        /// <summary>
        /// The components container is released only when managed resources are being disposed, and
        /// the base dispose runs in either case.
        /// </summary>
        protected override void Dispose(bool disposing)
        {
            if (disposing && (components != null))
            {
                components.Dispose();
            }
            base.Dispose(disposing);
        }

        /// <summary>
        /// The form opens maximized and centered, with a minimum width of 1000 and no minimum
        /// height, and Load is wired to the dev-tools hot-key registration.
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
