/*
 * Hosts the report page in an embedded Chromium view and answers the page's script calls for
 * loading history, exporting statistics and exporting tables. When the main frame finishes
 * loading, operator identity, server addresses, permissions and cached lists are injected as a
 * global `data` object. The page requests a time range through OnDownLoad: VerifyDateTime turns it
 * into a begin and end time, and StartDownLoad syncs history for that range, running the stored
 * callback script when the sync succeeds or fails. OnExportChatStatistics reads the range saved by
 * the last StartDownLoad (HistoryStartTime and HistoryEndTime), so it depends on a prior download.
 * CallBackJS and historySyncFailed are shared between the sync starter and the sync event
 * handlers.
 */
using System;
using System.Collections.Generic;
using System.Data;
using System.Drawing;
using System.Globalization;
using System.Linq;
using System.Threading;
using System.Windows.Forms;
using Newtonsoft.Json;
using Newtonsoft.Json.Linq;
using Net.HtmlUI;
using Chromium.Remote.Event;
using WCClient.Code.Data.History;
using WCClient.Code.Models;

namespace WCClient.Forms
{
    public partial class frmReport : WinFormium
    {
        /// <summary>
        /// Script-callable handler that opens the Chromium developer tools for this window.
        /// </summary>
        void OnDevTools(object a, CfrV8HandlerExecuteEventArgs b)
        {
            ShowDevTools();
        }
        /// <summary>
        /// Script-callable handler: expects one JSON argument with timekey, optional begintime and
        /// endtime, and callback, which is script text run once the history sync ends.
        /// </summary>
        void OnDownLoad(object a, CfrV8HandlerExecuteEventArgs b)
        {
            try
            {
                if(b.Arguments!=null && b.Arguments.Length>0)
                {
                    // The first argument is parsed as a JSON object; malformed JSON throws and is
                    // only logged by the catch below.
                    JObject data=JsonConvert.DeserializeObject<JObject>(b.Arguments[0].ToString());
                    if(data==null)
                    {
                        return;
                    }
                    DateTime beginTime=DateTime.MinValue;
                    DateTime endTime=DateTime.MinValue;
                    // VerifyDateTime returns false only for a custom range longer than 90 days,
                    // and it has already shown a warning; no sync starts then.
                    if(VerifyDateTime(data,ref beginTime,ref endTime))
                    {
                        // The callback is stored before the sync starts because the completion and
                        // failure handlers run it later, possibly from another event.
                        CallBackJS=data["callback"].ToString();
                        StartDownLoad(beginTime, endTime);
                    }
                }
            }
            catch(Exception ex)
            {
                WCClient.Code.Common.LogHelper.Log($"[frmReport.OnDownLoad]{ex.ToString()}");
            }
        }
        /// <summary>
        /// Runs on every load end, but only the main frame gets the data object, so sub-frames do
        /// not overwrite it.
        /// </summary>
        void OnLoadEnd(object a, Chromium.Event.CfxOnLoadEndEventArgs b)
        {
            try
            {
                //JS代码预先加载，下级界面可使用 data 变量包含当前登录的操作员身份信息、访问地址等，格式为 json 类型
                if(b.Frame.IsMain)
                {
                    JObject data=new JObject();
                    data.Add("appname", AppResource.AppTitle);//应用名称
                    data.Add("operatorid", JToken.FromObject(WCClient.Code.Config.OperatorID));//操作员标识符
                    data.Add("operatorname", WCClient.Code.Config.OperatorName);//操作员名称
                    data.Add("operatorgroupid", JToken.FromObject(WCClient.Code.Config.GroupID));//操作员所属分组的编号
                    data.Add("fileserverurl", WCClient.Code.Config.ServerURL);//文件服务器地址
                    data.Add("uploadURL", WCClient.Code.Config.UploadURL);//文件上传服务器地址
                    data.Add("useravatarURL", WCClient.Code.Config.FaceURL);//用户头像访问地址
                    data.Add("avatarURL", WCClient.Code.Config.AvatarURL);//工号头像访问地址
                    data.Add("avatar", WCClient.Code.Config.Avatar);//操作员头像文件
                    // The role is read from the operator cache under the key RoleID_<id>; if it is
                    // not cached, permission is sent as an empty string instead of failing.
                    RoleItem roleinfo=WCClient.Code.OperatorCacheManager.GetCacheModel<RoleItem>($"RoleID_{WCClient.Code.Config.RoleID.ToString()}", "");
                    data.Add("permission", roleinfo==null?"":WCClient.Code.PermissionHelper.GetOperatorPermissionString(roleinfo.permission));//操作员权限
                    data.Add("accountpermission", WCClient.Code.PermissionHelper.GetAccountPermissionString(WCClient.Code.Config.AccountPermission));//通讯账号权限
                    // Module list comes from the settings cache keyed by the numeric value of
                    // EnumCertModuleType.None.
                    List<DictionaryItem> modules=WCClient.Code.SettingCacheManager.GetCacheList<DictionaryItem>($"DictionaryDecimalKey_{((int)WCClient.Code.EnumCertModuleType.None).ToString()}", "");
                    data.Add("modules", JToken.FromObject(modules));
                    List<OperatorGroupItem> operatorgroups=WCClient.Code.OperatorCacheManager.GetCacheList<OperatorGroupItem>(null, "");//操作员分组
                    data.Add("operatorgroups", operatorgroups==null? null: JToken.FromObject(operatorgroups));
                    List<SimpleOperatorItem> operators=WCClient.Code.OperatorCacheManager.GetOperators();//操作员
                    data.Add("operators", operators==null? null: JToken.FromObject(operators));
                    // Assigned as a global script variable, so the page's scripts can read `data`
                    // after load without calling back into .NET.
                    ExecuteJavascript($"data={JsonConvert.SerializeObject(data, Formatting.None)};");
                }
            }
            catch(Exception ex)
            {
                WCClient.Code.Common.LogHelper.Log($"[frmReport.OnLoadEnd]{ex.ToString()}");
            }
        }
        /// <summary>
        /// Script-callable handler: expects JSON with filename, optional firstchatoid and
        /// firstchatgid (comma-separated operator and group ids), status (comma-separated status
        /// codes), pagesize and totalcount. It asks for a save path, then pages through the state
        /// statistics on a background delegate.
        /// </summary>
        void OnExportChatStatistics(object a, CfrV8HandlerExecuteEventArgs b)
        {
            try
            {
                if(b.Arguments!=null && b.Arguments.Length>0)
                {
                    JObject data=JsonConvert.DeserializeObject<JObject>(b.Arguments[0].ToString());
                    if(data==null || data["filename"]==null)
                    {
                        return;
                    }
                    string filename=data["filename"].ToString();
                    string firstchatoid=data["firstchatoid"]==null? null:WCClient.Code.Common.CheckData.Check_String(data["firstchatoid"]);
                    string firstchatgid=data["firstchatgid"]==null? null:WCClient.Code.Common.CheckData.Check_String(data["firstchatgid"]);
                    string status=data["status"]==null? null:WCClient.Code.Common.CheckData.Check_String(data["status"]);
                    // Page number is 1-based and is advanced by the fetch loop below.
                    int number=1;
                    int pagesize=data["pagesize"]==null? 0: WCClient.Code.Common.CheckData.Check_Int(data["pagesize"]);
                    int totalcount=WCClient.Code.Common.CheckData.Check_Int(data["totalcount"]);
                    // Initial page count for the first progress text, e.g. totalcount 45 and
                    // pagesize 20 gives 2.25, rounded up to 3 pages; the loop recomputes it from
                    // the real query total.
                    int totalpage=(int)Math.Ceiling((double)totalcount/(double)pagesize);
                    SaveFileDialog dialog=new SaveFileDialog();
                    dialog.Filter=DialogResource.ExcelFilter;
                    dialog.FileName=filename+".xls";
                    // Cancelling the dialog ends the export before any progress is shown or data
                    // is queried.
                    if(dialog.ShowDialog()!=DialogResult.OK)
                    {
                        return;
                    }
                    ExecuteJavascript("showProgress('"+string.Format(ReportResource.ExportProgress, 1, totalpage)+"');");
                    string savepath=dialog.FileName;
                    // Combined result table written to the file; each fetched page's rows are
                    // copied in here, so it holds every page rather than only the last one.
                    DataTable datasource=new DataTable();
                    datasource.Columns.Add("operatoraccount", typeof(string));
                    datasource.Columns.Add("operatorname", typeof(string));
                    datasource.Columns.Add("status", typeof(string));
                    datasource.Columns.Add("nickname", typeof(string));
                    datasource.Columns.Add("flag", typeof(string));
                    datasource.Columns.Add("statusname", typeof(string));
                    datasource.Columns.Add("flagname", typeof(string));
                    datasource.Columns.Add("createtime", typeof(string));
                    // The export body runs as a delegate so the UI thread is not blocked while
                    // pages are queried and the file is written.
                    Action a1=new Action(()=> {
                        try
                        {
                            // The worker thread takes the configured language as its UI culture so
                            // resource strings such as state names and messages come out in that
                            // language.
                            Thread.CurrentThread.CurrentUICulture=new CultureInfo(WCClient.Code.Config.GetLngFromKey(WCClient.Properties.Settings.Default.Language));
                            int total=0;
                            bool hasnext=true;
                            DataTable table=null;
                            HOperatorLogData logdata=new HOperatorLogData();
                            do
                            {
                                // Cleared at the start of each pass; only the page check at the
                                // bottom sets it again.
                                hasnext=false;
                                string where=string.Empty;
                                List<string> conditions=new List<string>();
                                // Operator ids are mapped to operator names through the cached
                                // operator list, and each matching name becomes an OR condition;
                                // ids with no cached operator are skipped.
                                if(!string.IsNullOrEmpty(firstchatoid))
                                {
                                    string[] ids=firstchatoid.Split(new char[]{','}, StringSplitOptions.RemoveEmptyEntries);
                                    List<SimpleOperatorItem> operators=WCClient.Code.OperatorCacheManager.GetOperators();
                                    foreach(string id in ids)
                                    {
                                        SimpleOperatorItem op=operators.FirstOrDefault(o=>o.operatorid==WCClient.Code.Common.CheckData.Check_Long(id));
                                        if(op!=null)
                                        {
                                            conditions.Add("operatorname='"+EscapeSql(op.operatorname)+"'");
                                        }
                                    }
                                }
                                // Each group id adds one OR condition per cached operator in that
                                // group, so a group and an operator selected together are merged
                                // into one OR list.
                                if(!string.IsNullOrEmpty(firstchatgid))
                                {
                                    string[] ids=firstchatgid.Split(new char[]{','}, StringSplitOptions.RemoveEmptyEntries);
                                    List<SimpleOperatorItem> operators=WCClient.Code.OperatorCacheManager.GetOperators();
                                    foreach(string id in ids)
                                    {
                                        List<SimpleOperatorItem> groupoperators=operators.FindAll(o=>o.groupid==WCClient.Code.Common.CheckData.Check_Long(id));
                                        foreach(SimpleOperatorItem op in groupoperators)
                                        {
                                            conditions.Add("operatorname='"+EscapeSql(op.operatorname)+"'");
                                        }
                                    }
                                }
                                if(conditions.Count>0)
                                {
                                    where="("+string.Join(" or ", conditions)+")";
                                }
                                // Status text is stripped to digits and commas before being placed
                                // in the IN list, e.g. "1, 3x" becomes "1,3"; it is ANDed with the
                                // operator conditions when both exist.
                                if(!string.IsNullOrEmpty(status))
                                {
                                    string statuslist=new string(status.Where(c=>char.IsDigit(c) || c==',').ToArray());
                                    where=string.IsNullOrEmpty(where)? "status in ("+statuslist+")": where+" and status in ("+statuslist+")";
                                }
                                // Fetches one page for the range stored by StartDownLoad; total is
                                // returned through the ref argument.
                                table=logdata.GetStateStatisticsDataTable(HistoryStartTime, HistoryEndTime, number, pagesize, ref total, where);
                                // The page count is refreshed from the total the query reports, so
                                // the loop stops at the real number of pages even if the page's
                                // totalcount differed.
                                totalpage=(int)Math.Ceiling((double)total/(double)pagesize);
                                if(table!=null && table.Rows.Count>0)
                                {
                                    // Display columns are added to each fetched page so localized
                                    // text can be filled before the row is copied.
                                    table.Columns.Add("statusname", typeof(string));
                                    table.Columns.Add("flagname", typeof(string));
                                    // State names are looked up by position, so a status of 0 to 4
                                    // maps to State0 to State4.
                                    string[] statenames=new string[]{ChatStateResource.State0, ChatStateResource.State1, ChatStateResource.State2, ChatStateResource.State3, ChatStateResource.State4};
                                    foreach(DataRow row in table.Rows)
                                    {
                                        row["statusname"]=statenames[WCClient.Code.Common.CheckData.Check_Long(row["status"])];
                                        row["flagname"]=WCClient.Code.Common.CheckData.Check_Int(row["flag"])>0? ChatStateResource.Flagged: ChatStateResource.Unflagged;
                                        // The exported nickname combines nickname and remark, e.g.
                                        // nickname "Ann" with remark "VIP" becomes "Ann(VIP)".
                                        row["nickname"]=WCClient.Code.Common.CheckData.Check_String(row["nickname"])+"("+WCClient.Code.Common.CheckData.Check_String(row["remark"])+")";
                                        datasource.ImportRow(row);
                                    }
                                }
                                // Number moves to the next page after each fetch. With 3 pages:
                                // after page 1 number is 2, after page 2 it is 3, and after page 3
                                // it is 4, which is greater than 3 and ends the loop.
                                number++;
                                if(number<=totalpage)
                                {
                                    hasnext=true;
                                    ExecuteJavascript("updateProgress('"+string.Format(ReportResource.ExportProgress, number, totalpage)+"');");
                                }
                            } while(hasnext);
                            // Maps column names to header captions; the nickname header is a fixed
                            // literal, not a resource string.
                            Dictionary<string, string> headers=new Dictionary<string, string>();
                            headers.Add("operatoraccount", ReportHeaderResource.OperatorAccount);
                            headers.Add("operatorname", ReportHeaderResource.OperatorName);
                            headers.Add("statusname", ReportHeaderResource.ChatState);
                            headers.Add("nickname", "nickname");
                            headers.Add("flagname", ReportHeaderResource.ChatFlag);
                            headers.Add("createtime", ReportHeaderResource.ChatTime);
                            bool isok=false;
                            // The file is written only if the last fetched page had rows;
                            // otherwise isok stays false and the page is shown the failure
                            // message.
                            if(table!=null && table.Rows.Count>0)
                            {
                                isok=WCClient.Code.Common.NPOIHelper.PageSaveToXls(savepath, datasource, headers);
                            }
                            ExecuteJavascript("hideProgress();");
                            // A successful export shows a success message and also sends an action
                            // log entry for the statistics export.
                            if(isok)
                            {
                                ExecuteJavascript("showSuccess('"+MessageResource.OperationSucceeded+"');");
                                WCClient.Code.SynchCommonData.ReportActionLog(WCClient.Code.EnumActionModule.tjbb, WCClient.Code.EnumActionKind.none,WCClient.Code.EnumActionSub.export, "导出会话统计表","");
                            }
                            else
                            {
                                ExecuteJavascript("showError('"+MessageResource.OperationFailed+"');");
                            }
                        }
                        catch(Exception ex)
                        {
                            WCClient.Code.Common.LogHelper.Log($"[frmReport.Export]{ex.ToString()}");
                        }
                    });
                    // Starts the delegate asynchronously and returns immediately, so the script
                    // call finishes before the export does.
                    a1.BeginInvoke(null,null);
                }
            }
            catch(Exception ex)
            {
                WCClient.Code.Common.LogHelper.Log($"[frmReport.Export]{ex.ToString()}");
            }
        }
        /// <summary>
        /// Doubles single quotes so operator names can sit inside the quoted literals of the where
        /// text; null stays null.
        /// </summary>
        static string EscapeSql(string value)
        {
            return value==null? null: value.Replace("'", "''");
        }
        /// <summary>
        /// Script-callable handler: expects JSON with json (a serialized table) and filename, and
        /// writes that table to an xls file chosen by the user.
        /// </summary>
        void OnExportExcel(object a, CfrV8HandlerExecuteEventArgs b)
        {
            try
            {
                if(b.Arguments!=null && b.Arguments.Length>0)
                {
                    JObject data=JsonConvert.DeserializeObject<JObject>(b.Arguments[0].ToString());
                    if(data==null || data["json"]==null || data["filename"]==null)
                    {
                        return;
                    }
                    string json=data["json"].ToString();
                    string filename=data["filename"].ToString();
                    SaveFileDialog dialog=new SaveFileDialog();
                    dialog.Filter=DialogResource.ExcelFilter;
                    dialog.FileName=filename+".xls";
                    if(dialog.ShowDialog()!=DialogResult.OK)
                    {
                        return;
                    }
                    string savepath=dialog.FileName;
                    // Captures the form so the background delegate can check its state and post
                    // the result back to it.
                    frmReport rthis=this;
                    Action a1=new Action(()=> {
                        try
                        {
                            // The table comes straight from the page's JSON, so its columns are
                            // whatever the page sent.
                            DataTable data1=JsonConvert.DeserializeObject<DataTable>(json);
                            bool isok=WCClient.Code.Common.NPOIHelper.DataTableToExcel(data1, savepath, true);
                            // If the form was closed or never got a handle while the file was
                            // being written, the result is dropped, because BeginInvoke would fail
                            // on such a form.
                            if(!rthis.IsHandleCreated || rthis.IsDisposed)
                            {
                                return;
                            }
                            // The result message is marshalled back to the form's UI thread before
                            // script runs.
                            rthis.BeginInvoke(new Action(()=> {
                                if(isok)
                                {
                                    rthis.ExecuteJavascript("showSuccess('"+MessageResource.OperationSucceeded+"');");
                                    WCClient.Code.SynchCommonData.ReportActionLog(WCClient.Code.EnumActionModule.tjbb, WCClient.Code.EnumActionKind.none,WCClient.Code.EnumActionSub.export, "导出会话统计表","");
                                }
                                else
                                {
                                    rthis.ExecuteJavascript("showError('"+MessageResource.OperationFailed+"');");
                                }
                            }));
                        }
                        catch(Exception ex)
                        {
                            WCClient.Code.Common.LogHelper.Log($"[frmReport.Export]{ex.ToString()}");
                        }
                    });
                    a1.BeginInvoke(null,null);
                }
            }
            catch(Exception ex)
            {
                WCClient.Code.Common.LogHelper.Log($"[frmReport.Export]{ex.ToString()}");
            }
        }
        /// <summary>
        /// Turns the page's timekey into a range. 0 is a custom range; 2 is yesterday; 3 is the
        /// last 7 days and 4 the last 30 days, both from midnight to now; any other value means
        /// today from midnight to now. Returns false only when a custom range exceeds 90 days.
        /// </summary>
        public bool VerifyDateTime(JObject data,ref DateTime beginTime,ref DateTime endTime)
        {
            int timekey=WCClient.Code.Common.CheckData.Check_Int(data["timekey"]);
            DateTime nowTime=DateTime.Now;
            // Default range is today from midnight to the current time; the cases below only
            // change what differs from it.
            beginTime=new DateTime(nowTime.Year, nowTime.Month, nowTime.Day, 0, 0, 0);
            endTime=DateTime.Now;
            switch(timekey)
            {
                case 0:
                    beginTime=WCClient.Code.Common.CheckData.Check_DateTime(data["begintime"]);
                    endTime=WCClient.Code.Common.CheckData.Check_DateTime(data["endtime"]);
                    // A missing or reversed custom range falls back to the whole of today, from
                    // 00:00:00 to 23:59:59, instead of being rejected.
                    if(beginTime==DateTime.MinValue || endTime==DateTime.MinValue || endTime<beginTime)
                    {
                        beginTime=new DateTime(nowTime.Year, nowTime.Month, nowTime.Day, 0, 0, 0);
                        endTime=new DateTime(nowTime.Year, nowTime.Month, nowTime.Day, 23, 59, 59);
                    }
                    else
                    {
                        TimeSpan days=endTime-beginTime;
                        //统计由系统自动汇总数据，应当限制最多查询范围
                        if(days.TotalDays>90)
                        {
                            Chromium.ExecuteJavascript("showWarning('"+TipResource.QueryRangeTooLong+"');");
                            return false;
                        }
                    }
                    break;
                case 2:
                    // For yesterday, the start moves to the previous midnight and the end is one
                    // second before today's midnight, e.g. 2:00 p.m. today gives yesterday
                    // 00:00:00 to 23:59:59.
                    beginTime=beginTime.AddDays(-1);
                    endTime=beginTime.AddDays(1).AddSeconds(-1);
                    break;
                case 3:
                    beginTime=beginTime.AddDays(-7);
                    break;
                case 4:
                    beginTime=beginTime.AddDays(-30);
                    break;
            }
            return true;
        }

