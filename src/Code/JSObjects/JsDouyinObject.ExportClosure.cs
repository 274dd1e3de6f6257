/*
 * Exports a list of records to a spreadsheet file. It copies five values from obj into request
 * parameters and turns the date-range value into start and end parameters. It then sends them
 * through DoYinHttpRequest and converts the returned rows into a six-column DataTable that
 * NPOIHelper.PageSaveToXls writes to filename. The result lands in state.success, on a state
 * object that also points back to this instance. When the two checks on cyy.gCOmqM7ZSS7 pass,
 * state.czb is handed to QrtJL6ogJgbUiRiKZ899.
 */
using System;
using System.Collections.Generic;
using System.Data;
using Chromium.WebBrowser;
using WCClient.Code.Common;
using Newtonsoft.Json;
using Newtonsoft.Json.Linq;

namespace WCClient.Code.JSObjects
{
    public partial class JsDouyinObject : JSObject
    {
        private sealed partial class mv
        {
            internal void cyz()
            {
                // success starts false and is only set by the save, so an empty reply, an error
                // flag or an exception all leave it false.
                JsDouyinObject.mw state = new JsDouyinObject.mw();
                state.cza = this;
                state.success = false;
                try
                {
                    Dictionary<string, string> param = new Dictionary<string, string>();
                    // Each of these five keys is read straight from obj with no null check, so a
                    // missing key fails here and the failure is reported by the catch block.
                    param.Add(Str(9410), obj[Str(9410)].ToString());
                    param.Add(Str(391072), obj[Str(391072)].ToString());
                    param.Add(Str(24464), obj[Str(24464)].ToString());
                    param.Add(Str(42374), obj[Str(42374)].ToString());
                    param.Add(Str(8346), obj[Str(8346)].ToString());

                    // When the range value is empty, no start or end parameter is made and the
                    // empty range value is sent unchanged.
                    if (!string.IsNullOrEmpty(param[Str(42374)]))
                    {
                        string range = param[Str(42374)];
                        DateTime now = DateTime.Now;
                        // The first two named ranges give the same seven-day window: run on the
                        // 15th, start is the 8th and end is the 15th with the Str(394530) suffix
                        // added.
                        if (range == Str(17908))
                        {
                            param[Str(394516)] = now.AddDays(-7d).ToString(Str(157430));
                            param[Str(13994)] = now.ToString(Str(157430)) + Str(394530);
                        }
                        else if (range == Str(188078))
                        {
                            param[Str(394516)] = now.AddDays(-7d).ToString(Str(157430));
                            param[Str(13994)] = now.ToString(Str(157430)) + Str(394530);
                        }
                        else if (range == Str(394552))
                        {
                            param[Str(394516)] = now.AddDays(-30d).ToString(Str(157430));
                            param[Str(13994)] = now.ToString(Str(157430)) + Str(394530);
                        }
                        else
                        {
                            // A custom range is two dates joined by ';'. A value without ';' makes
                            // dates[1] throw, which the catch reports. The end moves one day
                            // forward, so a range from the first to the fifth sends the sixth as
                            // the end.
                            string[] dates = param[Str(42374)].Split(new char[] { ';' });
                            param[Str(394516)] = CheckData.Check_DateTime(dates[0].Trim()).ToString(Str(157430));
                            param[Str(13994)] = CheckData.Check_DateTime(dates[1].Trim()).AddDays(1d).ToString(Str(157430));
                        }
                        // The raw range key is removed only after it has been turned into start
                        // and end values, so the request carries only those two.
                        param.Remove(Str(42374));
                    }

                    string result = cyy.gCOmqM7ZSS7.DoYinHttpRequest(Str(394700), param, "");

                    // A null or empty reply skips the export, but the callback check below still
                    // runs.
                    if (!string.IsNullOrEmpty(result))
                    {
                        obj = JsonConvert.DeserializeObject<JObject>(result);
                        // A true value under this key counts as failure: the reply text is logged
                        // and no file is written.
                        if (CheckData.Check_Bool(obj[Str(27622)]))
                        {
                            gyyHvSogSBSnbftxLe9Z(Str(394934) + result);
                        }
                        else
                        {
                            DataTable table = new DataTable();
                            // Rows sit two levels deep in the reply. If either level is missing,
                            // table stays empty and a file with only the header row is still
                            // written.
                            if (obj[Str(27676)] != null && obj[Str(27676)][Str(69438)] != null)
                            {
                                table = JsonConvert.DeserializeObject<DataTable>(CheckData.Check_String(obj[Str(27676)][Str(69438)]));
                            }

                            DataTable export = new DataTable();
                            // The column keys here match the keys of the headers dictionary below,
                            // so a column added or renamed in one needs the same change in the
                            // other.
                            export.Columns.Add(new DataColumn(Str(8346), ResolveType(16777226)));
                            export.Columns.Add(new DataColumn(Str(24464), ResolveType(16777226)));
                            export.Columns.Add(new DataColumn(Str(394732), ResolveType(16777220)));
                            export.Columns.Add(new DataColumn(Str(360), ResolveType(16777226)));
                            export.Columns.Add(new DataColumn(Str(392830), ResolveType(16777226)));
                            export.Columns.Add(new DataColumn(Str(42374), ResolveType(16777226)));

                            if (table != null && table.Rows.Count > 0)
                            {
                                // These three derived columns are added to the source table. If
                                // the reply already has a column with one of these names, Add
                                // throws and the export stops in the catch.
                                table.Columns.Add(Str(42374));
                                table.Columns.Add(Str(24464));
                                table.Columns.Add(Str(392830));

                                for (int y = 0; y < table.Rows.Count; y++)
                                {
                                    DataRow row = table.Rows[y];

                                    // The first label is set when either counter is above zero; if
                                    // both are zero or fail to parse as positive, the second label
                                    // is set.
                                    if (CheckData.Check_Int(row[Str(394754)]) > 0 || CheckData.Check_Int(row[Str(394792)]) > 0)
                                    {
                                        row[Str(24464)] = Str(394810);
                                    }
                                    else
                                    {
                                        row[Str(24464)] = Str(394820);
                                    }

                                    if (CheckData.Check_Int(row[Str(394830)]) == 0)
                                    {
                                        row[Str(392830)] = Str(394856);
                                    }
                                    else
                                    {
                                        row[Str(392830)] = Str(392930);
                                    }

                                    // When aZkA70ogL8Ng5xEjRDuv returns true for the parsed time
                                    // and DateTime.MinValue, the row gets no formatted date.
                                    if (aZkA70ogL8Ng5xEjRDuv(CheckData.Check_DateTime(row[Str(394864)]), DateTime.MinValue))
                                    {
                                        row[Str(42374)] = null;
                                    }
                                    else
                                    {
                                        row[Str(42374)] = CheckData.Check_DateTime(row[Str(394864)]).ToString(Str(323124));
                                    }

                                    // Runs once for each source row, after all three derived cells
                                    // are filled.
                                    BDEMMxogR26NTX5pvCHB(export, row);
                                }
                            }

                            Dictionary<string, string> headers = new Dictionary<string, string>();
                            headers.Add(Str(8346), Str(394888));
                            headers.Add(Str(24464), Str(394900));
                            headers.Add(Str(394732), Str(394912));
                            headers.Add(Str(360), Str(209892));
                            headers.Add(Str(392830), Str(393068));
                            headers.Add(Str(42374), Str(394922));

                            state.success = NPOIHelper.PageSaveToXls(filename, export, headers);
                        }
                    }

                    // Reached after a finished export and after an error-flag or empty reply, but
                    // not after an exception.
                    if (yXDr1Jog1lAMc1YeYn2H(cyy.gCOmqM7ZSS7) && !BNdK0xogIKGUvOby4C0L(cyy.gCOmqM7ZSS7))
                    {
                        QrtJL6ogJgbUiRiKZ899(cyy.gCOmqM7ZSS7, new Action(state.czb));
                    }
                }
                catch (Exception ex)
                {
                    gyyHvSogSBSnbftxLe9Z(Str(394998) + ex.ToString());
                }
            }

            private static string Str(int id)
            {
                // Each id is looked up and the result is cast to string, so a value that is not a
                // string throws here.
                return (string)s30DKUxc3TiQUNiwbXv.Agm0O2xlrXeyA4AtOK4.I39m704EPVs(id);
            }

            private static Type ResolveType(int token)
            {
                return Type.GetTypeFromHandle(nBneDpxK69KaHxLX48u.rhBGvvxjIxtKT1DUX5A.mDp9Vv8c2BVaQ(token));
            }
        }
    }
}
