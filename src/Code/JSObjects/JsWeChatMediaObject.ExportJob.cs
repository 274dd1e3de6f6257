/*
 * Exports the customer list to a spreadsheet by requesting it one page at a time, using the filter
 * values in data, and reporting progress, success or failure to the embedded browser through
 * JavaScript calls. Run builds one request object and reuses it for every page, changing only the
 * access token and the offset. Each page's rows are given readable creator, owner, tag, group and
 * status names, then copied into one combined table. Paging stops after the last page, when
 * owner.running is cleared, or when a page comes back empty or unreadable. Whatever has been
 * collected is then written to filename unless a failure already returned.
 */
using Chromium.WebBrowser;
using Newtonsoft.Json;
using Newtonsoft.Json.Linq;
using WCClient;
using WCClient.Code.Common;
using System;
using System.Collections.Generic;
using System.Data;
using System.Threading;
using WCClient.Code.Models;

namespace WCClient.Code.JSObjects
{
    public partial class JsWeChatMediaObject : JSObject
    {
        /// <summary>
        /// 分页导出客户数据
        /// </summary>
        private sealed partial class MediaExportJob
        {
            /// <summary>
            /// Request and response keys for the paged customer list call, plus the error code that
            /// marks an expired access token.
            /// </summary>
            private const string ListUrl = "customer/list";
            private const string OffsetKey = "offset";
            private const string CountKey = "count";
            private const string AccessTokenKey = "access_token";
            private const string EmptyResponse = "";
            private const string ErrorKey = "iserror";
            private const string CodeKey = "code";
            private const string ExpiredCode = "40001";
            private const string DataKey = "data";
            private const string ItemKey = "item";

            /// <summary>
            /// Filter keys read from data and sent on to the list request unchanged.
            /// </summary>
            private const string KeywordKey = "keyword";
            private const string TypeKey = "type";
            private const string BeginTimeKey = "begintime";
            private const string EndTimeKey = "endtime";
            private const string SourceArgKey = "source";
            private const string SourceKey = "sourcetype";
            private const string LevelKey = "level";
            private const string NameKey = "name";
            private const string PhoneKey = "phone";
            private const string SexKey = "sex";
            private const string StatusKey = "status";
            private const string CompanyKey = "company";
            private const string CreatorIdKey = "createuid";
            private const string OwnerIdKey = "ownuid";
            private const string AreaKey = "area";

            /// <summary>
            /// Column names of the exported table; the same names key the headers dictionary built
            /// after paging.
            /// </summary>
            private const string IdKey = "ID";
            private const string WeChatKey = "wechat";
            private const string TagNamesKey = "tagnames";
            private const string GroupNamesKey = "groupnames";
            private const string StatusNameKey = "statusname";
            private const string CreateTimeKey = "createtime";
            private const string CreatorNameKey = "createname";
            private const string OwnerNameKey = "ownname";
            private const string RemarkKey = "remark";
            private const string MobileKey = "mobile";

            /// <summary>
            /// Keys used to turn the comma-separated tag ids and bar-separated group ids of each
            /// row into names from owner.tags and owner.groups.
            /// </summary>
            private const string TagIdsKey = "tagids";
            private const string GroupIdsKey = "groupids";
            private const string TagIdKey = "tagid";
            private const string GroupIdKey = "groupid";
            private const string ItemNameKey = "text";
            private const string Separator = ",";

            /// <summary>
            /// Script fragments run in the browser; message text goes between the opening
            /// quote-paren and ScriptEnd.
            /// </summary>
            private const string ProgressFrameName = "main";
            private const string ProgressScriptStart = "showExportProgress('";
            private const string HideProgressScript = "hideExportProgress()";
            private const string SucceededScriptStart = "exportSucceeded('";
            private const string FailedScriptStart = "exportFailed('";
            private const string ScriptEnd = "')";

