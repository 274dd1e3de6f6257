/*
 * Exposes named JavaScript functions to a Chromium page and routes each call to a handler on this
 * object. Most handlers parse the first argument as a JSON object, and some show a Windows Forms
 * file dialog. Each then hands a named request with an anonymous payload to the form passed to the
 * constructor, through its SNPPNMB78UAHXBKRBGL1 method. That hand-off is queued with
 * Action.BeginInvoke, so it runs on a thread-pool thread after the script call has returned, and
 * most handlers wrap it in the form's WUymJixWpsg call. Failures are written to a log file instead
 * of reaching the page, and no handler shown sets a return value for the script.
 */
using System;
using System.Data.SQLite;
using System.IO;
using Chromium.Remote;
using Chromium.Remote.Event;
using System.Web;
using System.Windows.Forms;
using WeltaLia.Controls.Chat;
using WeltaLia.Controls.PhotoAlbum;
using WeltaLia.Forms;
using WeltaLia.Plugin.RichTextEditor;
using WeltaLia.Controls.Paper.Module;
using System.Media;
using System.Runtime.CompilerServices;
using Chromium.WebBrowser;
using Chromium;
using Newtonsoft.Json.Linq;
using Newtonsoft.Json;

namespace WeltaLia.Code.JSObjects
{
    public partial class JsInterFormObject : JSObject
    {

        #region private members   

        /// <summary>
        /// 当前选择数据行时间ticks
        /// </summary>
        private long selectedRowTicks = 0;
        /// <summary>
        /// 当前选择的数据id
        /// </summary>
        private string selectedDataId = string.Empty;
        /// <summary>
        /// 当前选择的数据行号
        /// </summary>
        private int selectedRowIndex = 0;

        #endregion private members 



