/*
 * Serves requests from a Chromium page for chat history, exports, tags and evaluations, and
 * answers them by running named page JavaScript functions with JSON built by Json.NET. Most public
 * methods first check that X4ymxGffoUP and its Chromium are usable, then queue their work through
 * X4ymxGffoUP.BeginInvoke, or Invoke when they must return a bool. Data comes from ServerResource
 * tables and dictionaries, the HSessionData, HMessageData and HRecordData helpers, and HTTP
 * requests. ExportChat instead runs on the calling thread and holds X4ymxGffoUP.sync while it
 * syncs, writes and packs each session. Exceptions are logged and, where the page needs to know,
 * reported through an overlay message, not rethrown.
 */
using Chromium;
using Chromium.Remote.Event;
using Chromium.WebBrowser;
using Net.HtmlUI;
using Newtonsoft.Json;
using Newtonsoft.Json.Linq;
using WCClient.Code;
using WCClient.Code.Common;
using WCClient.Code.Data.History;
using WCClient.Code.Data.Widget;
using WCClient.Code.Models;
using WCClient.Ctrl;
using WCClient.Ctrl.History;
using System;
using System.Collections.Generic;
using System.Data;
using System.IO;
using System.Linq;
using System.Text;
using System.Windows.Forms;

namespace WCClient.Code.JSObjects
{
    public partial class JsHistoryObject : JSObject
    {
        /// <summary>
        /// 获取会话的好友列表
        /// </summary>
        public void GetFriendList(string query_key, string search_state, int start, int length)
        {
            // This catch only covers the checks and the scheduling. The delegate runs later on the
            // thread behind X4ymxGffoUP, so its errors do not come back here; only the per-row
            // catch inside it handles row errors.
            try
            {
                if (X4ymxGffoUP.Chromium != null)
                {
                    // Without a created handle, Control.BeginInvoke throws
                    // InvalidOperationException, so a disposed or handle-less X4ymxGffoUP makes
                    // the call do nothing and the page gets no callback.
                    if (!X4ymxGffoUP.IsDisposed && X4ymxGffoUP.IsHandleCreated)
                    {
                        X4ymxGffoUP.BeginInvoke(new Action(delegate
                        {
                            // total stays 0 when QueryState already reads queryed, so in that case
                            // the page receives "0" in extra.total.
                            int total = 0;
                            //先检查查询状态
                            if (ServerResource.QueryState != EnumQueryState.queryed)
                            {
                                // A ctrlWidget_ChatQuery is built from the page's own query
                                // arguments and started. The wait below runs only while QueryState
                                // reads querying.
                                ctrlWidget_ChatQuery queryctrl = new ctrlWidget_ChatQuery(query_key, search_state, start, length);
                                queryctrl.NetQuery();
                                int i = 0;
                                // Polls every 100 ms with Application.DoEvents so queued window
                                // messages still run. i reaches 151 after 151 sleeps, about 15.1
                                // seconds, and the loop then gives up even if the query is still
                                // running. If the state is not querying at the first check, there
                                // is no wait at all.
                                while (ServerResource.QueryState == EnumQueryState.querying)
                                {
                                    Application.DoEvents();
                                    i++;
                                    System.Threading.Thread.Sleep(100);
                                    if (i > 150) break;
                                }
                                // total is read from the query control after the wait ends,
                                // whether the query finished or timed out.
                                total = queryctrl.GetTotal();
                            }
                            bool success = true;
                            DataTable dt = ServerResource.DataTable_Chats;
                            List<HFriendItem> chats = new List<HFriendItem>();
                            // An empty filter selects every row, sorted by lastsessionstate
                            // descending, then lastsessionstoptime, then lastsessiontime, all
                            // newest first. For example, a row with state 1 comes before a row
                            // with state 0 whatever its times.
                            foreach (DataRow row in dt.Select("", "lastsessionstate DESC, lastsessionstoptime DESC, lastsessiontime DESC"))
                            {
                                // The fields use direct casts. A DBNull or mistyped cell throws
                                // InvalidCastException, and the catch logs it and leaves that
                                // visitor out of the list.
                                try
                                {
                                    HFriendItem friend = new HFriendItem
                                    {
                                        Uid = (string)row["visitorid"],
                                        Groupid = (string)row["groupid"],
                                        Name = (string)row["visitorname"],
                                        Face = (string)row["visitorface"],
                                        Sex = CheckData.Check_Int(row["visitorsex"]),
                                        Area = (string)row["visitorarea"],
                                        LastSessionId = (long)row["lastsessionid"],
                                        LastSessionTime = (DateTime)row["lastsessiontime"],
                                        LastSessionState = (int)row["lastsessionstate"],
                                        LastSessionStopTime = (DateTime)row["lastsessionstoptime"],
                                        LastService = (string)row["lastservice"],
                                        CountStarsBolck = CheckData.Check_Double(row["countstarsblock"]),
                                        Rate = (int)row["rate"]
                                    };
                                    //group  pid字段来源于列表。隐私模式下这里无pid且为null
                                    ServerResource.Chaoshichuliren.TryGetValue(CheckData.Check_Int(row["groupid"]), out string _gp);
                                    // The group name comes from Chaoshichuliren when it has the
                                    // integer groupid. Otherwise the row's pid is used, and a
                                    // DBNull pid throws in the cast, so that row is skipped by the
                                    // catch.
                                    if (_gp != null)
                                    {
                                        friend.Group = _gp;
                                    }
                                    else
                                    {
                                        friend.Group = (string)row["pid"];
                                    }
                                    chats.Add(friend);
                                }
                                catch (Exception ce) { LogHelper.Log(ce.ToString()); }

                            }
                            string json;
                            json = Newtonsoft.Json.JsonConvert.SerializeObject(chats, Formatting.None);

                            // groupsum is always a one-element list holding
                            // ServerResource.DI_GroupSumAll.
                            List<DictionaryItem> newGpNums = new List<DictionaryItem> { ServerResource.DI_GroupSumAll };

                            Dictionary<string, string> extra = new Dictionary<string, string>();
                            extra.Add("total", total.ToString());
                            extra.Add("StartKey", start.ToString());
                            extra.Add("query_key", query_key);
                            string extrajson = Newtonsoft.Json.JsonConvert.SerializeObject(extra);
                            // The envelope is built by string concatenation. success is always
                            // true here and is lowered to "true". For example:
                            // {"success":true,"data":[...],"groupsum":[...],"extra":{"total":"0","StartKey":"20","query_key":"k"}}.
                            // All extra values are strings.
                            string sb = "{\"success\":" + success.ToString().ToLower() + ",\"data\":" + json + ",\"groupsum\":" + Newtonsoft.Json.JsonConvert.SerializeObject(newGpNums) + ",\"extra\":" + extrajson + "}";
                            // The JSON text is used as a JavaScript object literal in the call
                            // argument, so the page function receives an object, not a string.
                            X4ymxGffoUP.Chromium.ExecuteJavascript("GetFriendList_Query(" + sb + ")");
                        }));
                    }
                }
            }
            catch (Exception ce) { LogHelper.Log(ce.ToString()); }

        }
        /// <summary>
        /// 获取会话的聊天记录
        /// </summary>
        public void GetChatList(long sessionid)
        {
            try
            {
                if (X4ymxGffoUP.Chromium != null)
                {
                    if (!X4ymxGffoUP.IsDisposed && X4ymxGffoUP.IsHandleCreated)
                    {
                        X4ymxGffoUP.BeginInvoke(new Action(delegate
                        {
                            // The local lookup may return null. That is accepted only when the
                            // realtime case below applies.
                            HSessionItem session = new HSessionData().GetHSessionItem(sessionid);
                            // Nothing is sent to the page unless the session exists locally or the
                            // app is in realtime mode and this is ServerResource.ToSessionid.
                            if (session != null || (ServerResource.NowState == EnumGetDataState.realtime && ServerResource.ToSessionid == sessionid))
                            {
                                bool success = false;
                                JObject data = null;
                                Dictionary<string, string> dic = null;
                                // The realtime case wins even when the session also exists
                                // locally, so the live server list is used for the current target
                                // session.
                                if (ServerResource.NowState == EnumGetDataState.realtime && ServerResource.ToSessionid == sessionid)
                                {
                                    dic = new Dictionary<string, string>();
                                    dic.Add("url", ServerResource.ToVisitorurl);
                                    // The request URL carries the account fields as query values,
                                    // and DateTime.Now.Ticks in newguid makes each URL differ. dic
                                    // passes ToVisitorurl as "url" to HttpGetData.
                                    string result = RequestCommon.HttpGetData(Config.ServerURL + "/Client/ChatHistory/ajax_GetChatHistoryList?actiontype=chatlist&accountid=" + Config.AccountID + "&accountkey=" + Config.AccountKey + "&clientkey=" + Config.ClientKey + "&newguid=" + DateTime.Now.Ticks, "GET", dic);

                                    // A top-level JSON object deserializes to a JObject. Any other
                                    // shape makes the "as" give null, and SerializeObject(null)
                                    // later sends the literal null to the page.
                                    data = Newtonsoft.Json.JsonConvert.DeserializeObject(result) as JObject;
                                    success = data != null && data["data"] != null;
                                }
                                else
                                {
                                    // session is non-null here: the realtime case is excluded, so
                                    // the outer test could only pass through session != null.
                                    HSessionData hdata = new HSessionData();
                                    List<TmpMessageItem> messages = hdata.GetChatMessageItems(sessionid);
                                    success = messages != null && messages.Count > 0;

                                    dic = new Dictionary<string, string>();
                                    dic.Add("visitorid", session.VisitorId);
                                    dic.Add("sessionid", session.SessionId.ToString());
                                    dic.Add("groupid", session.GroupId.ToString());
                                    // The type tag follows NowState: local gives "local", net
                                    // gives "net", and any other state gives "network". That
                                    // includes realtime mode when this session is not ToSessionid.
                                    if (ServerResource.NowState == EnumGetDataState.local)
                                    {
                                        dic.Add("type", "local");
                                    }
                                    else if (ServerResource.NowState == EnumGetDataState.net)
                                    {
                                        dic.Add("type", "net");
                                    }
                                    else
                                    {
                                        dic.Add("type", "network");
                                    }

                                    data = new JObject();

                                    JArray arr = new JArray();
                                    foreach (TmpMessageItem msg in messages)
                                    {
                                        JObject jo = new JObject();
                                        // Messages that GetJson_ChatMessage maps to null are
                                        // dropped. The rest are copied field by field into a
                                        // JObject, in the order the page reads them.
                                        ChatMessage m = SynchCommonData.GetJson_ChatMessage(msg, false, 1);
                                        if (m == null) continue;
                                        jo.Add("messageid", m.messageid);
                                        jo.Add("speaker", m.speaker);
                                        jo.Add("usertype", m.usertype);
                                        // addtime is sent as a number from
                                        // LongHelper.DateTimeToLong. The nested extra object
                                        // carries the same time as a DateTime in Json.NET's
                                        // default date format.
                                        jo.Add("addtime", LongHelper.DateTimeToLong(m.addtime));
                                        jo.Add("contentid", m.contentid);
                                        jo.Add("content", m.content);
                                        jo.Add("bubble", m.bubble);
                                        jo.Add("history", m.history);
                                        jo.Add("mailid", m.mailid);
                                        jo.Add("filename", m.filename);
                                        jo.Add("oldfilename", m.oldfilename);
                                        jo.Add("filesize", m.filesize);
                                        // filetype, sendstate and recverstate are passed through
                                        // Check_Int so the page always gets integers.
                                        jo.Add("filetype", CheckData.Check_Int(m.filetype));
                                        jo.Add("sendstate", CheckData.Check_Int(m.sendstate));
                                        jo.Add("recverstate", CheckData.Check_Int(m.recverstate));
                                        ChatMessageExtra extra = new ChatMessageExtra();
                                        extra.addtime = m.addtime;
                                        extra.speaker = m.speaker;
                                        extra.speakeruid = m.SpeakerUid;
                                        // extra is serialized to a string and parsed back so it
                                        // nests as a JObject rather than a string value.
                                        jo.Add("extra", JObject.Parse(Newtonsoft.Json.JsonConvert.SerializeObject(extra)));
                                        arr.Add(jo);
                                    }
                                    // The page receives {"msgdata":[...]} in the local case,
                                    // instead of the server's object used in the realtime case.
                                    data.Add("msgdata", arr);
                                }
                                string json = Newtonsoft.Json.JsonConvert.SerializeObject(data, Formatting.None);

                                string type;
                                // In the realtime case dic holds only "url", so TryGetValue leaves
                                // type null. Concatenation then gives {type:''}.
                                dic.TryGetValue("type", out type);
                                // The second argument is a JavaScript literal with a single-quoted
                                // value, for example {type:'local'}.
                                X4ymxGffoUP.Chromium.ExecuteJavascript("GetChatList(" + json + ",{type:'" + type + "'})");
                            }
                        }));
                    }
                }
            }
            catch (Exception ce) { LogHelper.Log(ce.ToString()); }

        }
        /// <summary>
        /// 加载批量下载记录的信息
        /// </summary>
        public void Exchistory()
        {
            try
            {
                if (X4ymxGffoUP.Chromium != null)
                {
                    if (!X4ymxGffoUP.IsDisposed && X4ymxGffoUP.IsHandleCreated)
                    {
                        X4ymxGffoUP.BeginInvoke(new Action(delegate
                        {
                            // Loads the batch task records, the same kind that ExportChat adds
                            // with AddBatchTaskInfo in export mode "1", and hands them to
                            // WCOnlineObject.db_GetTasks.
                            List<HBatchTaskInfo> hbatchs = new HRecordData().GetBatchTaskInfo();
                            string json = Newtonsoft.Json.JsonConvert.SerializeObject(hbatchs, Formatting.None);
                            X4ymxGffoUP.Chromium.ExecuteJavascript("WCOnlineObject.db_GetTasks(" + json + ")");
                        }));
                    }
                }
            }
            catch (Exception ce) { LogHelper.Log(ce.ToString()); }

        }
        /// <summary>
        /// 聊天内容导出
        /// </summary>
        public void ExportChat(string sessionids, string querykey, string querystate, int querygid, string querytext, int fqlid, int querymode, string secondSearch)
        {
            // syncEntered is set only after Enter succeeds, so the finally block never exits a
            // lock this call does not hold.
            bool syncEntered = false;
            try
            {
                // This runs on the calling thread, not through BeginInvoke. GetExportHData builds
                // the table of sessions to export from the page's selection and query arguments.
                DataTable data = ServerResource.GetExportHData(sessionids, querykey, querystate, querygid, querytext, fqlid, querymode, secondSearch);

                // A null or empty table takes the else branch. That throws, and the catch logs it
                // and shows the export-error overlay.
                if (data != null && data.Rows.Count > 0)
                {
                    if (!X4ymxGffoUP.IsDisposed && X4ymxGffoUP.IsHandleCreated)
                    {
                        X4ymxGffoUP.BeginInvoke(new Action(delegate
                        {
                            
                            // The first progress message, (total, "0", "0"), is queued through
                            // BeginInvoke. Later progress calls run ExecuteJavascript directly
                            // from this thread.
                            X4ymxGffoUP.Chromium.ExecuteJavascript("overlay_chat_doing(\"" + data.Rows.Count + "\",\"0\",\"0\")");
                        }));

                    }
                    List<long> sIDs = new List<long>();
                    int doneNum = 0;
                    // X4ymxGffoUP.sync is waited on, then entered. It stays held through both
                    // loops, the packing and the batch record, until the finally block.
                    LockSlim.WaitLockSlim(X4ymxGffoUP.sync);
                    X4ymxGffoUP.sync.Enter();
                    syncEntered = true;
                    int successCount = 0;
                    int failNum = 0;


                    List<string> failSessionID = new List<string>();
                    // First pass: for each row, a fresh SynchHistoryClient pulls that session's
                    // messages. Failed sessions are removed from sIDs and kept in failSessionID,
                    // so only synced ids reach the second pass.
                    foreach (DataRow dataRow in data.Rows)
                    {
                        long sid = CheckData.Check_Long(dataRow["sessionid"]);
                        sIDs.Add(sid);
                        string visitorid = CheckData.Check_String(dataRow["visitorid"]);
                        string visitorname = CheckData.Check_String(dataRow["visitorname"]);
                        var _client = new SynchHistoryClient(Config.ServerURL, Config.AccountID, Config.AccountKey, Config.ClientKey);
                        _client.visitorid = visitorid;
                        _client.sessionid = sid;
                        _client.SynchMessage_Bladk(true);
                        if (!_client.success)
                        {
                            sIDs.Remove(sid);
                            failNum++;
                            failSessionID.Add(sid + "");
                        }
                        doneNum++;
                        // Progress is reported as total, done and a constant '0'. With 10 rows,
                        // after the third session it sends ('10','3','0'). Failed sessions count
                        // as done.
                        X4ymxGffoUP.Chromium.ExecuteJavascript("overlay_chat_doing('" + data.Rows.Count + "','" + doneNum + "','0')");
                    }
                    // Second pass: each synced session is written out and named. Any exception is
                    // confined to that session by the catch below, so the loop goes on with the
                    // next id.
                    for (int i1 = 0; i1 < sIDs.Count; i1++)
                    {
                        try
                        {
                            var sID = sIDs[i1];
                            // The session's text is dumped to a .txt file in the application base
                            // directory. It is named by a timestamp down to ten-thousandths of a
                            // second.
                            string cotent = ServerResource.GetDifXmlStringBySession(sID + "").ToString();
                            string path = AppDomain.CurrentDomain.BaseDirectory + "/" + DateTime.Now.ToString("yyyy-MM-dd-HH-mm-ss-ffff") + ".txt";
                            StreamHelper.WriteFile(path, cotent);
                            BatchDaima bd;
                            // The BatchDaima is read under a lock on the dictionary itself. A
                            // missing sID makes the indexer throw KeyNotFoundException, which
                            // counts the session as failed.
                            lock (ServerResource.dic_ExportCOntent)
                            {
                                bd = ServerResource.dic_ExportCOntent[sID];
                            }
                            
                            // The row is found again by a sessionid filter. [0] takes the first
                            // match, which exists because the id came from this table.
                            DataRow dr = data.Select("sessionid=" + sID + "")[0];
                            string beginDate = CheckData.Check_String(dr["sessiontime"]);
                            var visitorname = CheckData.Check_String(dr["visitorname"]);
                            var visitorid = CheckData.Check_String(dr["visitorid"]);
                            // The name pattern is visitorname_sessiontime_sessionid_now, for
                            // example Ann_<sessiontime>_42_<yyyy-MM-dd-HHmmss>. Both names then go
                            // through the path escape and file-name helpers.
                            string savename = visitorname + "_" + beginDate + "_" + sID + "_" + DateTime.Now.ToString("yyyy-MM-dd-HHmmss", System.Globalization.CultureInfo.CurrentCulture);
                            string savename_notime = visitorname + "_" + sID + "_" + DateTime.Now.ToString("yyyy-MM-dd-HHmmss", System.Globalization.CultureInfo.CurrentCulture);
                            savename = PathHelper.fileNameParse(PathHelper.pathFileNameEscapeChar(savename));
                            savename_notime = PathHelper.fileNameParse(PathHelper.pathFileNameEscapeChar(savename_notime));
                            // Finds a name whose stripped form below is not yet used as a key in
                            // Dic_visitorname by trying the bare name, then name2, name3 and so
                            // on. For example, if "Ann" is
                            // taken the result is "Ann2". The counter stops at 1000, and after
                            // that the last candidate is used even if it is taken.
                            string _vjid = visitorname;
                            int _n = 1;
                            while (ServerResource.Dic_visitorname.Keys.Contains(VisitorKey(visitorname, _n)) && _n < 1000)
                            {
                                _n++;
                                _vjid = visitorname + _n;
                            }

                            // The final name keeps only ASCII letters and digits. A name left
                            // empty gets the counter, so "李" with _n=1 becomes "1", and "Ann Lee"
                            // becomes "AnnLee".
                            string vname = System.Text.RegularExpressions.Regex.Replace(_vjid, @"[^0-9a-zA-Z]+", "");
                            if (string.IsNullOrEmpty(vname))
                            {
                                vname += _n;
                            }
                            // From here on visitorname holds the stripped name. The mode-2 file
                            // name and bd.visitorName use it, while savename above was built from
                            // the original name.
                            visitorname = vname;
                            Dictionary<string, string> dicvisobj = new Dictionary<string, string>() { { "visitorid", visitorid }, { "visitorname", visitorname } };
                            // An entry for a visitorid registered by an earlier export is
                            // replaced. Dictionary.Add throws ArgumentException when the name key
                            // already exists. That
                            // exception lands in the per-session catch, which logs the id to
                            // failid.txt.
                            ServerResource.Dic_visitorname[visitorid] = dicvisobj;
                            ServerResource.Dic_visitorname.Add(visitorname, dicvisobj);
                            bd.visitorName = visitorname;


                            string exFile = CheckData.Check_String(ServerResource.exportfolder);
                            switch (Config.ExportMode)
                            {
                                case "1": //会话对应聊天记录
                                    break;
                                case "2":
                                    // Mode "2" needs date_range in the form start|end. Spaces
                                    // become '_' and colons '-' before Check_DateString, and the
                                    // name becomes visitorname_start-end_now.
                                    string[] date_range = ServerResource.date_range.Split('|');
                                    if (date_range != null && date_range.Length == 2)
                                    {
                                        savename = visitorname + "_" + CheckData.Check_DateString(date_range[0].Replace(" ", "_").Replace(":", "-")) + "-" + CheckData.Check_DateString(date_range[1].Replace(" ", "_").Replace(":", "-")) + "_" + DateTime.Now.ToString("yyyy-MM-dd-HH-mm-ss");

                                        savename = PathHelper.fileNameParse(PathHelper.pathFileNameEscapeChar(savename));

                                        if (!string.IsNullOrEmpty(exFile))
                                        {
                                            // When the folder exists it is deleted and recreated
                                            // for each session that takes this branch. Failures in
                                            // either step are swallowed, so the export goes on.
                                            if (Directory.Exists(exFile))
                                            {
                                                try
                                                {
                                                    Directory.Delete(exFile, true);
                                                    Directory.CreateDirectory(exFile);
                                                }
                                                catch (Exception)
                                                {

                                                }
                                            }


                                        }
                                    }

                                    break;
                            }



                            // Only sessions that reach this point count as successes. Sync
                            // failures were already removed from sIDs and never get here.
                            successCount++;
                        }
                        catch (Exception ce)
                        {
                            // The failing session id is logged with the exception text and also
                            // written to log/failid.txt under the base directory.
                            string sid = CheckData.Check_String(sIDs[i1]);

                            LogHelper.Log("导出:会话ID:" + sid + "出现错误!(出错内容:" + ce.ToString() + ")");
                            StreamHelper.WriteFile(AppDomain.CurrentDomain.BaseDirectory + "log/failid.txt", sIDs[i1] + "", Encoding.UTF8, true);
                        }

                    }
                    // The staging folder is fixed as a subfolder of Config.ExportPath and always
                    // starts empty: it is created, or deleted and recreated if it was already
                    // there.
                    ServerResource.exportfolder = Config.ExportPath + "/准备转档文件夹/";
                    if (!Directory.Exists(ServerResource.exportfolder))
                    {
                        Directory.CreateDirectory(ServerResource.exportfolder);
                    }
                    else
                    {
                        Directory.Delete(ServerResource.exportfolder, true);
                        Directory.CreateDirectory(ServerResource.exportfolder);
                    }

                    // Mode "1" packs the staging folder and mode "2" writes the failure list. Any
                    // other ExportMode value does neither.
                    switch (Config.ExportMode)
                    {
                        case "1":
                            string exportpath = Config.ExportPath + "/" + Config.export_filename;

                            // A target name ending in "zip", in any letter case, is packed as an
                            // archive. Any other name is used as a directory.
                            if (exportpath.ToLower().EndsWith("zip"))
                            {
                                // The temp folder name carries a timestamp down to ten-thousandths
                                // of a second. The staging folder is zipped into it, the target
                                // path is switched to backslashes, and any existing target file is
                                // deleted before packing.
                                string random = DateTime.Now.ToString("yyyyMMddHHmmssffff");
                                string tempFolder = Config.ExportPath + "/temp" + random + "/";
                                Directory.CreateDirectory(tempFolder);
                                StreamHelper.ZipUserDir(ServerResource.exportfolder, tempFolder);
                                exportpath = exportpath.Replace("/", "\\");
                                if (File.Exists(exportpath))
                                {
                                    File.Delete(exportpath);
                                }
                                // If the 7z command fails, the temp folder is zipped with
                                // StreamHelper.ZipFile into ziptemp.zip and moved to the target.
                                // If that move throws, the zip goes to log_exportError under the
                                // base directory with a timestamped name.
                                if (!ZipHelper.MyCommand(tempFolder, exportpath, "7z"))
                                {
                                    string ziptemppath = Config.ExportPath + "/ziptemp.zip";
                                    LogHelper.Log("7z压缩失败，换用另一个压缩算法尝试压缩:" + ziptemppath);

                                    StreamHelper.ZipFile(tempFolder, ziptemppath);
                                    if (File.Exists(ziptemppath))
                                    {
                                        try
                                        {
                                            File.Move(ziptemppath, exportpath);
                                        }
                                        catch (Exception)
                                        {
                                            string newpath = AppDomain.CurrentDomain.BaseDirectory + "log_exportError/" + DateTime.Now.ToString("yyyy-MM-dd-H-mm-ss-ffff") + "_ziptemp.zip";
                                            if (!Directory.Exists(PathHelper.GetDirName(newpath)))
                                                Directory.CreateDirectory(PathHelper.GetDirName(newpath));
                                            if (!ziptemppath.Equals(newpath))
                                            {
                                                File.Move(ziptemppath, newpath);
                                                LogHelper.Log("检测到文件已经存在，移动压缩文件失败,文件已移动到:" + newpath);
                                            }
                                        }
                                    }
                                    else
                                    {
                                        LogHelper.Log("7z压缩失败，备用压缩算法亦失败");
                                    }
                                }
                                // The temp folder is removed whichever way the packing went.
                                DirectoryHelper.DeleteDirectory(tempFolder);
                            }
                            else
                            {
                                // The trailing slash is trimmed before DirectoryInfo.Name is read.
                                // The staging folder is then copied to exportpath/准备转档文件夹 and
                                // deleted.
                                if (!Directory.Exists(exportpath))
                                    Directory.CreateDirectory(exportpath);
                                if (ServerResource.exportfolder != null && ServerResource.exportfolder.EndsWith("/"))
                                    ServerResource.exportfolder = ServerResource.exportfolder.Substring(0, ServerResource.exportfolder.Length - 1);
                                DirectoryInfo dir = new DirectoryInfo(ServerResource.exportfolder);
                                string endpath = exportpath + "/" + dir.Name;
                                DirectoryHelper.CopyDirectory(ServerResource.exportfolder, endpath);
                                DirectoryHelper.DeleteDirectory(ServerResource.exportfolder);
                            }
                            break;
                        case "2":
                            // Sync failures are joined with '|', so ids 101 and 205 give
                            // "101|205". They are written to a timestamped exportFail_ file under
                            // log.
                            if (failSessionID.Count > 0)
                            {
                                string content = string.Join("|", failSessionID);
                                StreamHelper.WriteFile(AppDomain.CurrentDomain.BaseDirectory + "log/exportFail_" + DateTime.Now.ToString("yyyy-MM-dd-HH-mm-ss") + ".txt", content, Encoding.GetEncoding("utf-8"), true);
                            }
                            break;
                    }
                    // This relative path resolves against the process's current directory, not the
                    // base directory, and the file name carries a random id.
                    StreamHelper.WriteFile("ExportLOG-" + IDHelper.GetRandomID(2, false) + ".txt", "第七步，导出转档完成~个数：" + successCount + "\n", Encoding.GetEncoding("utf-8"), true);

                    // failCount covers both sync failures and second-pass exceptions. For 10 rows
                    // with 2 sync failures and 1 exception, successCount is 7 and failCount is 3.
                    int failCount = data.Rows.Count - successCount;

                    string fileName = "批量下载";
                    // saveName, for example 批量下载_<yyyy-MM-dd-HHmmss>.zip, is only used as the
                    // label of the batch record below.
                    string saveName = fileName + "_" + DateTime.Now.ToString("yyyy-MM-dd-HHmmss") + ".zip";


                    //增加批量下载记录        
                    if (Config.ExportMode == "1")  //整合模式
                    {
                        new HRecordData().AddBatchTaskInfo(saveName, data.Rows.Count, failCount);
                    }
                    else  //分离模式
                    {
                        // In mode "2" the page gets exportsuccess() only when no session failed.
                        // Otherwise no completion call is made on this path.
                        if (failCount == 0)
                        {
                            X4ymxGffoUP.Chromium.ExecuteJavascript("exportsuccess()");
                        }
                    }
                    sIDs.Clear();
                }
                else
                {
                    // The empty message only routes the no-data case into the catch, which shows
                    // the generic export-error overlay.
                    throw new Exception("");

                }

            }
            catch (Exception ex)
            {

                LogHelper.Log("Export-chat-error:" + ex.ToString());
                // Every failure that reaches here, including no data, shows the same 导出错误 overlay
                // for 5000 ms.
                X4ymxGffoUP.Chromium.ExecuteJavascript("WCOnlineObject.overlaylogShow({type:'lsdh',state:'success',msg:'导出错误~',autotime:5000})");
            }
            finally
            {
                // Releases the lock only when this call entered it. A failure in GetExportHData or
                // before Enter leaves sync untouched.
                if (syncEntered) X4ymxGffoUP.sync.Exit();
            }

        }