        /// <summary>
        /// Syncs history for the range, or runs the callback at once if that same range was already
        /// synced without failure.
        /// </summary>
        public void StartDownLoad(DateTime begin, DateTime end)
        {
            // Reuse works only when both times match exactly; a range ending at DateTime.Now
            // differs on each call and always syncs again.
            if(begin==HistoryStartTime && end==HistoryEndTime && !historySyncFailed)
            {
                Chromium.ExecuteJavascript(CallBackJS);
                return;
            }
            HistoryStartTime=begin;
            HistoryEndTime=end;
            historySyncFailed=false;
            // Handlers are removed before the new sync so repeated downloads never register them
            // twice.
            WCClient.Code.AppGlobal.HistorySyncCompleted-=HistorySyncCompleted;
            WCClient.Code.AppGlobal.HistorySyncFail-=HistorySyncFail;
            WCClient.Code.AppGlobal.HistorySyncProgress-=HistorySyncProgress;
            // The string identifies this form as the sync owner; FormClosing cancels with the same
            // key.
            bool result=WCClient.Code.SynchHistoryData.Start(begin, end, "frmReport");
            // Handlers are added only when the sync starts; if it does not start, the range is
            // marked failed so the next request with the same range retries instead of reusing it.
            if(result)
            {
                WCClient.Code.AppGlobal.HistorySyncCompleted+=HistorySyncCompleted;
                WCClient.Code.AppGlobal.HistorySyncFail+=HistorySyncFail;
                WCClient.Code.AppGlobal.HistorySyncProgress+=HistorySyncProgress;
            }
            else
            {
                historySyncFailed=true;
                // The callback still runs on failure so the page can leave its waiting state.
                Chromium.ExecuteJavascript(CallBackJS);
            }
        }
        /// <summary>
        /// Shows the sync's progress text on the page; the text is placed inside a quoted script
        /// string as it is.
        /// </summary>
        void HistorySyncProgress(int a, string b)
        {
            Chromium.ExecuteJavascript("showProgress('"+b+"');");
        }
        /// <summary>
        /// Set by a failed or unstarted sync and cleared when a new sync starts; StartDownLoad
        /// checks it to decide whether a repeated range can reuse the earlier result.
        /// </summary>
        bool historySyncFailed=false;
        void HistorySyncFail(object a)
        {
            historySyncFailed=true;
            Chromium.ExecuteJavascript(CallBackJS);
        }
        void HistorySyncCompleted()
        {
            Chromium.ExecuteJavascript(CallBackJS);
        }