        /// <summary>
        /// 构造函数
        /// </summary>
        /// <param name="frm"></param>
        [MethodImpl(MethodImplOptions.NoInlining)]
        internal JsInterFormObject(frmInteractive frm)
        {
            // The form is stored before any function is registered, because every handler below
            // reaches it through this field when page script later calls the function.
            this.lIKmJL69XmS = frm;
            #region validateToken
            // Each AddFunction call publishes a function under the given name and subscribes a
            // handler to its Execute event; the script name and the handler name need not match.
            this.AddFunction("validateToken").Execute += new CfrV8HandlerExecuteEventHandler(this.GOomJhsahRI);
            #endregion validateToken
            #region selectRow
            this.AddFunction("selectRow").Execute += new CfrV8HandlerExecuteEventHandler(this.RCPmJVWDCja);
            #endregion selectRow
            #region printScreenshot
            this.AddFunction("printScreenshot").Execute += new CfrV8HandlerExecuteEventHandler(this.YE5mJvYQL0O);
            #endregion printScreenshot
            #region hasRequestPrint
            this.AddFunction("hasRequestPrint").Execute += new CfrV8HandlerExecuteEventHandler(this.mBfmJlcofmS);
            #endregion hasRequestPrint
            #region executePlugin
            // The script name executePlugin is bound to ExecuteHtmlToPdf, not to a method with a
            // plugin name, so script calling executePlugin ends in an executephtmltopdf request.
            this.AddFunction("executePlugin").Execute += new CfrV8HandlerExecuteEventHandler(this.ExecuteHtmlToPdf);
            #endregion executePlugin
            #region executePluginWithFiles
            this.AddFunction("executePluginWithFiles").Execute += new CfrV8HandlerExecuteEventHandler(this.ExecutePluginWithFiles);
            #endregion executePluginWithFiles
            #region exportMarkdown
            // The script name exportMarkdown is bound to OpenMarkdownFile, which shows an open
            // dialog rather than a save dialog.
            this.AddFunction("exportMarkdown").Execute += new CfrV8HandlerExecuteEventHandler(this.OpenMarkdownFile);
            #endregion exportMarkdown
            #region exportExcelFile
            this.AddFunction("exportExcelFile").Execute += new CfrV8HandlerExecuteEventHandler(this.ExportExcelFile);
            #endregion exportExcelFile
            #region uploadAttachment
            this.AddFunction("uploadAttachment").Execute += new CfrV8HandlerExecuteEventHandler(this.gv1mJGFwFH7);
            #endregion uploadAttachment
            #region selectAttach
            this.AddFunction("selectAttach").Execute += new CfrV8HandlerExecuteEventHandler(this.zX8mJfXLLRN);
            #endregion selectAttach
            #region loadPdfView
            this.AddFunction("loadPdfView").Execute += new CfrV8HandlerExecuteEventHandler(this.hOnmJ39TF8c);
            #endregion loadPdfView
            #region getBatchList
            this.AddFunction("getBatchList").Execute += new CfrV8HandlerExecuteEventHandler(this.GMlmJjEBxCs);
            #endregion getBatchList
            #region getBatchFormHtml
            this.AddFunction("getBatchFormHtml").Execute += new CfrV8HandlerExecuteEventHandler(this.LWkmJ6G5wQj);
            #endregion getBatchFormHtml
            #region getRequestPrintConfig
            this.AddFunction("getRequestPrintConfig").Execute += new CfrV8HandlerExecuteEventHandler(this.s4qmJwlZP9S);
            #endregion getRequestPrintConfig
            #region saveRequestPrintConfig
            this.AddFunction("saveRequestPrintConfig").Execute += new CfrV8HandlerExecuteEventHandler(this.LCMmJqZdCkg);
            #endregion saveRequestPrintConfig
            #region dataPrintScreenshot
            // dataPrintScreenshot is the script entry for SavePageScreenshot below.
            this.AddFunction("dataPrintScreenshot").Execute += new CfrV8HandlerExecuteEventHandler(this.SavePageScreenshot);
            #endregion dataPrintScreenshot
            #region showjgnotify
            this.AddFunction("showjgnotify").Execute += new CfrV8HandlerExecuteEventHandler(this.FF1mJSEXMbV);
            #endregion showjgnotify
            #region getTsTeams
            this.AddFunction("getTsTeams").Execute += new CfrV8HandlerExecuteEventHandler(this.wdZmJJfK5Or);
            #endregion getTsTeams
            #region getRoles
            this.AddFunction("getRoles").Execute += new CfrV8HandlerExecuteEventHandler(this.hgUmJBbbd1t);
            #endregion getRoles
            #region showJsLog
            this.AddFunction("showJsLog").Execute += new CfrV8HandlerExecuteEventHandler(this.a70mJHqREPU);
            #endregion showJsLog
            #region jsFunction1
            // jsFunction1 through jsFunction5 are registered the same way, each with its own
            // handler.
            this.AddFunction("jsFunction1").Execute += new CfrV8HandlerExecuteEventHandler(this.Wn7mJZRHFuC);
            #endregion jsFunction1
            #region jsFunction2
            this.AddFunction("jsFunction2").Execute += new CfrV8HandlerExecuteEventHandler(this.MsUmJOOs2Os);
            #endregion jsFunction2
            #region jsFunction3
            this.AddFunction("jsFunction3").Execute += new CfrV8HandlerExecuteEventHandler(this.ej4mJUBss5C);
            #endregion jsFunction3
            #region jsFunction4
            this.AddFunction("jsFunction4").Execute += new CfrV8HandlerExecuteEventHandler(this.yZSmJAfUf95);
            #endregion jsFunction4
            #region jsFunction5
            this.AddFunction("jsFunction5").Execute += new CfrV8HandlerExecuteEventHandler(this.xoWmJMGFw9H);
            #endregion jsFunction5
        }