        public void ExportBaseData(long sessionid)
        {
            try
            {
                if (X4ymxGffoUP.Chromium != null)
                {
                    if (!X4ymxGffoUP.IsDisposed && X4ymxGffoUP.IsHandleCreated)
                    {
                        X4ymxGffoUP.BeginInvoke(new Action(delegate
                        {
                            bool success = false;
                            string downpath = "";
                            {
                                // The CSV goes into HttpDown.DownPath under a fixed prefix plus an
                                // escaped timestamp. The parent directory is created before either
                                // export helper writes the file.
                                string randomcode = "导出数据";
                                downpath = HttpDown.DownPath + "/" + randomcode + PathHelper.pathFileNameEscapeChar(DateTime.Now.ToString("yyyy-MM-dd-HHmmss", System.Globalization.CultureInfo.CurrentCulture)) + ".csv";
                                DirectoryHelper.CreateFilePathDir(downpath);
                                // sessionid 0 exports all histories through ExportHistoriesCSV.
                                // Any other value exports only that session.
                                if (sessionid == 0)
                                {
                                    success = ServerResource.ExportHistoriesCSV(downpath);
                                }
                                else
                                {
                                    success = ServerResource.ExportHistoryCSV(downpath, sessionid);
                                }
                                if (success)
                                {

                                    // A successful export is reported as an lsdh export action
                                    // with the label 导出csv.
                                    SynchCommonData.ReportActionLog(EnumActionModule.lsdh, EnumActionKind.none, EnumActionSub.export, "导出csv", "");
                                }
                                else
                                {
                                    LogHelper.Log("导出csv错误sessionid:" + sessionid + "找不到对应sessionid");

                                    // On failure the page gets two overlays: this 导出错误 one and
                                    // then the 导出失败 one below.
                                    X4ymxGffoUP.Chromium.ExecuteJavascript("WCOnlineObject.overlaylogShow({type:'lsdh',state:'success',msg:'导出错误!',autotime:5000})");
                                }

                            }
                            if (success)
                            {
                                // Backslashes become '/' and single quotes are escaped because the
                                // path sits inside single-quoted JavaScript strings. For example,
                                // C:\a'b becomes C:/a\'b.
                                X4ymxGffoUP.Chromium.ExecuteJavascript("WCOnlineObject.overlaylogShow({type:'lsdh',state:'success',msg:'数据导出完成',canopenpath:true,opentype:'csv',openpath:'" + downpath.Replace(@"\", "/").Replace("'", @"\'") + "',openName:'" + downpath.Replace(@"\", "/").Replace("'", @"\'") + "',autotime:5000})");
                            }
                            else
                            {
                                X4ymxGffoUP.Chromium.ExecuteJavascript("WCOnlineObject.overlaylogShow({type:'lsdh',state:'success',msg:'导出失败!请检查导出文件夹权限',autotime:5000})");
                            }
                        }));
                    }
                }
            }
            catch (Exception ce) { LogHelper.Log(ce.ToString()); }

        }
        /// <summary>
        /// 客户满意度回访
        /// </summary>
        public void ChatEvaluate(string visitorid, long sessionid, int evaluateid, string evaluateremark)
        {
            try
            {
                if (X4ymxGffoUP.Chromium != null)
                {
                    if (!X4ymxGffoUP.IsDisposed && X4ymxGffoUP.IsHandleCreated)
                    {
                        X4ymxGffoUP.BeginInvoke(new Action(delegate
                        {
                            // The evaluation goes through SynchCommonData.ChatEvaluate with an
                            // empty string and true as its last two arguments. The bool result
                            // only chooses which overlay is shown.
                            bool success = SynchCommonData.ChatEvaluate(visitorid, sessionid, evaluateid, evaluateremark, "", true);

                            if (success)
                            {
                                X4ymxGffoUP.Chromium.ExecuteJavascript("WCOnlineObject.overlaylogShow({type:'lsdh',state:'success',msg:'服务评价成功~！',autotime:5000})");
                            }
                            else
                            {
                                X4ymxGffoUP.Chromium.ExecuteJavascript("WCOnlineObject.overlaylogShow({type:'lsdh',state:'success',msg:'评价失败，请重试~',autotime:5000})");
                            }
                        }));
                    }
                }
            }
            catch (Exception ex)
            {
                LogHelper.Log("ChatEvaluate--error: " + ex.ToString());
            }

        }

