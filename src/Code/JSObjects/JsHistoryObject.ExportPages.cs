/*
 * Exports history records to HTML files one page at a time and reports the outcome in the embedded
 * browser. ExportHistoryPages gets the page count from HSessionData, then for each page fetches up
 * to 100 rows, fills three added text columns from numeric codes and a settings cache, renders
 * HTML and writes it to a per-page path. GetModeText and GetStateText turn codes into labels.
 * After the loop, ShowExportResult runs on the form's thread and updates the page's percent
 * element from the last page's write result and rows.
 */
using Chromium.WebBrowser;
using System;
using System.Collections.Generic;
using System.Data;
using WCClient.Code.Data;
using WCClient.Code.Data.History;
using WCClient.Code.Models;
#pragma warning disable 1591 // 缺少对公共可见类型或成员的 XML 注释

namespace WCClient.Code.JSObjects
{
    public partial class JsHistoryObject : JSObject
    {
        /// <summary>
        /// publicfilename is a format string whose {0} receives the 1-based page number; begin,
        /// end, sql and order pass unchanged to the data queries.
        /// </summary>
        private void ExportHistoryPages(DateTime begin, DateTime end, string sql, string publicfilename, string order)
        {
            try
            {
                // success and data are overwritten on every page, so after the loop they describe
                // only the last page written.
                var success = false;
                DataTable data = null;
                int totalCount = 0;
                int pageCount = 0;
                int pageSize = 100;
                // Maps data column names to header text for the HTML export. A repeated key makes
                // Dictionary.Add throw, which lands in the catch below.
                Dictionary<string, string> headers = new Dictionary<string, string>();
                headers.Add("Field01", "Header01");
                headers.Add("Field02", "Header02");
                headers.Add("Field03", "Header03");
                headers.Add("ExtraColumn2", "Header04");
                headers.Add("Field05", "Header05");
                headers.Add("Field06", "Header06");
                headers.Add("Field07", "Header07");
                headers.Add("Field08", "Header08");
                headers.Add("Field09", "Header09");
                headers.Add("Field10", "Field10");
                headers.Add("Field11", "Header11");
                headers.Add("Field12", "Header12");
                headers.Add("Field13", "Header13");
                headers.Add("Field14", "Header14");
                headers.Add("Field15", "Header15");
                headers.Add("Field16", "Header16");
                headers.Add("Field17", "Header17");
                headers.Add("Field18", "Header18");
                headers.Add("Field19", "Header19");
                headers.Add("Field20", "Header20");
                headers.Add("Field21", "Header21");
                headers.Add("ExtraColumn3", "Header22");
                headers.Add("Field23", "Header23");
                headers.Add("Field24", "Header24");
                headers.Add("Field25", "Header25");
                headers.Add("ExtraColumn1", "Header26");
                headers.Add("Field27", "Header27");
                headers.Add("Field28", "Header28");
                headers.Add("Field29", "Header29");
                headers.Add("Field30", "Header30");
                headers.Add("Field31", "Header31");
                headers.Add("Field32", "Header32");
                headers.Add("Field33", "Header33");
                headers.Add("Field34", "Header34");
                headers.Add("Field35", "Header35");
                headers.Add("Field36", "Field36");
                headers.Add("Field37", "Field37");

                // The total row count is returned, and pageCount comes back through the ref
                // argument. If it is 0, the loop never runs, data stays null and the no-data
                // text is shown.
                totalCount = new HSessionData().GetHistoryDataPage(pageSize, begin, end, sql, ref pageCount);
                for (int page = 1; page <= pageCount; page++)
                {
                    // For example, a publicfilename of "history_{0}.html" on page 3 gives
                    // "history_3.html".
                    string savePath = string.Format(publicfilename, page);
                    data = new HSessionData().GetHistoryData(begin, end, sql, order, pageSize, page);
                    // These columns start empty in every row and are filled below; they are the
                    // ExtraColumn keys in headers.
                    data.Columns.Add("ExtraColumn1");
                    data.Columns.Add("ExtraColumn2");
                    data.Columns.Add("ExtraColumn3");
                    if (data != null && data.Rows.Count > 0)
                    {
                        for (int i = 0; i < data.Rows.Count; i++)
                        {
                            // Convert.ToInt32 throws on DBNull or non-numeric values, which ends
                            // the whole export in the catch.
                            int mode = Convert.ToInt32(data.Rows[i]["SourceColumn1"]);
                            int state = Convert.ToInt32(data.Rows[i]["SourceColumn2"]);
                            data.Rows[i]["ExtraColumn1"] = GetModeText(mode);
                            data.Rows[i]["ExtraColumn2"] = GetStateText(state);
                            int id = Convert.ToInt32(data.Rows[i]["SourceColumn3"]);
                            if (id > 0)
                            {
                                // For id 12 the key is "WindowsHistory_4_12"; a missing cache
                                // entry leaves an empty name.
                                DictionaryItem itme = SettingCacheManager.GetCacheModel<DictionaryItem>("WindowsHistory_" + 4.ToString() + "_" + id.ToString(), "");
                                data.Rows[i]["ExtraColumn3"] = itme != null ? itme.Name : "";
                            }
                            else
                                data.Rows[i]["ExtraColumn3"] = "";
                        }
                    }
                    // Each page's HTML receives the overall totals along with its own page number.
                    string html = new HSessionData().ExportDatatableToHtml(data, headers, totalCount, pageCount, page, pageSize);
                    success = WriteHtml(html, savePath);
                }

                // Invoke blocks until ShowExportResult has run on the form's thread; without a
                // handle, or once the form is disposed, no result is shown.
                if (HostForm.IsHandleCreated && !HostForm.IsDisposed)
                    HostForm.Invoke(new Action(() => ShowExportResult(success, data)));
            }
            catch (Exception ex)
            {
                // An exception on any page stops the remaining pages, and the percent text is left
                // as it was.
                ToastHelper.ShowToastError("获取失败:" + ex.ToString());
            }
        }