        /// <summary>
        /// 保存页面截图
        /// </summary>
        /// <param name="a"></param>
        /// <param name="b"></param>
        [MethodImpl(MethodImplOptions.NoInlining)]
        private void SavePageScreenshot(object a, CfrV8HandlerExecuteEventArgs b)
        {
            try
            {
                // Calls with no arguments are ignored; only the first argument is read, and it is
                // turned into text and parsed as a JSON object, so text that is not an object
                // throws and is logged by the outer catch.
                if (((b.Arguments != null) &&
                         (b.Arguments.Length > 0)))
                {
                    int index = 0;
                    string url = string.Empty;
                    string savefile = string.Empty;
                    // 1010 by 600 are only starting values; both are reassigned from the width and
                    // height fields before use, and TypeParse.ToInt32 decides what a missing or
                    // non-numeric field becomes.
                    int width = 1010;
                    int height = 600;


                    var args =
                      JsonConvert.DeserializeObject<Newtonsoft.Json.Linq.JObject>(
                                                                 b.Arguments[0].ToString());
                    // DeserializeObject returns null for input such as the JSON literal null, and
                    // then the call ends before any dialog opens.
                    if (args == null)
                    {
                        return;
                    }

                    // The explicit string cast gives null when the url key is absent, and that
                    // null is passed on to the CommonFunction helpers below.
                    url =
                        (string)args["url"];
                    width =
                        TypeParse.ToInt32(args["width"]);
                    height =
                        TypeParse.ToInt32(args["height"]);

                    // When CommonFunction.ExistsUrlFile returns true the method ends here, so no
                    // dialog opens and nothing is captured.
                    if (CommonFunction.ExistsUrlFile(url))
                    {
                        return;
                    }

                    // The url is replaced by what LoadFileForUrl returns; the suggested file name
                    // and everything sent later use this new value, not the text sent by the page.
                    url =
                                 CommonFunction.LoadFileForUrl(url);

                    // ShowDialog is modal and blocks the calling thread until the user closes the
                    // dialog, so the background work below only starts after a confirmed choice.
                    SaveFileDialog saveDialog = new SaveFileDialog();
                    saveDialog.Filter = "png|*.png";
                    saveDialog.FileName = CommonFunction.GetUrlFileName(url);

                    if (saveDialog.ShowDialog() == DialogResult.OK)
                    {
                        // With a single png filter, FilterIndex is 1 when the user confirms; it is
                        // still sent in both payloads.
                        index = saveDialog.FilterIndex;
                        savefile =
                            saveDialog.FileName;

                        // The delegate is started with BeginInvoke, so the capture runs on a
                        // thread-pool thread and the handler returns before it finishes;
                        // exceptions inside are caught by the inner catch only.
                        new System.Action(() =>
                        {
                            try
                            {
                                // In order: the form first gets a savepagescreenshotsub request
                                // with all five values and has VariablePic_1 set to the target
                                // path and VariablePic_2 set to 0, then the capture runs, then a
                                // savepagescreenshot request follows.
                                this.lIKmJL69XmS.WUymJixWpsg(new System.Action(() =>
                                {
                                    this.lIKmJL69XmS.SNPPNMB78UAHXBKRBGL1(new UCComponentHelper()
                                    {
                                        Name = "savepagescreenshotsub",
                                        UCObject = new { index, url, savefile, width, height }
                                    });

                                    this.lIKmJL69XmS.VariablePic_1 = savefile;
                                    this.lIKmJL69XmS.VariablePic_2 = 0;
                                }));

                                // ImageHandler.KH07yY8qb1u receives the resolved url, the chosen
                                // path, the width, the height and false, and runs on the
                                // background thread, not inside WUymJixWpsg.
                                ImageHandler.KH07yY8qb1u(url, savefile, width, height, false);
                                // The second request carries the same five values as the first and
                                // differs only in its name.
                                this.lIKmJL69XmS.WUymJixWpsg(new System.Action(() =>
                                {
                                    this.lIKmJL69XmS.SNPPNMB78UAHXBKRBGL1(new UCComponentHelper()
                                    {
                                        Name = "savepagescreenshot",
                                        UCObject = new { index, url, savefile, width, height }
                                    });
                                }));
                                // A full garbage collection is forced on the background thread
                                // after the second request has been handed to the form.
                                System.GC.Collect();
                            }
                            catch (System.Exception ex)
                            {
                                // Background errors go to CommonFunction.OutPutLogFile without a
                                // method-name prefix, while the outer catch uses
                                // Functions.OutPutLogFile with one.
                                CommonFunction.OutPutLogFile(ex.ToString());
                            }
                        }).BeginInvoke(null, null);
                    }
                    else
                    {
                        // Cancelling the dialog ends the call with nothing sent to the form and no
                        // field changed.
                        return;
                    }
                }
            }
            catch (System.Exception ex)
            {
                // Any exception in the synchronous part, such as unparsable JSON or a dialog
                // failure, is logged with the full method name and the script call ends with no
                // result.
                Functions.OutPutLogFile("WeltaLia.Code.JSObjects.JsInterFormObject.SavePageScreenshot" + "," + ex.ToString());
            }
        }

