/*
 * Runs a paged export: it pulls pages of rows from CRMData using the owner's CustomSql query and
 * order, adds three text columns derived from group, tag and a numeric code, and copies each row
 * into datacrm. After each page it reports progress to the owner's browser through
 * ExecuteJavascript and waits one second. When the pages run out or the owner's IsExporting flag
 * is cleared, it builds a column-to-header map and, if still exporting, writes datacrm to filename
 * with NPOIHelper.PageSaveToXls. Only a successful save while still exporting triggers the
 * completion script and the action log entry.
 */
using Chromium.WebBrowser;
using System;
using System.Collections.Generic;
using System.Data;
using System.Globalization;
using System.Threading;
using WCClient.Code.Common;
using WCClient.Code.Data;
using WCClient.Code.Models;
using WCClient.Properties;

namespace WCClient.Code.JSObjects
{
    public partial class JsCrmObject : JSObject
    {
        /// <summary>
        /// 分页导出客户列表
        /// </summary>
        private sealed partial class ExportContext
        {
            /// <summary>
            /// Current page index passed to GetCustomTable; Run increments it after each fetch, so
            /// it also tracks how far the export has got.
            /// </summary>
            public int number;
            public int pagesize;
            /// <summary>
            /// Accumulates the rows of all fetched pages; this table is what gets saved, not the
            /// last page alone.
            /// </summary>
            public DataTable datacrm;
            /// <summary>
            /// Last page to fetch: the loop continues while the incremented number is at most this
            /// value.
            /// </summary>
            public int totalpage;
            public string filename;
            public JsCrmObject owner;

