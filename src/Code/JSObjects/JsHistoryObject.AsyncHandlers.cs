/*
 * Implements the handlers that the page's JavaScript calls through the embedded Chromium V8
 * bridge, plus a helper that writes HTML text to disk. Each handler reads its first argument from
 * the event, returns without acting when that argument is missing or empty, and logs any exception
 * instead of letting it escape. Longer work, such as selecting or executing session data and
 * exporting to Excel or HTML, is started through a delegate's BeginInvoke so the handler returns
 * without waiting. The export handlers first show a save dialog, then notify the page through
 * JavaScript, then pass a snapshot of the parent's query state (begin and end time, sql, order) to
 * the background save.
 */
using System;
using System.Web;
using System.Windows.Forms;
using Chromium.Remote.Event;
using Newtonsoft.Json.Linq;
using Newtonsoft.Json;
using Chromium.WebBrowser;
using WCClient.Code.Common;

namespace WCClient.Code.JSObjects
{
    public partial class JsHistoryObject : JSObject
    {
        //写入HTML文件

        public bool WriteHtml(string HtmlBody, string filename)
        {
            // Any exception from the write, such as a bad path or denied access, is swallowed and
            // reported as false; File.WriteAllText creates the file or replaces its contents.
            try
            {
                System.IO.File.WriteAllText(filename, HtmlBody);
                return true;
            }
            catch
            {
                return false;
            }
        }

        #region 异步事件响应

        private void Add_ExecuteJs_Function(object sender, CfrV8HandlerExecuteEventArgs e)
        {
            string script;
            try
            {
                // With no arguments the call is silently ignored, so JavaScript gets no error
                // back.
                if (e.Arguments != null && e.Arguments.Length > 0)
                {
                    script = e.Arguments[0].ToString();
                    if (string.IsNullOrEmpty(script) == false)
                    {
                        // Only a non-empty script is forwarded to the parent for execution.
                        _parent.ExecuteAsync(script);
                    }
                }
            }
            catch (Exception ex)
            {
                LogHelper.Log("异步技术1983调用JavaScript时出错" + ex.ToString());
            }
        }

        private void _HttpGet_Anysc_Function(object sender, CfrV8HandlerExecuteEventArgs e)
        {
            string URL;
            try
            {
                if (e.Arguments != null && e.Arguments.Length > 0)
                {
                    // The argument is URL-decoded before opening, so "%20" becomes a space;
                    // OpenUrl_Anysc_Function below passes its argument through undecoded.
                    URL = HttpUtility.UrlDecode(e.Arguments[0].ToString());
                    if (string.IsNullOrEmpty(URL) == false)
                    {
                        CheckData.OpenBrowser(URL);
                    }
                }
            }
            catch (Exception ex)
            {
                LogHelper.Log("异步技术1993调用JavaScript时出错" + ex.ToString());
            }
        }

        private void OpenUrl_Anysc_Function(object sender, CfrV8HandlerExecuteEventArgs e)
        {
            string URL;
            try
            {
                if (e.Arguments != null && e.Arguments.Length > 0)
                {
                    URL = e.Arguments[0].ToString();
                    if (string.IsNullOrEmpty(URL) == false)
                    {
                        CheckData.OpenBrowser(URL);
                    }
                }
            }
            catch (Exception ex)
            {
                LogHelper.Log("异步技术2074调用JavaScript时出错" + ex.ToString());
            }
        }

        private void GetUpdateFile(object sender, CfrV8HandlerExecuteEventArgs e)
        {
            JObject jo;
            try
            {
                if (e.Arguments != null && e.Arguments.Length > 0)
                {

                    // A malformed JSON string throws here and ends in the log below; a null result
                    // or an object with no properties returns before UpGrade runs.
                    jo = JsonConvert.DeserializeObject<JObject>(e.Arguments[0].ToString());

                    if (jo == null || jo.Count == 0)
                    {
                        return;
                    }
                    UpGrade(_parent, jo);
                }
            }
            catch (Exception ex)
            {
                LogHelper.Log("异步技术1983调用JavaScript时出错" + ex.ToString());
            }
        }


        private void SetHttpURL(object sender, CfrV8HandlerExecuteEventArgs e)
        {
            try
            {
                if (e.Arguments != null && e.Arguments.Length > 0)
                {
                    // StringValue is read directly rather than through ToString as the other
                    // handlers do.
                    _parent.IMAPI_URL = e.Arguments[0].StringValue;
                }
            }
            catch (Exception ex)
            {
                LogHelper.Log("异步技术2063调用JavaScript时出错" + ex.ToString());
            }
        }


