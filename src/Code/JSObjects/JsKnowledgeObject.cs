/*
 * Exposes knowledge-base operations as functions that script in an embedded Chromium page can
 * call, with each registered name wired to a handler in the constructor. Each of the two export
 * handlers shown reads a JSON argument from the page and works out a date window. It then asks the
 * user for an .xlsx path, sends an initial progress call into the page, and starts a context
 * object's Run in the background so the handler returns at once. StopExport only clears the
 * m_bStop flag.
 */
using System;
using System.Collections.Generic;
using Chromium.WebBrowser;
using System.Windows.Forms;
using Newtonsoft.Json.Linq;
using Newtonsoft.Json;
using WCClient.Code.Models;
using NPOI.HSSF.UserModel;
using NPOI.SS.UserModel;
using NPOI.XSSF.UserModel;


namespace WCClient.Code.JSObjects
{
    public partial class JsKnowledgeObject : JSObject
    {
        /// <summary>
        /// Most names and script fragments here come from this helper by integer id, so changing an
        /// id changes the name the page must call.
        /// </summary>
        private static string GetString(int id) { return s30DKUxc3TiQUNiwbXv.Agm0O2xlrXeyA4AtOK4.I39m704EPVs(id); }
        List<KnowledageStudyItem> m_ListStudy = null;

        List<KnowledgeQuestionItem> m_ListQuestion = null;

        List<KnowledgeTypeItem> m_ListType = null;

        /// <summary>
        /// Starts true; each export sets it to true when it starts, and StopExport sets it to
        /// false.
        /// </summary>
        bool m_bStop = true;



        /// <summary>
        /// frm is stored before registration because the export handlers reach the browser through
        /// GetChromium(this.frm).
        /// </summary>
        internal JsKnowledgeObject(WCClient.Forms.frmSetting frm)
        {
            this.frm = frm;
            this.AddFunction(GetString(158032)).Execute += SendGroup;
            this.AddFunction(GetString(158068)).Execute += KbDele;
            this.AddFunction(GetString(158098)).Execute += Edit;
            this.AddFunction(GetString(154696)).Execute += Del;
            this.AddFunction(GetString(154714)).Execute += FavoriteKb;
            this.AddFunction(GetString(154734)).Execute += SaveTags;
            this.AddFunction(GetString(158134)).Execute += LoadTags;
            this.AddFunction(GetString(158162)).Execute += SearchKb;
            this.AddFunction(GetString(158188)).Execute += VoteDocKb;
            this.AddFunction(GetString(158216)).Execute += ChangeKbDate;
            this.AddFunction(GetString(158252)).Execute += FuncItem;
            this.AddFunction(GetString(158290)).Execute += FuncImage;
            this.AddFunction(GetString(158322)).Execute += FuncCollectList;
            this.AddFunction(GetString(158354)).Execute += FuncTranslateByAPI;
            this.AddFunction(GetString(158384)).Execute += FuncDraftDel;
            this.AddFunction(GetString(38998)).Execute += FuncFilterInput;
            this.AddFunction(GetString(8320)).Execute += FuncVideoFix;
            this.AddFunction(GetString(158410)).Execute += FuncVisitorInfo;
            this.AddFunction(GetString(158432)).Execute += NativeSelectImage;
            this.AddFunction(GetString(120462)).Execute += NativeOpenUrl;
            this.AddFunction(GetString(120488)).Execute += NativeOpenPage;
            this.AddFunction(GetString(158456)).Execute += FuncBatchByIds;
            this.AddFunction(GetString(158496)).Execute += FuncOpenImportSceen;
            this.AddFunction(GetString(158540)).Execute += FuncOpenImportFile;
            this.AddFunction(GetString(158580)).Execute += FuncDrafFormal;
            this.AddFunction(GetString(158618)).Execute += FuncDraftToFormal;
            this.AddFunction(GetString(158656)).Execute += NativeLink;
            this.AddFunction(GetString(158702)).Execute += NativeInvokeData;
            this.AddFunction(GetString(158746)).Execute += ExportRangeData;
            this.AddFunction(GetString(158776)).Execute += ExportRecentData;
            this.AddFunction(GetString(112170)).Execute += StopExport;
        }

        /// <summary>
        /// Sets the flag to false and returns at once; it neither waits for nor cancels anything
        /// itself.
        /// </summary>
        private void StopExport(object sender, Chromium.Remote.Event.CfrV8HandlerExecuteEventArgs arg)
        {
            this.m_bStop = false;
        }