        void frmReport_Load(object a, EventArgs b)
        {
            if(WCClient.Code.AppGlobal.DevToolsEnabled())
            {
                WCClient.Code.DevToolsHelper.Attach(this);
            }
        }
        /// <summary>
        /// Detaches the sync handlers so they do not fire on a closed form, and cancels the
        /// download started under this form's key.
        /// </summary>
        void frmReport_FormClosing(object a, FormClosingEventArgs b)
        {
            WCClient.Code.AppGlobal.HistorySyncCompleted-=HistorySyncCompleted;
            WCClient.Code.AppGlobal.HistorySyncFail-=HistorySyncFail;
            WCClient.Code.AppGlobal.HistorySyncProgress-=HistorySyncProgress;
            WCClient.Code.SynchHistoryData.Instance.CancelDownload("frmReport");
        }
        /// <summary>
        /// Releases designer components before the base form disposes the browser host.
        /// </summary>
        protected override void Dispose(bool disposing)
        {
            if(disposing && components!=null)
            {
                components.Dispose();
            }
            base.Dispose(disposing);
        }
        /// <summary>
        /// Base handling runs first; a registered DevTools message with the matching command id
        /// then opens the developer tools.
        /// </summary>
        protected override void WndProc(ref Message m)
        {
            base.WndProc(ref m);
            if(m.Msg==WCClient.Code.DevToolsHelper.MessageId)
            {
                if((int)m.WParam==WCClient.Code.DevToolsHelper.CommandId)
                {
                    Chromium.ShowDevTools();
                }
            }
        }
        /// <summary>
        /// Designer layout: a maximized, centered form whose Load and FormClosing events are wired
        /// to the handlers above.
        /// </summary>
        void InitializeComponent()
        {
            SuspendLayout();
            AutoScaleDimensions=new SizeF(6F, 12F);
            AutoScaleMode=AutoScaleMode.Font;
            ClientSize=new Size(916, 799);
            Margin=new Padding(2, 2, 2, 2);
            Name="frmReport";
            StartPosition=FormStartPosition.CenterScreen;
            Text="frmReport";
            WindowState=FormWindowState.Maximized;
            FormClosing+=frmReport_FormClosing;
            Load+=frmReport_Load;
            ResumeLayout(false);
        }
    }
}