        /// <summary>
        /// Handles executePluginWithFiles: the whole parsed first argument is sent to the form
        /// unchanged, wrapped as data, under the request name executephtml.
        /// </summary>
        [MethodImpl(MethodImplOptions.NoInlining)]
        private void ExecutePluginWithFiles(object a, CfrV8HandlerExecuteEventArgs b)
        {
            try
            {
                if (((b.Arguments != null) &&
                         (b.Arguments.Length > 0)))
                {
                    JObject data =
                           JsonConvert.DeserializeObject<JObject>(
                                                                               b.Arguments[0].ToString());

                    if (data != null)
                    {
                        // Unlike the other handlers, this one calls SNPPNMB78UAHXBKRBGL1 straight
                        // from the thread-pool thread, without WUymJixWpsg; OpenMarkdownFile uses
                        // the same request name but with a filename payload.
                        new System.Action(() =>
                        {
                            this.lIKmJL69XmS.SNPPNMB78UAHXBKRBGL1(new UCComponentHelper()
                            {
                                Name = "executephtml",
                                UCObject = new { data }
                            });
                        }).BeginInvoke(null, null);
                    }
                }
            }
            catch (System.Exception ex)
            {
                Functions.OutPutLogFile("WeltaLia.Code.JSObjects.JsInterFormObject.ExecutePluginWithFiles" + "," + ex.ToString());
            }
        }
        /// <summary>
        /// 导出excel
        /// </summary> 
        [MethodImpl(MethodImplOptions.NoInlining)]
        private void ExportExcelFile(object a, CfrV8HandlerExecuteEventArgs b)
        {
            try
            {
                if (((b.Arguments != null) &&
                         (b.Arguments.Length > 0)))
                {
                    string json = "";
                    string filename = string.Empty;


                    var args =
                           JsonConvert.DeserializeObject<JObject>(
                                                                               b.Arguments[0].ToString());

                    // Three cases end the call before any dialog: nothing parsed, no json key, or
                    // a json value whose text equals the fixed string compared here; a json key
                    // holding JSON null is a token, not a missing key, so it passes with empty
                    // text.
                    if ((args == null) ||
                        (args["json"] == null) ||
                        (args["json"].ToString() == "请填写文件名称"))
                    {
                        return;
                    }

                    // ToString on a JToken gives its JSON text, so a nested object or array
                    // arrives as indented JSON text and a plain string arrives without quotes.
                    json = args["json"].ToString();

                    System.Windows.Forms.SaveFileDialog saveDialog = new System.Windows.Forms.SaveFileDialog();
                    // The filter comes from CommonFunction.GetReportSuffixExcel, and no default
                    // name is set, so the path is whatever the user typed or chose.
                    saveDialog.Filter = CommonFunction.GetReportSuffixExcel();

                    if (saveDialog.ShowDialog() == DialogResult.OK)
                    {
                        filename =
                                saveDialog.FileName;

                        // Only the json text and the chosen path are sent, as an exportexcelfile
                        // request; nothing is written to disk in this method.
                        new System.Action(() =>
                        {
                            this.lIKmJL69XmS.WUymJixWpsg(new System.Action(() =>
                            {
                                this.lIKmJL69XmS.SNPPNMB78UAHXBKRBGL1(new UCComponentHelper()
                                {
                                    Name = "exportexcelfile",
                                    UCObject = new { json, filename }
                                });
                            }));
                        }).BeginInvoke(null, null);
                    }
                    else
                    {
                        return;
                    }
                }
            }
            catch (System.Exception ex)
            {
                Functions.OutPutLogFile("WeltaLia.Code.JSObjects.JsInterFormObject.ExportExcelFile" + "," + ex.ToString());
            }
        }
        /// <summary>
        /// 导出pdf
        /// </summary>
        [MethodImpl(MethodImplOptions.NoInlining)]
        private void ExecuteHtmlToPdf(object a, CfrV8HandlerExecuteEventArgs b)
        {
            try
            {
                // Only formid and arr_id are read; either becomes null when its key is absent, and
                // the request is still sent with that null.
                if (((b.Arguments != null) &&
                         (b.Arguments.Length > 0)))
                {
                    string formid = string.Empty;
                    string arr_id = string.Empty;


                    var args =
                                           JsonConvert.DeserializeObject<JObject>(
                                                                               b.Arguments[0].ToString());

                    if (args != null)
                    {
                        formid =
                            (string)args["formid"];
                        arr_id =
                            (string)args["arr_id"];

                        // The form gets an executephtmltopdf request holding the two values,
                        // queued on a thread-pool thread and passed through WUymJixWpsg.
                        new System.Action(() =>
                        {
                            this.lIKmJL69XmS.WUymJixWpsg(new System.Action(() =>
                            {
                                this.lIKmJL69XmS.SNPPNMB78UAHXBKRBGL1(new UCComponentHelper()
                                {
                                    Name = "executephtmltopdf",
                                    UCObject = new { formid, arr_id }
                                });
                            }));
                        }).BeginInvoke(null, null);
                    }
                }
            }
            catch (System.Exception ex)
            {
                Functions.OutPutLogFile("WeltaLia.Code.JSObjects.JsInterFormObject.ExecuteHtmlToPdf" + "," + ex.ToString());
            }
        }


