/*
 * Handlers in this part of JsCrmObject answer calls from page script in the embedded Chromium
 * browser. Each one reads the first argument from CfrV8HandlerExecuteEventArgs, usually as JSON.
 * It then opens a WinForms dialog, calls a helper, sets a return value for the script, or runs
 * script back in the page through mBrowser. The largest handler, the CRM export, checks
 * permission, asks for a target file, fetches records page by page through BackgroundProcess into
 * one shared DataTable, and then queues the Excel export. Most handlers catch any exception and
 * show it in a message box prefixed with the class name.
 */
using System;
using System.Data;
using System.Linq;
using System.Text;
using System.Threading;
using Chromium.Remote.Event;
using Chromium;
using Chromium.WebBrowser;
using System.Windows.Forms;
using Newtonsoft.Json;
using WCClient.Code.Router;
using Newtonsoft.Json.Linq;
using WCClient.Properties;
using ICSharpCode.SharpZipLib.Zip;
using WCClient.Code.JSObjects.Utils;

namespace WCClient.Code.JSObjects
{
    public partial class JsCrmObject : JSObject
    {
        /// <summary>
        /// Exports CRM records to an .xlsx file chosen by the user. Only EnumOperatorPermission.k7
        /// may continue; any other permission gets a page message and nothing else happens.
        /// </summary>
        void customgetERPDataTAsyncEvent(object senders, CfrV8HandlerExecuteEventArgs e)
        {
            try
            {
                // The check runs before the save dialog, so a user without permission is never
                // asked for a file.
                if (Config.Permission != EnumOperatorPermission.k7)
                {
                    mBrowser.ExecuteScriptAsync("showMessage(\"" + Resources.CrmExportNoPermission + "\")");
                    return;
                }
                SaveFileDialog savedia = new SaveFileDialog();
                savedia.Filter = Resources.ExcelFileFilter;
                savedia.FileName = Resources.CrmExportFileName + ".xlsx";
                // Cancelling the dialog ends the handler quietly, with no message.
                if (savedia.ShowDialog() != DialogResult.OK)
                {
                    return;
                }
                var filename = savedia.FileName;
                if (e.Arguments != null && e.Arguments.Length > 0)
                {
                    // The argument is a JSON object: "total" is sent to the server as totalCount,
                    // and "page" is the record count used to compute how many pages to fetch.
                    var jarray = JsonConvert.DeserializeObject<JObject>(e.Arguments[0].ToString());
                    int number = Convert.ToInt32(jarray["total"]);
                    int pagesize = 100;
                    var totalcount = Convert.ToInt32(jarray["page"]);
                    // Page count is rounded up so a partial last page is still fetched. For
                    // example, page=250 gives 250/100 = 2.5, which becomes 3 requests; page=0
                    // gives 0, so the loop body never runs.
                    int total = (int)Math.Ceiling((double)totalcount / pagesize);
                    // The progress message is shown only once, as page 1 of total, before any page
                    // is fetched.
                    mBrowser.ExecuteScriptAsync("showProgress(\"" + string.Format(Resources.CrmExportProgress, 1, total) + "\")");
                    // Every column is typed as string. The column names must match the keys
                    // written in the doWhile callback below, or NewRow assignments will throw.
                    DataTable dt = new DataTable();
                    /**/
                    dt.Columns.Add( "submitcompany", typeof(string));
                    dt.Columns.Add("contractcode", typeof(string));
                    dt.Columns.Add("order", typeof(string));
                    dt.Columns.Add("domain", typeof(string));
                    dt.Columns.Add("customname", typeof(string));
                    /**/                   
                    dt.Columns.Add("contractcontent", typeof(string));                   
                    dt.Columns.Add("billdate", typeof(string));
                    
                    dt.Columns.Add("billno", typeof(string));
                    dt.Columns.Add("departname", typeof(string));
                    dt.Columns.Add("billtitle", typeof(string));
                    
                    dt.Columns.Add("serviceuser", typeof(string));
                    /**/
                    dt.Columns.Add("customid", typeof(string));
                    dt.Columns.Add("version", typeof(string));
                    dt.Columns.Add("pcqty", typeof(string));
                    dt.Columns.Add("qty", typeof(string));
                    dt.Columns.Add("creator", typeof(string));
                    dt.Columns.Add("feedbackdate", typeof(string));
                    dt.Columns.Add("screenname", typeof(string));
                    dt.Columns.Add("characteristics", typeof(string));
                    dt.Columns.Add("properties", typeof(string));
                    dt.Columns.Add("tagable", typeof(string));
                    dt.Columns.Add("remarks", typeof(string));
                    dt.Columns.Add("copywriting", typeof(string));
                    /**/
                    var datacrm = dt;
                    Run(() =>
                    {
                        // pageIndex is 1-based and runs up to and including total, matching the
                        // pageIndex sent in each request.
                        for (int pageindex = 1; pageindex <= total; pageindex++)
                        {
                            // Waits half a second before queuing each page request, so requests
                            // are spaced out.
                            Thread.Sleep(500);

                            JObject jobject = new JObject();
                            jobject["totalCount"] = number;
                            jobject["pageIndex"] = pageindex;
                            jobject["pageSize"] = pagesize;
                            // Each "doWhile" callback expects args[0] to be a JSON object whose
                            // "content" array holds one object per record; each record becomes one
                            // row.
                            BackgroundProcess.RunProcess("doWhile", null, jobject, (name, args) =>
                            {
                                JObject jResult = JsonConvert.DeserializeObject<JObject>(args[0].ToString());
                                JArray ja = (JArray)jResult["content"];
                                foreach (JObject data in ja)
                                {
                                    var newRow = datacrm.NewRow();
                                    newRow["submitcompany"] = data["submitcompany"];
                                    newRow["contractcode"] = data["contractcode"];
                                    newRow["order"] = data["order"];
                                    newRow["domain"] = data["domain"];
                                    newRow["customname"] = data["customname"];
                                    /**/
                                    newRow["contractcontent"] = data["contractcontent"];                                                                
                                    newRow["billdate"] = data["billdate"];

                                    // The only field whose source key differs from its column
                                    // name: the server's "bill_no" fills the "billno" column.
                                    newRow["billno"] = data["bill_no"];
                                    newRow["departname"] = data["departname"];
                                    newRow["billtitle"] = data["billtitle"];

                                    newRow["serviceuser"] = data["serviceuser"];
                                    /**/
                                    newRow["customid"] = data["customid"];
                                    newRow["version"] = data["version"];
                                    newRow["pcqty"] = data["pcqty"];
                                    newRow["qty"] = data["qty"];
                                    newRow["creator"] = data["creator"];
                                    newRow["feedbackdate"] = data["feedbackdate"];
                                    newRow["screenname"] = data["screenname"];
                                    newRow["characteristics"] = data["characteristics"];
                                    newRow["properties"] = data["properties"];
                                    newRow["tagable"] = data["tagable"];
                                    newRow["remarks"] = data["remarks"];
                                    newRow["copywriting"] = data["copywriting"];
                                    datacrm.Rows.Add(newRow);
                                }
                            }, (progress) =>
                            {
                            });
                        }

                        // Queued after all page requests have been issued. Its callback queues the
                        // "export" process, which writes datacrm to the chosen filename.
                        BackgroundProcess.RunProcess("WaitToRun", null, null, (name, args) =>
                        {
                            //将数据导出
                            if (Config.Permission != EnumOperatorPermission.k7)
                                BackgroundProcess.RunProcess("export", null, datacrm, (name1, agrs2) =>
                                {
                                    // The two branches differ only in the third argument passed to
                                    // ExcelHelper, which is chosen by the current permission.
                                    ExcelHelper.DataToExcelWithNameCrM(datacrm, false, "销售合同", filename, "CRM数据", "CRM数据");
                                }, null);
                            else
                                BackgroundProcess.RunProcess("export", null, datacrm, (name1, agrs2) =>
                                {
                                    ExcelHelper.DataToExcelWithNameCrM(datacrm, false, "数据", filename, "CRM数据", "CRM数据");
                                }, null);
                        }, null);
                    });
                }
            }
            catch (System.Exception ex)
            {
                // Any failure in this setup path, including bad JSON or a non-numeric total or
                // page, is reported in a message box.
                MessageBox.Show("JsCrmObject:CRM单统报表生成失败" + ex.ToString());
            }
        }