        private void Select_Anysc_Function(object sender, CfrV8HandlerExecuteEventArgs e)
        {
            long sessionid;
            try
            {
                if (e.Arguments != null && e.Arguments.Length > 0)
                {
                    // Check_Long converts the V8 value; a result of 0 is treated as no session and
                    // nothing is started.
                    sessionid = CheckData.Check_Long(e.Arguments[0]);
                    if (sessionid == 0)
                    {
                        return;
                    }
                    // SelectData runs off the calling thread, and the captured sessionid is the
                    // value parsed above.
                    new Action(delegate()
                    {
                        SelectData(sessionid);
                    }).BeginInvoke(null, null);
                }
            }
            catch (Exception ex)
            {
                LogHelper.Log("异步技术1825调用JavaScript时出错" + ex.ToString());
            }
        }

        private void ExecuteData_Anysc_Function(object sender, CfrV8HandlerExecuteEventArgs e)
        {
            JObject data;
            long sessionid;
            try
            {
                if (e.Arguments != null && e.Arguments.Length > 0)
                {
                    data = JsonConvert.DeserializeObject<JObject>(e.Arguments[0].ToString());
                    if (data == null)
                    {
                        return;
                    }
                    // The session id comes from the "sessionid" property of the JSON object;
                    // unlike Select_Anysc_Function, a value of 0 is not rejected here.
                    sessionid = CheckData.Check_Long(data["sessionid"]);
                    new Action(delegate()
                    {
                        ExecuteData(data, sessionid);
                    }).BeginInvoke(null, null);
                }
            }
            catch (Exception ex)
            {
                LogHelper.Log("异步技术1838调用JavaScript时出错" + ex.ToString());
            }
        }

        private void Print_Anysc_Function(object sender, CfrV8HandlerExecuteEventArgs e)
        {
            // Whatever the arguments, this handler only opens the browser's developer tools.
            _parent.ShowDevTools();
        }

        #endregion


        //parent 不能只引用一个类，否则无法释放资源。
        private void OutExcel_Anysc_Function(object sender, CfrV8HandlerExecuteEventArgs e)
        {
            System.Windows.Forms.SaveFileDialog saveFileDialog1;

            try
            {
                saveFileDialog1 = new System.Windows.Forms.SaveFileDialog();
                saveFileDialog1.Filter = "Excel 2003(*.xls)|*.xls|Excel 2007以上(*.xlsx)|*.xlsx";
                saveFileDialog1.FileName = Config.DictPath + "数据表.xlsx";

                // Cancelling the dialog returns before the page is notified or any export starts.
                if (saveFileDialog1.ShowDialog() != System.Windows.Forms.DialogResult.OK)
                {
                    return;
                }
                // The page is told about the export before the save begins on another thread.
                _parent.Chromium.ExecuteJavascript("Sys.Run_OutTableHTML('" + ExportTip() + "');");

                string filename = saveFileDialog1.FileName;
                // The parent's query values are copied into locals so the background save uses the
                // values current when the user confirmed, even if the parent changes them later.
                var begin = _parent.beginTime;
                var end = _parent.endTime;
                var sql = _parent.sql;
                var order = _parent.order;
                new Action(delegate()
                {
                    SaveExcel(filename, begin, end, sql, order);
                }).BeginInvoke(null, null);
            }
            catch (Exception ex)
            {
                LogHelper.Log("异步技术2177调用JavaScript时出错" + ex.ToString());
            }
        }


        private void OutExcelByID_Anysc_Function(object sender, CfrV8HandlerExecuteEventArgs e)
        {
            System.Windows.Forms.SaveFileDialog saveFileDialog1;

            try
            {
                // Here the query values are read before the dialog, because the default file name
                // is built from the begin and end dates.
                var begin = _parent.beginTime;
                var end = _parent.endTime;
                var sql = _parent.sql;
                var order = _parent.order;

                saveFileDialog1 = new System.Windows.Forms.SaveFileDialog();
                saveFileDialog1.Filter = "Excel 2003(*.xls)|*.xls|Excel 2007以上(*.xlsx)|*.xlsx";
                // The suggested name joins Config.DictPath, an underscore, the begin date, an
                // underscore and the end date, each date formatted as yyyyMMdd, and ends in
                // ".xlsx".
                saveFileDialog1.FileName = Config.DictPath + "_" + begin.ToString("yyyyMMdd") + "_" + end.ToString("yyyyMMdd") + ".xlsx";

                if (saveFileDialog1.ShowDialog() != System.Windows.Forms.DialogResult.OK)
                {
                    return;
                }
                // The export is written as HTML: ".xlsx" in the chosen name becomes ".html", while
                // a name ending in ".xls" contains no ".xlsx" and is passed on unchanged.
                string publicfilename = saveFileDialog1.FileName.Replace(".xlsx", ".html");
                _parent.Chromium.ExecuteJavascript("Sys.Run_OutTableHTML('" + DumpTip() + "');");

                new Action(delegate()
                {
                    // SaveHtml receives the query values read at the start of this handler.
                    SaveHtml(publicfilename, begin, end, sql, order);
                }).BeginInvoke(null, null);
            }
            catch (Exception ex)
            {
                // Failures before the background work starts, such as building the dialog or the
                // script call, are only logged.
                LogHelper.Log("异步技术2177调用JavaScript时出错" + ex.ToString());
            }
        }
    }
}