            /// <summary>
            /// Runs the whole export on the calling thread, sleeping a second between pages, and
            /// relies on number, pagesize, totalpage, data and filename already being set.
            /// </summary>
            internal void Run()
            {
                // The loop and the final save both check this flag, so clearing it while the
                // export runs stops paging and skips writing the file.
                owner.running = true;
                string keyword = data[KeywordKey].ToString();
                string type = data[TypeKey].ToString();
                string beginTime = data[BeginTimeKey].ToString();
                string endTime = data[EndTimeKey].ToString();
                string source = data[SourceArgKey].ToString();
                string level = data[LevelKey].ToString();
                string name = data[NameKey].ToString();
                string phone = data[PhoneKey].ToString();
                string sex = data[SexKey].ToString();
                string status = data[StatusKey].ToString();
                string company = data[CompanyKey].ToString();
                string creatorId = data[CreatorIdKey].ToString();
                string ownerId = data[OwnerIdKey].ToString();
                string area = data[AreaKey].ToString();

                JObject obj = new JObject();
                // Offset is zero-based while number is one-based: with number 1 and pagesize 50
                // the first request asks for offset 0, count 50.
                obj.Add(OffsetKey, (number - 1) * pagesize);
                obj.Add(CountKey, pagesize);
                obj.Add(KeywordKey, keyword);
                obj.Add(TypeKey, type);
                obj.Add(BeginTimeKey, beginTime);
                obj.Add(EndTimeKey, endTime);
                // The filter value read from the source key is sent under the sourcetype key.
                obj.Add(SourceKey, source);
                obj.Add(LevelKey, level);
                obj.Add(NameKey, name);
                obj.Add(PhoneKey, phone);
                obj.Add(SexKey, sex);
                obj.Add(StatusKey, status);
                obj.Add(CompanyKey, company);
                obj.Add(CreatorIdKey, creatorId);
                obj.Add(OwnerIdKey, ownerId);
                obj.Add(AreaKey, area);

                // Read once and reused for every row of every page to map creator and owner ids to
                // names.
                List<SimpleOperatorItem> operatorlist = OperatorCacheManager.GetOperators();

                // Only these 14 columns reach the file; ImportRow later copies values by matching
                // column name, so extra columns in a page are dropped.
                DataTable dt = new DataTable();
                dt.Columns.Add(new DataColumn(IdKey, typeof(string)));
                dt.Columns.Add(new DataColumn(SourceKey, typeof(string)));
                dt.Columns.Add(new DataColumn(WeChatKey, typeof(string)));
                dt.Columns.Add(new DataColumn(TagNamesKey, typeof(string)));
                dt.Columns.Add(new DataColumn(GroupNamesKey, typeof(string)));
                dt.Columns.Add(new DataColumn(StatusNameKey, typeof(string)));
                dt.Columns.Add(new DataColumn(CreateTimeKey, typeof(string)));
                dt.Columns.Add(new DataColumn(CreatorNameKey, typeof(string)));
                dt.Columns.Add(new DataColumn(OwnerNameKey, typeof(string)));
                dt.Columns.Add(new DataColumn(RemarkKey, typeof(string)));
                dt.Columns.Add(new DataColumn(CompanyKey, typeof(string)));
                dt.Columns.Add(new DataColumn(NameKey, typeof(string)));
                dt.Columns.Add(new DataColumn(MobileKey, typeof(string)));
                dt.Columns.Add(new DataColumn(PhoneKey, typeof(string)));

                // Indexed by the numeric status of a row, so the code expects status values 0
                // through 7; status 2 becomes "Intent".
                string[] statusNames = new string[] { "New", "Following", "Intent", "Visited", "Signed", "Closed", "Invalid", "Other" };

                bool needNextPage;
                do
                {
                    needNextPage = false;
                    // Asked for again before each page, so a token cleared after an expiry error
                    // is fetched anew on the next call.
                    TokenItem token = SettingCacheManager.GetMPAccessToken(true);
                    if (token == null)
                    {
                        owner.form.Browser.Browser.GetFrame(ProgressFrameName).ExecuteJavascript(HideProgressScript);
                        owner.form.Browser.ExecuteJavascript(FailedScriptStart + Resources.ExportFailed + ScriptEnd);
                        return;
                    }
                    // Overwrites the token on the shared request object, which carries every other
                    // field from page to page.
                    obj[AccessTokenKey] = token.AccessToken.ToString();
                    string ret = owner.form.WeChat_Token_HttpRequest(ListUrl, obj, "");
                    // An empty response leaves needNextPage false, so paging ends and the rows
                    // gathered so far go on to be saved.
                    if (string.Compare(EmptyResponse, ret) != 0)
                    {
                        // The cast gives null when the response is JSON but not an object, which
                        // is handled as a failure below.
                        JObject retdata = JsonConvert.DeserializeObject(ret) as JObject;
                        // Every return inside this loop ends Run without saving; apart from the
                        // closed form case, each first hides progress and reports failure.
                        if (!owner.form.IsHandleCreated || owner.form.IsDisposed)
                        {
                            return;
                        }
                        if (retdata == null)
                        {
                            owner.form.Browser.Browser.GetFrame(ProgressFrameName).ExecuteJavascript(HideProgressScript);
                            owner.form.Browser.ExecuteJavascript(FailedScriptStart + Resources.ExportFailed + ScriptEnd);
                            return;
                        }
                        // The iserror flag is read as a bool, so a response without it cannot be
                        // converted here.
                        if ((bool)retdata[ErrorKey])
                        {
                            // 40001 token过期
                            if (string.Equals(retdata[CodeKey].ToString(), ExpiredCode))
                            {
                                SettingCacheManager.ClearMPAccessToken();
                            }
                            owner.form.Browser.Browser.GetFrame(ProgressFrameName).ExecuteJavascript(HideProgressScript);
                            owner.form.Browser.ExecuteJavascript(FailedScriptStart + Resources.ExportFailed + ScriptEnd);
                            return;
                        }
                        // The data field holds the page as its own JSON, parsed again; item under
                        // it becomes a DataTable with columns taken from the JSON.
                        JObject pagedata = JsonConvert.DeserializeObject(retdata[DataKey].ToString()) as JObject;
                        if (pagedata != null)
                        {
                            DataTable pageTable = JsonConvert.DeserializeObject<DataTable>(pagedata[ItemKey].ToString());
                            if (pageTable != null && pageTable.Rows.Count > 0)
                            {
                                // Columns for the derived names; each starts as DBNull, whose
                                // ToString gives an empty string for the appending below.
                                pageTable.Columns.Add(CreatorNameKey);
                                pageTable.Columns.Add(OwnerNameKey);
                                pageTable.Columns.Add(StatusNameKey);
                                pageTable.Columns.Add(TagNamesKey);
                                pageTable.Columns.Add(GroupNamesKey);
                                for (int ie = 0; ie < pageTable.Rows.Count; ie++)
                                {
                                    DataRow row = pageTable.Rows[ie];
                                    // Every operator is checked, so a later match with the same
                                    // UID wins; with no match the name cells stay empty.
                                    foreach (SimpleOperatorItem operatorItem in operatorlist)
                                    {
                                        if (Convert.ToInt32(row[CreatorIdKey]) == operatorItem.UID)
                                        {
                                            row[CreatorNameKey] = operatorItem.Name;
                                        }
                                        if (Convert.ToInt32(row[OwnerIdKey]) == operatorItem.UID)
                                        {
                                            row[OwnerNameKey] = operatorItem.Name;
                                        }
                                    }

                                    if (owner.tags != null)
                                    {
                                        // Names are appended in the order of owner.tags, not of
                                        // tagIds: ids "7,3" with tag 3 "A" and tag 7 "B" give
                                        // "A,B," before trimming.
                                        string[] tagIds = row[TagIdsKey].ToString().Split(new char[] { ',' }, StringSplitOptions.RemoveEmptyEntries);
                                        foreach (JToken tag in owner.tags)
                                        {
                                            for (int y = 0; y < tagIds.Length; y++)
                                            {
                                                if (Convert.ToInt32(tagIds[y]) == Convert.ToInt32(tag[TagIdKey]))
                                                {
                                                    row[TagNamesKey] = row[TagNamesKey]?.ToString() + tag[ItemNameKey]?.ToString() + Separator;
                                                }
                                            }
                                        }
                                        // Cuts the trailing separator, so "A,B," becomes "A,B"; a
                                        // row with no matches keeps an empty cell and is skipped.
                                        if (row[TagNamesKey].ToString() != null && row[TagNamesKey].ToString() != "")
                                        {
                                            row[TagNamesKey] = row[TagNamesKey].ToString().Substring(0, row[TagNamesKey].ToString().LastIndexOf(','));
                                        }
                                    }

                                    if (owner.groups != null)
                                    {
                                        // Group ids are split on a bar, unlike tag ids, but the
                                        // joined names still use the comma separator.
                                        string[] groupIds = row[GroupIdsKey].ToString().Split(new char[] { '|' }, StringSplitOptions.RemoveEmptyEntries);
                                        foreach (JToken group in owner.groups)
                                        {
                                            for (int y = 0; y < groupIds.Length; y++)
                                            {
                                                if (Convert.ToInt32(groupIds[y]) == Convert.ToInt32(group[GroupIdKey]))
                                                {
                                                    row[GroupNamesKey] = row[GroupNamesKey]?.ToString() + group[ItemNameKey]?.ToString() + Separator;
                                                }
                                            }
                                        }
                                        if (row[GroupNamesKey].ToString() != null && row[GroupNamesKey].ToString() != "")
                                        {
                                            row[GroupNamesKey] = row[GroupNamesKey].ToString().Substring(0, row[GroupNamesKey].ToString().LastIndexOf(','));
                                        }
                                    }

                                    // Converts the numeric status to its label from statusNames.
                                    row[StatusNameKey] = statusNames[Convert.ToInt32(row[StatusKey])];
                                    // Copies the enriched row into the combined table, keeping
                                    // only the columns both tables share.
                                    dt.ImportRow(pageTable.Rows[ie]);
                                }
                            }
                            else
                            {
                                // A page with no rows still adds one blank row to the export, so
                                // the later row count check passes even when nothing was found.
                                DataRow emptyRow = dt.NewRow();
                                dt.Rows.Add(emptyRow);
                            }
                            // Advances to the next page and moves the offset with it: after page 1
                            // of size 50, number is 2 and the offset is 50.
                            int current = number;
                            number = current + 1;
                            obj[OffsetKey] = (number - 1) * pagesize;
                            // With totalpage 3, pages 1 and 2 set needNextPage and page 3 ends the
                            // loop; the progress text shows the page about to be fetched.
                            if (number <= totalpage)
                            {
                                needNextPage = true;
                                owner.form.Browser.Browser.GetFrame(ProgressFrameName).ExecuteJavascript(ProgressScriptStart + string.Format(Resources.ExportProgressFormat, number, totalpage) + ScriptEnd);
                            }
                        }
                    }
                    // Waits a second after every request, including the last one.
                    Thread.Sleep(1000);
                }
                while (needNextPage && owner.running);

                bool saved = false;
                // Maps each column name to the header text passed to the spreadsheet writer.
                Dictionary<string, string> headers = new Dictionary<string, string>();
                headers.Add(IdKey, IdKey);
                headers.Add(SourceKey, "Source");
                headers.Add(WeChatKey, "WeChat");
                headers.Add(TagNamesKey, "Tags");
                headers.Add(GroupNamesKey, "Groups");
                headers.Add(StatusNameKey, "Status");
                headers.Add(CreateTimeKey, "Created");
                headers.Add(CreatorNameKey, "Creator");
                headers.Add(OwnerNameKey, "Owner");
                headers.Add(RemarkKey, "Remark");
                headers.Add(CompanyKey, "Company");
                headers.Add(NameKey, "Name");
                headers.Add(MobileKey, "Mobile");
                headers.Add(PhoneKey, "Phone");

                // No file is written when the table is empty or the export was stopped, and saved
                // stays false.
                if (dt != null && dt.Rows.Count > 0 && owner.running)
                {
                    saved = NPOIHelper.PageSaveToXls(filename, dt, headers);
                }
                // The progress display is hidden on every path that reaches the save step, whether
                // or not a file was written.
                owner.form.Browser.Browser.GetFrame(ProgressFrameName).ExecuteJavascript(HideProgressScript);

                // Success needs both the flag still set and a successful write; any other outcome
                // reports failure.
                if (owner.running & saved)
                {
                    owner.form.Browser.ExecuteJavascript(SucceededScriptStart + Resources.ExportSucceeded + ScriptEnd);
                    return;
                }
                owner.form.Browser.ExecuteJavascript(FailedScriptStart + Resources.ExportFailed + ScriptEnd);
            }
        }
    }
}