        /// <summary>
        /// Looks up a customer by "customid" from the JSON argument. It sets the script return
        /// value to the "success" field of the lookup result. With no argument it does nothing and
        /// sets no return value.
        /// </summary>
        void searchCustomInfoSyncEvent(object senders, CfrV8HandlerExecuteEventArgs e)
        {
            if (e.Arguments != null && e.Arguments.Length > 0)
            {
                JObject result = JsonConvert.DeserializeObject<JObject>(e.Arguments[0].ToString());
                Run(() =>
                {
                    // JTokenHelper.GetString reads "customid" from the parsed object; the lookup
                    // callback receives the result JSON and a failure flag, and the flag is not
                    // consulted.
                    ArticleCenter.Instance.SearchCustomInfo(JTokenHelper.GetString(result,"customid"), (jres, isfail) =>
                    {
                        Run(() =>
                        {
                            // Setting the return value is wrapped in Run, like the other handlers
                            // that set one.
                            e.SetReturnValue(jres["success"]);
                        });
                    });
                });
            }
        }


        /// <summary>
        /// Takes a JSON array from the page and passes it to the router's result dialog. A null or
        /// empty array returns without showing anything.
        /// </summary>
        void tagEditPop(object senders, CfrV8HandlerExecuteEventArgs e)
        {
            try
            {
                if (e.Arguments != null && e.Arguments.Length > 0)
                {
                    JArray data = JsonConvert.DeserializeObject<JArray>(e.Arguments[0].ToString());
                    // DeserializeObject returns null for a JSON null, so both null and [] are
                    // filtered here.
                    if (data == null || data.Count() == 0)
                    {
                        return;
                    }
                    Run(() =>
                    {
                        RouterEvents.DialogShowResult(mBrowser, data);
                    });
                }
            }
            catch (System.Exception ex)
            {
                MessageBox.Show("JsCrmObject:tagEditPop:" + ex.ToString());
            }
        }