            internal void Run()
            {
                Thread.CurrentThread.CurrentUICulture = new CultureInfo(Config.GetLngFromKey(Settings.Default.Language));
                // Set before the loop because both the loop condition and the save step test it;
                // clearing it elsewhere stops fetching and skips the save and the callback.
                owner.IsExporting = true;

                CRMData crm = new CRMData();
                string sql = owner.CustomSql.sql;
                string order = owner.CustomSql.order;
                int totalcount = 0;
                bool hasMore;
                DataTable table;

                do
                {
                    hasMore = false;
                    // A null or empty page adds nothing but still advances number, so the loop
                    // moves on to the next page.
                    table = crm.GetCustomTable(number, pagesize, out totalcount, sql, order);
                    if (table != null && table.Rows.Count > 0)
                    {
                        // The three extra columns are added to each page's table so the row loop
                        // below can fill them before ImportRow copies the rows into datacrm.
                        table.Columns.Add("str127188", typeof(string));
                        table.Columns.Add("str127168", typeof(string));
                        table.Columns.Add("str127206", typeof(string));

                        // The tag list is loaded once per page and shared by GetGroupName and
                        // GetTagNames for all rows of that page.
                        List<DictionaryItem> tags = new DictionaryData().GetGroupTagList();
                        int sex = 0;
                        foreach (DataRow row in table.Rows)
                        {
                            row["str127168"] = owner.GetGroupName(tags, Convert.ToInt32(row["str38230"]));
                            row["str127188"] = owner.GetTagNames(tags, Convert.ToString(row["str57006"]));
                            sex = Convert.ToInt32(row["str56806"]);

                            string sexText;
                            // Only 1 and 2 map to text; any other number, such as 0, leaves the
                            // column empty.
                            switch (sex)
                            {
                                case 1:
                                    sexText = "str113664";
                                    break;
                                case 2:
                                    sexText = "str113670";
                                    break;
                                default:
                                    sexText = "";
                                    break;
                            }
                            row["str127206"] = sexText;
                            datacrm.ImportRow(row);
                        }
                    }

                    // Example: with number starting at 1 and totalpage 3, pages 1, 2 and 3 are
                    // fetched; after page 3 number becomes 4, hasMore stays false and the loop
                    // ends.
                    number++;
                    if (number <= totalpage)
                    {
                        hasMore = true;
                        //通知页面导出进度
                        owner.CustomSql.Browser.ExecuteJavascript("str409784" + string.Format(ExportProgressFormat, number, totalpage) + "str8526");
                    }
                    // The one-second pause follows every page, the last one included.
                    Thread.Sleep(1000);
                }
                while (hasMore && owner.IsExporting);

                #region 保存EXCEL
                Dictionary<string, string> dic = new Dictionary<string, string>();
                string text = Config.GetLngFromKey("str360");
                // Each translated header falls back to a fixed text when GetLngFromKey returns
                // null or empty, while keys without a lookup always use their fixed text. Keys
                // must stay distinct because Dictionary.Add throws on a duplicate.
                dic.Add("str360", !string.IsNullOrEmpty(text) ? text : "str405254");
                text = Config.GetLngFromKey("str56816");
                dic.Add("str56816", !string.IsNullOrEmpty(text) ? text : "str405262");
                text = Config.GetLngFromKey("str56882");
                dic.Add("str56882", !string.IsNullOrEmpty(text) ? text : "str405534");
                dic.Add("str127168", "str111848");
                dic.Add("str127188", "str111866");
                dic.Add("str127206", "str210466");
                dic.Add("str56796", "str405542");
                text = Config.GetLngFromKey("str56826");
                dic.Add("str56826", !string.IsNullOrEmpty(text) ? text : "str405550");
                text = Config.GetLngFromKey("str56834");
                dic.Add("str56834", !string.IsNullOrEmpty(text) ? text : "str405558");
                text = Config.GetLngFromKey("str56850");
                dic.Add("str56850", !string.IsNullOrEmpty(text) ? text : "str405136");
                text = Config.GetLngFromKey("str56864");
                dic.Add("str56864", !string.IsNullOrEmpty(text) ? text : "str405566");
                dic.Add("str56896", "str405574");
                text = Config.GetLngFromKey("str57018");
                dic.Add("str57018", !string.IsNullOrEmpty(text) ? text : "str92314");
                dic.Add("str56974", "str210482");
                dic.Add("str56994", "str210490");
                text = Config.GetLngFromKey("str127222");
                dic.Add("str127222", !string.IsNullOrEmpty(text) ? text : "str405582");
                text = Config.GetLngFromKey("str127238");
                dic.Add("str127238", !string.IsNullOrEmpty(text) ? text : "str405594");
                text = Config.GetLngFromKey("str127254");
                dic.Add("str127254", !string.IsNullOrEmpty(text) ? text : "str405606");
                text = Config.GetLngFromKey("str127270");
                dic.Add("str127270", !string.IsNullOrEmpty(text) ? text : "str405618");
                text = Config.GetLngFromKey("str127286");
                dic.Add("str127286", !string.IsNullOrEmpty(text) ? text : "str405630");
                text = Config.GetLngFromKey("str127302");
                dic.Add("str127302", !string.IsNullOrEmpty(text) ? text : "str405642");
                dic.Add("str127318", "str405330");
                dic.Add("str127342", "str405654");

                bool saved = false;
                // Saving needs the last fetched page to have rows and the export not to have been
                // cancelled; otherwise saved stays false.
                if (table != null && table.Rows.Count > 0 && owner.IsExporting)
                {
                    saved = NPOIHelper.PageSaveToXls(filename, datacrm, dic);
                }
                // This script runs whether or not the file was written.
                owner.CustomSql.Browser.ExecuteJavascript("str409836");
                #endregion

                // Cancellation or a failed save ends here, so the completion script and the log
                // entry below run only after a successful export.
                if (!(owner.IsExporting && saved))
                    return;

                //执行回调函数
                owner.CustomSql.Browser.ExecuteJavascript("str127924" + ExportCompleteArgument + "str8526");
                // Logged after the completion script, as an export action.
                SynchCommonData.ReportActionLog(EnumActionModule.khgl, EnumActionKind.none, EnumActionSub.export, "str409880", "");
            }
        }
    }
}