        /// <summary>
        /// 选择markdown文件
        /// </summary>
        /// <param name="a"></param>
        /// <param name="b"></param>
        [MethodImpl(MethodImplOptions.NoInlining)]
        private void OpenMarkdownFile(object a, CfrV8HandlerExecuteEventArgs b)
        {
            try
            {
                // This handler ignores its arguments and starts with an open-file dialog whose
                // filter comes from CommonFunction.GetReportSuffix.
                string filename = string.Empty;

                OpenFileDialog openDialog = new OpenFileDialog();

                openDialog.Filter = CommonFunction.GetReportSuffix();

                if (openDialog.ShowDialog() != DialogResult.OK)
                {
                    return;
                }

                filename =
                        openDialog.FileName;

                // The chosen file's length in bytes is compared with Config.Style_Pic_Size_Max; a
                // file exactly at the limit is accepted, and only a larger one is refused.
                FileInfo fileInfo = new FileInfo(filename);
                if (fileInfo.Length > Config.Style_Pic_Size_Max)
                {
                    // The limit is shown in megabytes by dividing by 1048576, for example a limit
                    // of 5242880 bytes becomes 5.0 before formatting, placed between the two fixed
                    // strings and owned by the form.
                    MessageBox.Show(lIKmJL69XmS, "studio856" + (Config.Style_Pic_Size_Max / 1048576.0).JJguTyTkGqdWWrPw0S4a1() + "studio857");
                    return;
                }

                // The path is sent as an executephtml request; the file itself is not read here,
                // only its size checked.
                new System.Action(() =>
                {
                    this.lIKmJL69XmS.WUymJixWpsg(new System.Action(() =>
                    {
                        this.lIKmJL69XmS.SNPPNMB78UAHXBKRBGL1(new UCComponentHelper()
                        {
                            Name = "executephtml",
                            UCObject = new { filename }
                        });
                    }));
                }).BeginInvoke(null, null);
            }
            catch (System.Exception ex)
            {
                // Errors such as a dialog failure or a file that vanished before its length was
                // read are logged with the method name and the call ends silently.
                Functions.OutPutLogFile("WeltaLia.Code.JSObjects.JsInterFormObject.OpenMarkdownFile" + "," + ex.ToString());
            }
        }


    }
}