        public void GetEvaluateItems()
        {
            try
            {
                if (X4ymxGffoUP.Chromium != null)
                {
                    if (!X4ymxGffoUP.IsDisposed && X4ymxGffoUP.IsHandleCreated)
                    {
                        X4ymxGffoUP.BeginInvoke(new Action(delegate
                        {
                            // The evaluation options held in
                            // ServerResource.DictionaryItem_Evaluate are serialized as they stand
                            // and passed to the page's EvaluateItems.
                            string json = Newtonsoft.Json.JsonConvert.SerializeObject(ServerResource.DictionaryItem_Evaluate);
                            X4ymxGffoUP.Chromium.ExecuteJavascript("EvaluateItems(" + json + ");");
                        }));
                    }
                }
            }
            catch (Exception ex)
            {
                LogHelper.Log("GetEvaluateItems--error: " + ex.ToString());
            }
        }
        public void GetHistoryListSearch(string search, int start, int length, string KeyState)
        {
            try
            {
                // The search text is logged before any availability check, so it is recorded even
                // when no result is sent.
                LogHelper.Log("GetHistoryListSearch--historysearch: " + search);
                if (X4ymxGffoUP.Chromium != null)
                {
                    if (!X4ymxGffoUP.IsDisposed && X4ymxGffoUP.IsHandleCreated)
                    {
                        X4ymxGffoUP.BeginInvoke(new Action(delegate
                        {
                            try
                            {
                                // ClearHistory runs before the paging read and before the lock is
                                // taken.
                                ServerResource.ClearHistory();


                                List<HSessionItem> hsessions = new List<HSessionItem>();
                                // The sync member is entered, and the finally block releases it
                                // even when a row conversion throws partway through the page.
                                sync.Enter();
                                try
                                {
                                int startkey = start;
                                int queryTotal = 0;
                                queryTotal = ServerResource.DataTable_Histories.Rows.Count;
                                // The page covers rows start up to min(start+length, row count),
                                // with the end excluded. With 45 rows, start 40 and length 20
                                // gives rows 40 to 44. A start at or past the count gives an empty
                                // list.
                                int pagemax = startkey + length;
                                pagemax = queryTotal < pagemax ? queryTotal : pagemax;
                                for (int i = startkey; i < pagemax; i++)
                                {
                                    DataRow row = ServerResource.DataTable_Histories.Rows[i];

                                    HSessionItem hitem = new HSessionItem
                                    {
                                        VisitorId = CheckData.Check_String(row["visitorid"]),
                                        SessionId = CheckData.Check_Long(row["sessionid"]),
                                        VisitorName = CheckData.Check_String(row["visitorname"]),
                                        VisitorFace = CheckData.Check_String(row["visitorface"]),
                                        VisitorSex = CheckData.Check_Sex(row["visitorsex"]),
                                        VisitorArea = CheckData.Check_String(row["visitorarea"]),
                                        State = CheckData.Check_Int(row["state"]),
                                        Rate = CheckData.Check_Int(row["rate"]),
                                        Reply = CheckData.Check_Int(row["reply"]),
                                        IsBlock = CheckData.Check_Bool(row["isblock"]),
                                        TalkTime = CheckData.Check_Long(row["talktime"]),
                                        GroupId = CheckData.Check_Int(row["groupid"])
                                    };
                                    // These three use direct casts. A DBNull time or ip throws,
                                    // which ends in the catch below and HistorySearch_ReStart.
                                    hitem.SessionTime = (DateTime)row["sessiontime"];
                                    hitem.StopTime = (DateTime)row["stoptime"];
                                    hitem.IP = (string)row["ip"];
                                    hsessions.Add(hitem);
                                }
                                }
                                finally
                                {
                                sync.Exit();
                                }
                                string json = Newtonsoft.Json.JsonConvert.SerializeObject(hsessions, Formatting.None);
                                // The padded search text is written as a single-quoted JavaScript
                                // string by JsonConvert.ToString with a '\'' delimiter. KeyState
                                // goes through ToJsValue, and start is a bare number.
                                X4ymxGffoUP.Chromium.ExecuteJavascript("GetHistoryList_QuerySearch(" + json + "," + Newtonsoft.Json.JsonConvert.ToString(WCClient.Ctrl.ctrlFollowKeyWork.PadFollowKeyWords(search), '\'') + "," + start + "," + ToJsValue(KeyState) + ")");
                            }
                            catch (Exception e)
                            {
                                // Errors inside the queued delegate are handled here: they are
                                // logged and the page is told to restart its search with
                                // HistorySearch_ReStart.
                                LogHelper.Log("GetHistoryListSearch--error: " + e.ToString());
                                X4ymxGffoUP.Chromium.ExecuteJavascript("HistorySearch_ReStart()");
                                return;
                            }
                        }));
                    }
                }
            }
            catch (Exception ex)
            {
                // Errors while checking or scheduling get the same restart call as errors inside
                // the delegate.
                LogHelper.Log("GetHistoryListSearch--error14: " + ex.ToString());
                X4ymxGffoUP.Chromium.ExecuteJavascript("HistorySearch_ReStart()");
                return;
            }
        }