        /// <summary>
        /// Parses a JSON object and opens the client overview parameters dialog for it; a JSON null
        /// skips the dialog.
        /// </summary>
        void gotoClientWybing(object senders, CfrV8HandlerExecuteEventArgs e)
        {
            try
            {
                if (e.Arguments != null && e.Arguments.Length > 0)
                {
                    JObject data = JsonConvert.DeserializeObject<JObject>(e.Arguments[0].ToString());
                    if (data != null)
                    {
                        ClientOvParamsOverViewDialog.ShowClientOvParamsDialog(mBrowser, data);
                    }
                }
            }
            catch (System.Exception ex)
            {
                MessageBox.Show("JsCrmObject:gotoClientWybing:" + ex.ToString());
            }
        }


        /// <summary>
        /// Returns to the page the result of FileDownLoadHelper.CheckDown for the "customid" in the
        /// JSON argument.
        /// </summary>
        void checkTagName(object senders, CfrV8HandlerExecuteEventArgs e)
        {
            try
            {
                if (e.Arguments != null && e.Arguments.Length > 0)
                {
                    JObject data = JsonConvert.DeserializeObject<JObject>(e.Arguments[0].ToString());
                    if (data != null)
                    {
                        // Convert.ToString on the token turns a missing or null "customid" into an
                        // empty or null string rather than throwing.
                        var customid = Convert.ToString(data["customid"]);
                        Run(() =>
                        {
                            e.SetReturnValue(FileDownLoadHelper.CheckDown(customid));
                        });
                    }
                }
            }
            catch (System.Exception ex)
            {
                MessageBox.Show("JsCrmObject:checkTagName:" + ex.ToString());
            }
        }


        /// <summary>
        /// Calls CrmNoticeInfo.prototype.tagDown in the page with the given customid as its single
        /// argument; an empty id returns early.
        /// </summary>
        void goTagDown(object sender, CfrV8HandlerExecuteEventArgs e)
        {
            try
            {
                if (e.Arguments != null && e.Arguments.Length > 0)
                {
                    var customid = Convert.ToString(e.Arguments[0]);
                    if (string.IsNullOrEmpty(customid))
                    {
                        return;
                    }
                    // An all-digit id is inserted as a bare number literal. Anything else is
                    // JSON-encoded into a quoted, escaped string literal so the generated script
                    // stays valid. For example, 123 gives tagDown(123), while ab"c gives
                    // tagDown("ab\"c"). All is only reached with a non-empty id, because of the
                    // check above.
                    var customidLiteral = customid.All(c => c >= '0' && c <= '9')
                        ? customid
                        : JsonConvert.SerializeObject(customid);
                    Run(() =>
                    {
                        mBrowser.ExecuteScriptAsync("CrmNoticeInfo.prototype.tagDown(" + customidLiteral + ")");
                    });
                }
            }
            catch (System.Exception ex)
            {
                MessageBox.Show("JsCrmObject:goTagDown:" + ex.ToString());
            }
        }


        /// <summary>
        /// Parses a JSON object and opens the custom sync dialog for it; a JSON null skips the
        /// dialog.
        /// </summary>
        void gotoClientWync(object senders, CfrV8HandlerExecuteEventArgs e)
        {
            try
            {
                if (e.Arguments != null && e.Arguments.Length > 0)
                {
                    var data = JsonConvert.DeserializeObject<JObject>(e.Arguments[0].ToString());
                    if (data != null)
                    {
                        WyncClientDialog.ShowCustomSyncDialog(mBrowser, data);
                    }
                }
            }
            catch (System.Exception ex)
            {
                MessageBox.Show("JsCrmObject:gotoClientWync:" + ex.ToString());
            }
        }


        void gotoTaskWync(object senders, CfrV8HandlerExecuteEventArgs e)
        {
            try
            {
                if (e.Arguments != null && e.Arguments.Length > 0)
                {
                    // A value that cannot be converted to int throws here and is reported by the
                    // catch block, so the dialog is not opened.
                    int taskid = Convert.ToInt32(e.Arguments[0]);
                    WyncTaskDialog.ShowWyncTaskDialog(mBrowser, taskid);
                }
            }
            catch (System.Exception ex)
            {
                MessageBox.Show("JsCrmObject:gotoTaskWync:" + ex.ToString());
            }
        }

        /// <summary>
        /// Opens the Chromium developer tools for the hosted browser. There is no argument check or
        /// error handling.
        /// </summary>
        void debugTest(object senders, CfrV8HandlerExecuteEventArgs e)
        {
            mBrowser.ShowDevTools();
        }

      
    }
}