        /// <summary>
        /// Codes 0 to 4 have their own labels; any other value, such as 9 or -1, falls back to the
        /// Mode0 label.
        /// </summary>
        private static string GetModeText(int mode)
        {
            switch (mode)
            {
                case 0: return "Mode0";
                case 1: return "Mode1";
                case 2: return "Mode2";
                case 3: return "Mode3";
                case 4: return "Mode4";
                default: return "Mode0";
            }
        }

        /// <summary>
        /// Codes 0 to 7 have their own labels; any other value falls back to State5, so an unknown
        /// code reads the same as 5.
        /// </summary>
        private static string GetStateText(int state)
        {
            switch (state)
            {
                case 0: return "State0";
                case 1: return "State1";
                case 2: return "State2";
                case 3: return "State3";
                case 4: return "State4";
                case 5: return "State5";
                case 6: return "State6";
                case 7: return "State7";
                default: return "State5";
            }
        }

        /// <summary>
        /// Checks run in order: a failed write with data reports failure, then a null or empty
        /// table reports no data, and only otherwise is success shown. A failed write with null
        /// data therefore shows the no-data text.
        /// </summary>
        private void ShowExportResult(bool success, DataTable data)
        {
            if (!success && data != null)
            {
                // Unlike the other branches, this one does not hide the loading indicator.
                HostForm.Chromium.ExecuteJavascript("$('.percent').html('" + ExportMessages.ExportFailed() + "');");
                return;
            }

            if (data == null || data.Rows.Count == 0)
            {
                HostForm.Chromium.ExecuteJavascript("hideLoading();");
                HostForm.Chromium.ExecuteJavascript("$(\".percent\").html('" + ExportMessages.NoData() + "');");
                return;
            }

            HostForm.Chromium.ExecuteJavascript("hideLoading();");
            HostForm.Chromium.ExecuteJavascript("$(\".percent\").html('" + ExportMessages.ExportSucceeded() + "');");
            // The export action is logged only on this success branch.
            SynchCommonData.ReportActionLog(EnumActionModule.lsdh, EnumActionKind.none, EnumActionSub.export, "", "");
        }
    }
}