        private static string ToJsValue(string value)
        {
            if (value != null)
            {
                try
                {
                    // Text that parses as JSON is passed through compacted. For example, " { \"a\"
                    // : 1 } " becomes {"a":1}, "123" stays 123 and "true" stays true.
                    return JToken.Parse(value).ToString(Formatting.None);
                }
                catch (JsonException) { }
            }
            // Text that is not JSON, such as abc, makes JToken.Parse throw a JsonReaderException,
            // which is a JsonException. It is then sent as the quoted string "abc".
            return Newtonsoft.Json.JsonConvert.ToString(value);
        }

        /// <summary>
        /// Gives the key that a visitor name takes for counter n, as the export builds it.
        /// </summary>
        private static string VisitorKey(string name, int n)
        {
            // Counter 1 stands for the bare name, and 2 and up are appended, matching how
            // ExportChat builds _vjid. For example, ("Ann", 3) gives "Ann3" and ("李", 1) gives
            // "1".
            string key = System.Text.RegularExpressions.Regex.Replace(n > 1 ? name + n : name, @"[^0-9a-zA-Z]+", "");
            if (string.IsNullOrEmpty(key))
            {
                key += n;
            }
            return key;
        }

        /// <summary>
        /// 加密语言包
        /// </summary>
        /// <returns></returns>
        public string EncLangFile()
        {
            try
            {
                // Returns the literal "success" on every call.
                return "success";
            }
            catch (Exception ce)
            { LogHelper.Log(ce.ToString()); }
            return "fail";
        }

