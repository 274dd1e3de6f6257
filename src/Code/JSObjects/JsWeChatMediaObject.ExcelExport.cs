/*
 * Fetches records page by page through the host form's token-authenticated HTTP request, merges
 * them into one DataTable and writes that table to a spreadsheet file with NPOIHelper. Each loop
 * pass gets an access token, requests one page, parses the nested JSON payload, adds a computed
 * difference column and imports the rows. It then advances the page and reports progress by
 * running JavaScript in a browser frame. The isExporting field is set at the start and checked by
 * the loop and before saving, so clearing it stops fetching and skips the save.
 */
using Chromium.WebBrowser;
using Newtonsoft.Json;
using Newtonsoft.Json.Linq;
using System;
using System.Collections.Generic;
using System.Data;
using System.Threading;
using System.Windows.Forms;
using WCClient.Code.Common;
using WCClient.Code.Models;

namespace WCClient.Code.JSObjects
{
    public partial class JsWeChatMediaObject : JSObject
    {
        /// <summary>
        /// number is the 1-based first page to fetch; it is advanced locally as pages arrive.
        /// </summary>
        private void BmpSaveToXls(JObject data, string filename, int number, int pagesize, int totalpage)
        {
            isExporting = true;
            string argument1 = (string)CheckData.Check_String(data["str9410"]);
            string argument2 = (string)CheckData.Check_String(data["str8364"]);
            string argument3 = (string)CheckData.Check_String(data["str439712"]);

            JObject request = new JObject();
            // The offset is the count of rows before the page, e.g. number 3 and pagesize 50 give
            // 100.
            request.Add("str117090", (number - 1) * pagesize);
            request.Add("str2220", pagesize);
            request.Add("str9410", argument1);
            request.Add("str8364", argument2);
            request.Add("str439712", argument3);

            DataTable dataTable = new DataTable();
            dataTable.Columns.Add(new DataColumn("str67134", typeof(string)));
            dataTable.Columns.Add(new DataColumn("str68308", typeof(string)));
            dataTable.Columns.Add(new DataColumn("str439734", typeof(string)));
            dataTable.Columns.Add(new DataColumn("str439762", typeof(string)));
            dataTable.Columns.Add(new DataColumn("str439802", typeof(string)));
            dataTable.Columns.Add(new DataColumn("str439844", typeof(string)));
            dataTable.Columns.Add(new DataColumn("str439874", typeof(string)));

            bool hasNextPage = true;
            do
            {
                hasNextPage = false;
                // A token is fetched on every pass; if none is available the method returns
                // without saving, messaging or running the closing script.
                TokenItem mpAccessToken = SettingCacheManager.GetMPAccessToken(true);
                if (mpAccessToken == null)
                {
                    return;
                }
                request["str27540"] = (string)CheckData.Check_String(mpAccessToken.token);

                string response = hostForm.WeChat_Token_HttpRequest("str439906", request, "");
                // When the response equals this string nothing is parsed, hasNextPage stays false
                // and the loop ends after the pause.
                if (string.Compare("str27596", response) != 0)
                {
                    JObject result = JsonConvert.DeserializeObject(response) as JObject;
                    if (!hostForm.IsHandleCreated || hostForm.IsDisposed)
                    {
                        return;
                    }
                    if (result == null)
                    {
                        return;
                    }
                    // On an error flag the rows gathered so far are dropped; one error code also
                    // clears the cached token.
                    if (Convert.ToBoolean(result["str27622"]))
                    {
                        if (result["str27640"].ToString() == "str27650")
                        {
                            SettingCacheManager.ResetMPAccessToken();
                        }
                        return;
                    }

                    // The result carries its payload as a JSON string, so it is deserialized a
                    // second time.
                    JObject content = JsonConvert.DeserializeObject((string)CheckData.Check_String(result["str27676"])) as JObject;
                    if (content != null)
                    {
                        DataTable page = JsonConvert.DeserializeObject<DataTable>((string)CheckData.Check_String(content["str49732"]));
                        if (page != null && page.Rows.Count > 0)
                        {
                            page.Columns.Add("str439844");
                            for (int index = 0; index < page.Rows.Count; index++)
                            {
                                // The new column holds the difference of two numeric columns, e.g.
                                // 10 and 3 give 7; ImportRow then copies values into dataTable's
                                // same-named columns.
                                page.Rows[index]["str439844"] = CheckData.Check_Int(page.Rows[index]["str439762"]) - CheckData.Check_Int(page.Rows[index]["str439802"]);
                                dataTable.ImportRow(page.Rows[index]);
                            }
                        }
                        else
                        {
                            // An empty page still adds one blank row, so the table is never empty
                            // and is still saved.
                            DataRow emptyRow = dataTable.NewRow();
                            dataTable.Rows.Add(emptyRow);
                        }

                        number = number + 1;
                        request["str117090"] = (number - 1) * pagesize;
                        // Fetching stops at totalpage or page 20, whichever comes first; starting
                        // at 1 with totalpage 30, pages 1 to 20 are fetched.
                        if (number <= totalpage && number <= 20)
                        {
                            hasNextPage = true;
                            hostForm.Chromium.Browser.GetFrame("str19246").ExecuteJavaScript(string.Concat("str439948", string.Format(PageProgressFormat(), number, totalpage), "str8526"));
                        }
                    }
                }
                // The pause runs after every pass, including the last.
                Thread.Sleep(1000);
            }
            while (hasNextPage && isExporting);

            bool saved = false;
            // Pairs each dataTable column name with a string passed to PageSaveToXls.
            Dictionary<string, string> dictionary = new Dictionary<string, string>();
            dictionary.Add("str67134", "str67134");
            dictionary.Add("str68308", "str439998");
            dictionary.Add("str439734", "str440010");
            dictionary.Add("str439762", "str394856");
            dictionary.Add("str439802", "str36948");
            dictionary.Add("str439844", "str440024");
            dictionary.Add("str439874", "str440034");

            if (dataTable != null && dataTable.Rows.Count > 0 && isExporting)
            {
                saved = NPOIHelper.PageSaveToXls(filename, dataTable, dictionary);
            }
            // This script runs whether or not the save happened.
            hostForm.Chromium.Browser.GetFrame("str19246").ExecuteJavaScript("str440042");

            // A cancelled export or a failed save both show the failure message.
            if (isExporting && saved)
            {
                MessageBox.Show(hostForm.Chromium, string.Concat("str119420", ExportSucceededText(), "str8526"));
            }
            else
            {
                MessageBox.Show(hostForm.Chromium, string.Concat("str43056", ExportFailedText(), "str8526"));
            }
        }
    }
}