        /// <summary>
        /// Does nothing when no argument arrives or the JSON is null; a "type" that cannot be cast
        /// to int throws, and the exception is caught and logged below.
        /// </summary>
        private void ExportRecentData(object sender, Chromium.Remote.Event.CfrV8HandlerExecuteEventArgs args)
        {
            try
            {
                if (args.Arguments != null && args.Arguments.Length > 0)
                {
                    // The context carries owner so that Run, on another thread, can reach this
                    // object.
                    JsKnowledgeObject.ExportRecentDataContext state = new JsKnowledgeObject.ExportRecentDataContext();
                    state.owner = this;
                    JObject jsobj = JsonConvert.DeserializeObject<JObject>(args.Arguments[0].ToString());
                    if (jsobj == null)
                        return;

                    int itype = (int)jsobj["type"];
                    // The seven-day default stands for type 0 or any value outside 1 to 4.
                    state.begin = DateTime.Now;
                    state.begin = state.begin.AddDays(-7d);
                    state.end = DateTime.Now;
                    // For example, type 3 moves begin back 180 days from now, and type 4 moves it
                    // back one calendar year.
                    if (itype == 1)
                        state.begin = state.end.AddDays(-15d);
                    else if (itype == 2)
                        state.begin = state.end.AddDays(-30d);
                    else if (itype == 3)
                        state.begin = state.end.AddDays(-180d);
                    else if (itype == 4)
                        state.begin = state.end.AddYears(-1);

                    // Snaps both ends to whole days, so type 2 covers the 30 previous days from
                    // midnight plus all of today up to 23:59:59.
                    state.begin = new DateTime(state.begin.Year, state.begin.Month, state.begin.Day, 0, 0, 0);
                    state.end = new DateTime(state.end.Year, state.end.Month, state.end.Day, 23, 59, 59);

                    SaveFileDialog sf = new SaveFileDialog();
                    sf.FileName = c5p5a6rtHwBGlAXtLuCR();
                    sf.Filter = "Excel Files(*xlsx|*.xlsx";
                    // Cancelling returns before any progress script is sent or export is started.
                    if (sf.ShowDialog() != DialogResult.OK)
                        return;

                    // Progress is shown as 1 of 1, since this export has no page count at this
                    // point.
                    ExecuteJavaScript(GetFrame(GetBrowser(GetChromium(this.frm)), GetString(19246)),
                        GetString(158826) + string.Format(OZgm4irtmHCjK5TjfUjn(), (object)1, (object)1) + GetString(8526));
                    state.filename = sf.FileName;
                    // BeginInvoke with no callback returns at once, so exceptions thrown inside
                    // Run are not caught by this try block.
                    new Action(state.Run).BeginInvoke(null, null);
                }
            }
            catch (Exception e)
            {
                WriteLog(GetString(158880) + e.ToString());
            }
        }

        /// <summary>
        /// Exports a page-chosen window in pages of 500 rows. The window falls back to the last
        /// seven days unless begin and end both parse, end is later, and the span is at most 90
        /// days. A string Convert.ToDateTime cannot parse throws, and the exception is logged with
        /// no export.
        /// </summary>
        private void ExportRangeData(object sender, Chromium.Remote.Event.CfrV8HandlerExecuteEventArgs args)
        {
            try
            {
                if (args.Arguments != null && args.Arguments.Length > 0)
                {
                    JsKnowledgeObject.ExportRangeDataContext state = new JsKnowledgeObject.ExportRangeDataContext();
                    state.owner = this;
                    JObject jsobj = JsonConvert.DeserializeObject<JObject>(args.Arguments[0].ToString());
                    if (jsobj == null)
                        return;

                    state.currpage = 1;
                    state.pagesize = 500;
                    string strBegin = (string)jsobj["begin"];
                    string strEnd = (string)jsobj["end"];
                    state.begintime = DateTime.Now.AddDays(-7d);
                    state.endtime = DateTime.Now;

                    if (!string.IsNullOrEmpty(strBegin) && !string.IsNullOrEmpty(strEnd))
                    {
                        // Both values are parsed again for each comparison; DateTime.MinValue is
                        // rejected as an empty date.
                        if (Convert.ToDateTime(strBegin) != DateTime.MinValue
                            && Convert.ToDateTime(strEnd) != DateTime.MinValue
                            && Convert.ToDateTime(strEnd) > Convert.ToDateTime(strBegin))
                        {
                            TimeSpan ts = Convert.ToDateTime(strEnd) - Convert.ToDateTime(strBegin);
                            // Exactly 90.0 days is accepted, but 100 days falls back to the
                            // default window. Snapping to whole days below can stretch an accepted
                            // span to almost 91 days.
                            if (ts.TotalDays <= 90d)
                            {
                                state.begintime = Convert.ToDateTime(strBegin);
                                state.endtime = Convert.ToDateTime(strEnd);
                            }
                        }
                    }

                    state.begintime = new DateTime(state.begintime.Year, state.begintime.Month, state.begintime.Day, 0, 0, 0);
                    state.endtime = new DateTime(state.endtime.Year, state.endtime.Month, state.endtime.Day, 23, 59, 59);

                    SaveFileDialog sf = new SaveFileDialog();
                    sf.FileName = c5p5a6rtHwBGlAXtLuCR();
                    sf.Filter = "Excel Files(*xlsx|*.xlsx";
                    if (sf.ShowDialog() != DialogResult.OK)
                        return;

                    // The total is read only after the dialog succeeds; for example, 1201 rows
                    // gives Ceiling(2.402) = 3 pages, and 0 gives 0.
                    int total = (int)jsobj[GetString(127152)];
                    state.totalpage = (int)Math.Ceiling((double)total / (double)state.pagesize);
                    // Progress starts at page 1 of the computed page count.
                    ExecuteJavaScript(GetFrame(GetBrowser(GetChromium(this.frm)), GetString(19246)),
                        GetString(158826) + string.Format(OZgm4irtmHCjK5TjfUjn(), (object)1, (object)state.totalpage) + GetString(8526));
                    state.filename = sf.FileName;
                    // Run runs on a thread-pool thread, as in the recent export.
                    new Action(state.Run).BeginInvoke(null, null);
                }
            }
            catch (Exception e)
            {
                WriteLog(GetString(158968) + e.ToString());
            }
        }

    }
}
