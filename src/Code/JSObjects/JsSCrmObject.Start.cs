using System;
using Chromium.Remote.Event;
using Chromium.WebBrowser;
using WCClient.Code.Common;
using WCClient.Forms;

namespace WCClient.Code.JSObjects
{
    /// <summary>
    /// SCRM 线索页面调用的方法
    /// </summary>
    public partial class JsSCrmObject : JSObject
    {
        private frmSCRM scrmForm = null;

        internal JsSCrmObject(frmSCRM frm)
        {
            scrmForm = frm;

            this.AddFunction("u_SCRMDataSubmitFromJS").Execute += OnDataSubmit;
            this.AddFunction("u_SCRMDataObjectSubmitFromJS").Execute += OnDataObjectSubmit;
            this.AddFunction("ExportClues").Execute += OnExportClues;
        }

        /// <summary>
        /// 查询线索列表（参数：条件的JSON文本，含 pageindex、pagesize）
        /// </summary>
        private void OnDataSubmit(object sender, CfrV8HandlerExecuteEventArgs e)
        {
            if (e.Arguments == null || e.Arguments.Length == 0)
                return;
            string filter = e.Arguments[0].ToString();
            new Action(() => u_SCRMDataSubmitFromJS(filter)).BeginInvoke(null, null);
        }

        /// <summary>
        /// 保存线索（参数：线索字段的JSON文本）
        /// </summary>
        private void OnDataObjectSubmit(object sender, CfrV8HandlerExecuteEventArgs e)
        {
            if (e.Arguments == null || e.Arguments.Length == 0)
                return;
            string filter = e.Arguments[0].ToString();
            new Action(() => u_SCRMDataObjectSubmitFromJS(filter)).BeginInvoke(null, null);
        }

        // 计算页数
        private int GetPageCount(int total, int pageSize)
        {
            if (total == 0 || pageSize == 0)
                return 0;
            return total / pageSize + (total % pageSize == 0 ? 0 : 1);
        }
    }
}
