using System;
using Chromium.WebBrowser;
using WCClient.Code.Data;
using WCClient.Forms;

namespace WCClient.Code.JSObjects
{
    public partial class JsWorkOrderDialogueObject : JSObject
    {
        private frmWorkOrder workOrderForm = null;
        private WorkOrderData workOrderData = null;

        /// <summary>
        /// 工单对话页面调用的方法
        /// </summary>
        internal JsWorkOrderDialogueObject(frmWorkOrder frm)
        {
            this.workOrderForm = frm;
            workOrderData = new WorkOrderData();

            this.AddFunction("JSCreate").Execute += OnJSCreate;
            this.AddFunction("OpenBrowserOrTask").Execute += OpenBrowserOrTask;
            this.AddFunction("ShowWorkOrderDownloadForm").Execute += ShowWorkOrderDownloadForm;
        }
    }
}
