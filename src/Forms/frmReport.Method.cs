/*
 * Builds the report form, hooks its load-end and drag-enter handlers, and exposes four functions
 * to its page: the two Excel exports, a history download request, and a devtools opener.
 * GetHistoryData checks the requested range, stores the page's callback and starts the sync.
 */
using System;
using System.Windows.Forms;
using System.Runtime.InteropServices;
using System.Web;
using Net.HtmlUI;
using Chromium;
using Chromium.WebBrowser;
using Chromium.Event;
using Chromium.Remote;
using Chromium.Remote.Event;
using Newtonsoft.Json;
using Newtonsoft.Json.Linq;
using WCClient.Code;
using WCClient.Code.Common;

namespace WCClient.Forms
{
    public partial class frmReport : WinFormium
    {
        #region 构造函数
        public frmReport()
        {
            InitializeComponent();
            LoadHandler.OnLoadEnd += frmReport_LoadEnd;
            // Every drag-enter event gets a return value of true.
            this.DragHandler.OnDragEnter += (_, args) => { args.SetReturnValue(true); };
            // These names become globals in the page's script context, and each call arrives with
            // its arguments in a CfrV8HandlerExecuteEventArgs.
            Chromium.GlobalObject.AddFunction("fun_loadTotalChatData").Execute += ExportTotalChatData;
            Chromium.GlobalObject.AddFunction("fun_executeReport").Execute += ExportReport;
            Chromium.GlobalObject.AddFunction("fun_getHistoryData").Execute += GetHistoryData;
            Chromium.GlobalObject.AddFunction("devToolsEnabled").Execute += ShowDevToolsFunction;
        }
        #endregion

        #region 方法
        /// <summary>
        /// 获取历史聊天记录以及转接记录
        /// </summary>
        /// <param name="e">包含事件数据的 EventArgs </param>
        private void GetHistoryData(object sender, CfrV8HandlerExecuteEventArgs e)
        {
            try
            {
                // Expects a JSON string with time_type, optional begin_time and end_time, and
                // callback, the script that runs when the sync ends.
                if (e.Arguments != null && e.Arguments.Length > 0)
                {
                    JObject data = JsonConvert.DeserializeObject<JObject>(e.Arguments[0].ToString());
                    if (data != null)
                    {
                        DateTime begin = DateTime.MinValue;
                        DateTime end = DateTime.MinValue;
                        // A refused range ends here without changing the stored callback or range.
                        if (!this.VerifyDateTime(data, ref begin, ref end))
                        {
                            return;
                        }
                        // The callback is stored before the download, so StartDownLoad and its
                        // handlers all run this script.
                        CallBackJS = data["callback"].ToString();
                        StartDownLoad(begin, end);
                    }
                }
            }
            catch (Exception ex)
            {
                LogHelper.Log("[导出历史数据失败]" + ex.ToString());
            }
        }
        #endregion
    }
}