        /// <summary>
        /// 会话标记
        /// </summary>
        /// <param name="sessionid"></param>
        /// <param name="tags"></param>
        /// <returns></returns>
        public bool SessionTag(long sessionid, string tags)
        {
            bool res = false;
            try
            {
                if (X4ymxGffoUP.Chromium != null)
                {
                    if (!X4ymxGffoUP.IsDisposed && X4ymxGffoUP.IsHandleCreated)
                    {
                        // Invoke runs the delegate synchronously, so res is final when the method
                        // returns it. With BeginInvoke the method would return false before any
                        // work ran.
                        X4ymxGffoUP.Invoke(new Action(delegate
                        {
                            HMessageData hdata = new HMessageData();
                            // tags is a JSON array of strings. "star" and "unstar" are handled and
                            // removed, and the rest become tags joined with ';'. For example,
                            // ["star","vip","new"] stars the session and sets "vip;new".
                            List<string> list = Newtonsoft.Json.JsonConvert.DeserializeObject<List<string>>(tags);
                            string content = "";
                            if (list.Contains("star"))
                            {
                                if (content != "") content += "-";
                                content += "加星";
                                bool star = hdata.ChangeSessionStar(sessionid, true);
                                // The action module is lsdh when sessionid is 0 and lsfw
                                // otherwise. The same rule is used for the unstar and summary
                                // logs.
                                SynchCommonData.ReportActionLog(sessionid == 0 ? EnumActionModule.lsdh : EnumActionModule.lsfw, EnumActionKind.add, EnumActionSub.star, sessionid.ToString(), sessionid.ToString());
                                list.Remove("star");
                                // res ORs the step results, so it is true when any one of star,
                                // unstar or tag update succeeded. When both star and unstar are
                                // given, star runs first.
                                res |= star;
                            }
                            if (list.Contains("unstar"))
                            {
                                if (content != "") content += "-";
                                content += "取消加星";
                                bool unstar = hdata.ChangeSessionStar(sessionid, false);
                                SynchCommonData.ReportActionLog(sessionid == 0 ? EnumActionModule.lsdh : EnumActionModule.lsfw, EnumActionKind.delete, EnumActionSub.star, sessionid.ToString(), sessionid.ToString());
                                list.Remove("unstar");
                                res |= unstar;
                            }

                            if (list.Count > 0)
                            {
                                if (content != "") content += "-";
                                content += "修改标签(" + string.Join(",", list) + ")";
                                //加标签
                                bool updatetags = hdata.ChangeSessionTags(sessionid, string.Join(";", list));
                                res |= updatetags;
                            }
                            // The combined description, for example 加星-修改标签(vip,new), is logged
                            // once and only if some step succeeded.
                            if (res)
                            {
                                SynchCommonData.ReportActionLog(sessionid == 0 ? EnumActionModule.lsdh : EnumActionModule.lsfw, EnumActionKind.change, EnumActionSub.sessionnote, "会话ID:" + sessionid, content);
                            }
                        }));
                    }
                }
            }
            catch (Exception ce)
            {
                LogHelper.Log(ce.ToString());
            }
            return res;
        }
        /// <summary>
        /// 会话批量标记
        /// </summary>
        /// <param name="visitorids"></param>
        /// <param name="tags"></param>
        /// <returns></returns>
        public bool SessionBatchTags(string visitorids, string querycontent, string querytext, int groupid, string tags)
        {
            bool res = false;
            try
            {
                if (X4ymxGffoUP.Chromium != null)
                {
                    if (!X4ymxGffoUP.IsDisposed && X4ymxGffoUP.IsHandleCreated)
                    {
                        X4ymxGffoUP.Invoke(new Action(delegate
                        {
                            HMessageData hdata = new HMessageData();
                            // visitorids is split on '|' and resolved by GetVisiterItem. Only keys
                            // present in the returned dictionary are updated.
                            Dictionary<string, string> dicvisiters = hdata.GetVisiterItem(visitorids.Split('|'));

                            List<string> list = Newtonsoft.Json.JsonConvert.DeserializeObject<List<string>>(tags);
                            string content = "";
                            if (list.Contains("star"))
                            {
                                if (content != "") content += "-";
                                content += "加星";
                                foreach (string key in dicvisiters.Keys)
                                {

                                    // The per-visitor star results are not checked. Every key gets
                                    // an action log, and res becomes true once this branch runs.
                                    bool star = hdata.ChangeVisiterStar(key);
                                    SynchCommonData.ReportActionLog(EnumActionModule.lsdh, EnumActionKind.add, EnumActionSub.star, key, key);
                                }
                                list.Remove("star");
                                res |= true;
                            }
                            if (list.Contains("unstar"))
                            {
                                if (content != "") content += "-";
                                content += "取消加星";
                                foreach (string key in dicvisiters.Keys)
                                {

                                    bool unstar = hdata.CancelVisiterStar(key);
                                    SynchCommonData.ReportActionLog(EnumActionModule.lsdh, EnumActionKind.delete, EnumActionSub.star, key, key);
                                }
                                list.Remove("unstar");
                                res |= true;
                            }
                            if (list.Count > 0)
                            {
                                if (content != "") content += "-";
                                content += "修改标签(" + string.Join(",", list) + ")";



                                // Tags are written per visitor. Each success gets its own action
                                // log with the combined description, and res is true if at least
                                // one update succeeded.
                                foreach (string key in dicvisiters.Keys)
                                {

                                    //加标签
                                    bool updatetags = false;
                                    if (hdata.UpdateVisiterTags(key, string.Join(";", list)))
                                    {
                                        updatetags = true;
                                    }
                                    if (updatetags)
                                    {
                                        SynchCommonData.ReportActionLog(EnumActionModule.lsdh, EnumActionKind.change, EnumActionSub.sessionnote, key, content);
                                    }
                                    res |= updatetags;
                                }
                            }
                        }));
                    }
                }
            }
            catch (Exception ce)
            {
                LogHelper.Log(ce.ToString());
            }
            return res;
        }
        public bool ToWork(long sessionid, string visitorid, int groupid, string worktitle)
        {
            bool res = false;
            try
            {
                if (X4ymxGffoUP.Chromium != null)
                {
                    if (!X4ymxGffoUP.IsDisposed && X4ymxGffoUP.IsHandleCreated)
                    {
                        X4ymxGffoUP.Invoke(new Action(delegate
                        {
                            string _visitorid = visitorid;
                            // to_work_completed decides the result. Success logs a workneworder
                            // action with the visitor id and title, and failure shows the 工单转发失败
                            // overlay.
                            res = ServerResource.to_work_completed(sessionid, visitorid, groupid, worktitle);

                            if (res)
                            {

                                SynchCommonData.ReportActionLog(EnumActionModule.lsdh, EnumActionKind.add, EnumActionSub.workneworder, _visitorid, worktitle);
                            }
                            else
                            {
                                X4ymxGffoUP.Chromium.ExecuteJavascript("WCOnlineObject.overlaylogShow({type:'lsdh',state:'success',msg:'工单转发失败~',autotime:5000})");

                            }
                        }));
                    }
                }
            }
            catch (Exception ex)
            {
                LogHelper.Log("ToWork--error: " + ex.ToString());
                // Any exception in the checks or in the synchronous delegate makes the call return
                // false.
                return false;
            }
            return res;
        }

