/*
 * Exports fast-reply items to a spreadsheet file and then reports the outcome in the browser page.
 * It walks the shared reply data, keeps the items that match the requested kind, and writes one
 * row per item into a DataTable named "FastReply". The DataTable is wrapped in a DataSet and
 * handed to NPOIHelper to be written to the file. The UI feedback is then queued onto the main
 * form's thread. Failures are logged and end as a failure tip, not a thrown exception.
 */
using System;
using System.Collections.Generic;
using System.Data;
using Chromium.Remote;
using Chromium.Remote.Event;
using WCClient.Code.Models;
using WCClient.Code.Common;
using Chromium.WebBrowser;
using Net.HtmlUI;

namespace WCClient.Code.JSObjects
{
    public partial class JsFastReplyObject : JSObject
    {
        /// <summary>
        /// When kind is 0, only items whose ownerid is 0 are exported. When kind is 1, only items
        /// with a nonzero ownerid are exported. Any other value skips both filters and looks up
        /// types the same way as kind 1.
        /// </summary>
        private void ExportReplyList(int kind, string filename)
        {
            try
            {
                // The UI callback captures this flag. It stays false if building the table or
                // writing the file throws.
                bool success = false;
                try
                {
                    DataTable table = new DataTable("FastReply");
                    table.Columns.AddRange(new DataColumn[]
                    {
                        new DataColumn("TypeName"),
                        new DataColumn("Title"),
                        new DataColumn("Content"),
                        new DataColumn("ContentType"),
                        new DataColumn("Seq"),
                        new DataColumn("ContentTitle"),
                        new DataColumn("ContentLink"),
                        new DataColumn("CoverImage"),
                        new DataColumn("Summary")
                    });
                    // If the item list is null, the empty table with its column definitions is
                    // still exported.
                    if (replyData.ReplyItemList != null)
                    {
                        ReplyTypeItem type = null;
                        List<ReplyTypeItem> typeList = replyData.ReplyTypeList;
                        foreach (ReplyItem item in replyData.ReplyItemList)
                        {
                            if (kind == 0 && item.ownerid != 0L)
                                continue;
                            if (kind == 1 && item.ownerid == 0L)
                                continue;
                            // A type must match the item's typeid and be in the same owner scope.
                            // So an ownerid-0 item never resolves to a nonzero-owner type with the
                            // same id, and the reverse.
                            if (kind == 0)
                                type = typeList != null ? typeList.Find(t => t.ownerid == 0L && t.id == item.typeid) : null;
                            else
                                type = typeList != null ? typeList.Find(t => t.ownerid != 0L && t.id == item.typeid) : null;

                            DataRow row = table.NewRow();
                            // Items with no matching type are grouped under "Default".
                            row["TypeName"] = type != null ? (object)type.name : "Default";
                            row["Title"] = item.title;
                            row["Content"] = item.content;
                            row["ContentType"] = item.contenttype;
                            row["Seq"] = item.seq;
                            row["ContentTitle"] = item.contenttitle;
                            row["ContentLink"] = item.contentlink;
                            row["CoverImage"] = item.coverimage;
                            row["Summary"] = item.summary;
                            table.Rows.Add(row);
                        }
                    }
                    DataSet dataSet = new DataSet();
                    dataSet.Tables.Add(table);
                    NPOIHelper.DataSetToExcel(dataSet, filename);
                    success = true;
                }
                catch (Exception ex)
                {
                    LogHelper.Log("ExportReplyList error: " + ex.ToString());
                }
                // Without a live window handle BeginInvoke cannot run, so no tip is shown and only
                // the log, if any, remains.
                if (!mainForm.IsHandleCreated || mainForm.IsDisposed)
                    return;
                // BeginInvoke queues the tip onto the form's thread and does not wait for it to
                // finish.
                mainForm.BeginInvoke(new Action(() =>
                {
                    if (success)
                    {
                        mainForm.Chromium.ExecuteJavascript("showTip('" + ReplyMessages.ExportSucceeded() + "')");
                        // The action log is only reported after a successful export.
                        SynchCommonData.ReportActionLog(EnumActionModule.szzx, EnumActionKind.szzx_kjhf, EnumActionSub.update, "export fast reply", "");
                    }
                    else
                    {
                        mainForm.Chromium.ExecuteJavascript("showTip('" + ReplyMessages.ExportFailed() + "')");
                    }
                }));
            }
            catch (Exception ex)
            {
                // This catches failures from the marshalling step itself, such as the form being
                // disposed between the check and BeginInvoke.
                LogHelper.Log("ExportReplyList error: " + ex.ToString());
            }
        }
    }
}
