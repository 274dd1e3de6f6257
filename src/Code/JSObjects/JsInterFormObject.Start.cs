using System;
using System.Runtime.CompilerServices;
using Chromium.Remote.Event;
using Chromium.WebBrowser;
using Newtonsoft.Json;
using Newtonsoft.Json.Linq;
using WCClient.Code.Common;
using WCClient.Forms;

namespace WCClient.Code.JSObjects
{
    public partial class JsInterFormObject : JSObject
    {
        private frmInteractive frm;

        /// <summary>
        /// 构造函数
        /// </summary>
        /// <param name="frm"></param>
        [MethodImpl(MethodImplOptions.NoInlining)]
        internal JsInterFormObject(frmInteractive frm)
        {
            // Every handler below goes through this form. Callers in the page use the quoted name
            // passed to AddFunction, not the C# method name; several pairs differ, so renaming a
            // method does not change the page API.
            this.frm = frm;
            // 构造函数搬自 WeltaLia/Code/JSObjects/JsInterFormObject.cs(本类唯一的构造函数)。
            // 注释掉的函数不绑定：十九个处理方法哪里都没有；五个(截图、插件、导出 Excel/PDF、Markdown)只在 WeltaLia 的别家
            // 产品文件里(WeltaLia.Controls/Plugin/Forms)，绑定即是编造。表单批次列表(getBatchList)见 GetBatchList
            #region validateToken
            // this.AddFunction("validateToken").Execute += new CfrV8HandlerExecuteEventHandler(this.GOomJhsahRI);
            #endregion validateToken
            #region selectRow
            // this.AddFunction("selectRow").Execute += new CfrV8HandlerExecuteEventHandler(this.RCPmJVWDCja);
            #endregion selectRow
            #region printScreenshot
            // this.AddFunction("printScreenshot").Execute += new CfrV8HandlerExecuteEventHandler(this.YE5mJvYQL0O);
            #endregion printScreenshot
            #region hasRequestPrint
            // this.AddFunction("hasRequestPrint").Execute += new CfrV8HandlerExecuteEventHandler(this.mBfmJlcofmS);
            #endregion hasRequestPrint
            #region executePlugin
            // The page calls this as executePlugin, but it runs the PDF export handler.
            // this.AddFunction("executePlugin").Execute += new CfrV8HandlerExecuteEventHandler(this.ExecuteHtmlToPdf);
            #endregion executePlugin
            #region executePluginWithFiles
            // this.AddFunction("executePluginWithFiles").Execute += new CfrV8HandlerExecuteEventHandler(this.ExecutePluginWithFiles);
            #endregion executePluginWithFiles
            #region exportMarkdown
            // The page calls this as exportMarkdown, but it opens a file picker and sends back a
            // path instead of exporting anything.
            // this.AddFunction("exportMarkdown").Execute += new CfrV8HandlerExecuteEventHandler(this.OpenMarkdownFile);
            #endregion exportMarkdown
            #region exportExcelFile
            // this.AddFunction("exportExcelFile").Execute += new CfrV8HandlerExecuteEventHandler(this.ExportExcelFile);
            #endregion exportExcelFile
            #region uploadAttachment
            // this.AddFunction("uploadAttachment").Execute += new CfrV8HandlerExecuteEventHandler(this.gv1mJGFwFH7);
            #endregion uploadAttachment
            #region selectAttach
            // this.AddFunction("selectAttach").Execute += new CfrV8HandlerExecuteEventHandler(this.zX8mJfXLLRN);
            #endregion selectAttach
            #region loadPdfView
            // this.AddFunction("loadPdfView").Execute += new CfrV8HandlerExecuteEventHandler(this.hOnmJ39TF8c);
            #endregion loadPdfView
            #region getBatchList
            this.AddFunction("getBatchList").Execute += new CfrV8HandlerExecuteEventHandler(this.GetBatchList);
            #endregion getBatchList
            #region getBatchFormHtml
            // this.AddFunction("getBatchFormHtml").Execute += new CfrV8HandlerExecuteEventHandler(this.LWkmJ6G5wQj);
            #endregion getBatchFormHtml
            #region getRequestPrintConfig
            // this.AddFunction("getRequestPrintConfig").Execute += new CfrV8HandlerExecuteEventHandler(this.s4qmJwlZP9S);
            #endregion getRequestPrintConfig
            #region saveRequestPrintConfig
            // this.AddFunction("saveRequestPrintConfig").Execute += new CfrV8HandlerExecuteEventHandler(this.LCMmJqZdCkg);
            #endregion saveRequestPrintConfig
            #region dataPrintScreenshot
            // this.AddFunction("dataPrintScreenshot").Execute += new CfrV8HandlerExecuteEventHandler(this.SavePageScreenshot);
            #endregion dataPrintScreenshot
            #region showjgnotify
            // this.AddFunction("showjgnotify").Execute += new CfrV8HandlerExecuteEventHandler(this.FF1mJSEXMbV);
            #endregion showjgnotify
            #region getTsTeams
            // this.AddFunction("getTsTeams").Execute += new CfrV8HandlerExecuteEventHandler(this.wdZmJJfK5Or);
            #endregion getTsTeams
            #region getRoles
            // this.AddFunction("getRoles").Execute += new CfrV8HandlerExecuteEventHandler(this.hgUmJBbbd1t);
            #endregion getRoles
            #region showJsLog
            // this.AddFunction("showJsLog").Execute += new CfrV8HandlerExecuteEventHandler(this.a70mJHqREPU);
            #endregion showJsLog
            #region jsFunction1
            // this.AddFunction("jsFunction1").Execute += new CfrV8HandlerExecuteEventHandler(this.Wn7mJZRHFuC);
            #endregion jsFunction1
            #region jsFunction2
            // this.AddFunction("jsFunction2").Execute += new CfrV8HandlerExecuteEventHandler(this.MsUmJOOs2Os);
            #endregion jsFunction2
            #region jsFunction3
            // this.AddFunction("jsFunction3").Execute += new CfrV8HandlerExecuteEventHandler(this.ej4mJUBss5C);
            #endregion jsFunction3
            #region jsFunction4
            // this.AddFunction("jsFunction4").Execute += new CfrV8HandlerExecuteEventHandler(this.yZSmJAfUf95);
            #endregion jsFunction4
            #region jsFunction5
            // this.AddFunction("jsFunction5").Execute += new CfrV8HandlerExecuteEventHandler(this.xoWmJMGFw9H);
            #endregion jsFunction5
        }

        /// <summary>
        /// getBatchList：获取表单批次列表，页面的参数交给互动平台(接口名即页面函数名)，平台的回答原样返回页面
        /// </summary>
        [MethodImpl(MethodImplOptions.NoInlining)]
        private void GetBatchList(object sender, CfrV8HandlerExecuteEventArgs e)
        {
            try
            {
                JObject data = null;
                if (e.Arguments != null && e.Arguments.Length > 0)
                {
                    data = JsonConvert.DeserializeObject<JObject>(e.Arguments[0].ToString());
                }
                // 无令牌时平台请求返回空字符串
                e.SetReturnValue(frm.Inter_Token_HttpRequest("getBatchList", "getBatchList", data, ""));
            }
            catch (Exception ex)
            {
                LogHelper.Log("getBatchList:" + ex.ToString());
            }
        }
    }
}