        /// <summary>
        /// 获取访客头像
        /// </summary>
        /// <param name="listJson"></param>
        /// <returns></returns>
        public void GetFriendAvatar(string listJson)
        {
            try
            {
                if (X4ymxGffoUP.Chromium != null)
                {
                    if (!X4ymxGffoUP.IsDisposed && X4ymxGffoUP.IsHandleCreated)
                    {
                        X4ymxGffoUP.BeginInvoke(new Action(delegate
                        {

                            Dictionary<string, object> res = new Dictionary<string, object>();
                            res.Add("errcode", 0);
                            res.Add("errmsg", "");
                            // listJson must be a JSON array of visitor id strings. Null entries
                            // are skipped.
                            List<string> list = Newtonsoft.Json.JsonConvert.DeserializeObject<List<string>>(listJson);

                            JArray ja = new JArray();
                            foreach (string uid in list)
                            {
                                //读入目录里的访客，若有则返回相对路径若没有则返回默认
                                if(uid != null)
                                {
                                    string path = "";
                                    // A local file Config.UserPath/avatar/<uid>.jpg is returned by
                                    // its full path when it exists. Otherwise a fixed remote
                                    // default image address is used.
                                    path = Config.UserPath + "/avatar/" + uid + ".jpg";
                                    JObject jo = new JObject();
                                    jo.Add("uid", uid);
                                    if (File.Exists(path))
                                    {
                                        jo.Add("avatar", path);
                                    }
                                    else
                                    {
                                        jo.Add("avatar", @"http://www.gravatar.com/avatar/00000000000000000000000000000000?d=identicon&s=140");
                                    }
                                    ja.Add(jo);
                                }
                               
                            }
                            // The response is
                            // {"errcode":0,"errmsg":"","list":[{"uid":...,"avatar":...}]}, passed
                            // to getcommentvisitorlist.
                            res.Add("list", ja);
                            string json = Newtonsoft.Json.JsonConvert.SerializeObject(res);
                            X4ymxGffoUP.Chromium.ExecuteJavascript("getcommentvisitorlist(" + json + ");");


                        }));
                    }
                }
            }
            catch (Exception ex)
            {
                LogHelper.Log("GetFriendAvatar--error: " + ex.ToString());
            }

        }
        /// <summary>
        /// 设置头像
        /// </summary>
        /// <param name="uid">访客ID</param>
        /// <returns></returns>
        public string SetConnect_face(string uid)
        {
            Dictionary<string, string> res = new Dictionary<string, string>();
            try
            {
                String name = @"Face\User\" + uid + ".jpg";
                res.Add("errcode", "0");
                res.Add("headFilePath", name);
            }
            catch (Exception ce)
            {
                LogHelper.Log(ce.ToString());
            }
            return Newtonsoft.Json.JsonConvert.SerializeObject(res);
        }
    }
}
