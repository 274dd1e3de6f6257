/*
 * Partial class of JsHistoryObject whose methods read chat history from local stores and send the
 * results to the embedded Chromium page as JavaScript calls. GetSessionData gathers one session,
 * its visitor's past messages, two phrase lists and the visitor card into one JSON object for
 * PopMessage. GetHistorySession and ExportHistorySession run the same date-bounded query on the
 * HSession table; the first hands the rows to the page, the second writes them to an .xls file.
 * ExcNicknameAndRemarkName updates a visitor's name, may sync it outward and reports the outcome
 * through SaveHistorySession.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using System.Windows.Forms;

using WCClient.Code.Data;
using WCClient.Controls;

using HSession = WCClient.Code.Data.History.HSessionData;

using Newtonsoft.Json;
using Newtonsoft.Json.Linq;

using Chromium;
using Chromium.Remote;
using Chromium.WebBrowser;
using WCClient.Code.Models;
using WCClient.Code.Common;
using WCClient.Code;
using WCClient.Code.Data.History;
using ICSharpCode.SharpZipLib.Zip;


namespace WCClient.Code.JSObjects
{
    public partial class JsHistoryObject : JSObject
    {
        /// <summary>
        /// 获取会话详情
        /// </summary>
        public void GetSessionData(long sessionid)
        {
            // Every step sits inside this try, so any failure is only logged and the page receives
            // no PopMessage call.
            try
            {
                HSession sess = new HSession();
                // An unknown session id returns silently, again with no call to the page.
                HSessionItem session = sess.GetHSessionItem(sessionid);
                if (session == null)
                    return;

                var data = new JObject();
                data.Add("session", JToken.FromObject(session));

                List<TmpSessionData> tmpList = null;
                // When the history store returns nothing, the same visitor id is looked up in
                // TmpData as a fallback.
                tmpList = sess.GetHistoryData(session.visitorid, 0, 0);
                if(tmpList == null|| tmpList.Count == 0)
                {
                    TmpData historyTmp = new TmpData();
                    tmpList = historyTmp.GetHistoryData(session.visitorid, 0, 0);
                }
                JArray message = null;
                // If neither source returns rows, message stays null and the page sees "message"
                // as JSON null.
                if(tmpList!=null && tmpList.Count > 0)
                {
                    message = new JArray();
                    foreach(var item in tmpList)
                    {
                        var msgData = new JObject();
                        msgData.Add("session", JToken.FromObject(item.session));
                        msgData.Add("body", JToken.FromObject(item.msgs));
                        msgData.Add("track", JToken.FromObject(item.tracks));
                        message.Add(msgData);
                    }
                }
                data.Add("message", message);

                // The cache key is the PHRASES prefix followed by the enum's integer value; a
                // missing list is written as null rather than left out.
                var phrases1 = SettingCacheManager.GetCacheList<DictionaryItem>(SettingCacheManager.PHRASES + ((int)DictionaryType.Phrases1).ToString(), "");
                data.Add("phrases1", phrases1 == null ? null : JToken.FromObject(phrases1));

                var phrases2 = SettingCacheManager.GetCacheList<DictionaryItem>(SettingCacheManager.PHRASES + ((int)DictionaryType.Phrases2).ToString(), "");
                data.Add("phrases2", phrases2 == null ? null : JToken.FromObject(phrases2));
                
                // The cardInfo key is added only when the session has a visitor id and a card is
                // found; otherwise the key is absent.
                if (!string.IsNullOrEmpty(session.visitorid))
                {
                    var info = (CustomItem)CRMCacheManager.GetCustomItem(session);
                    if (info != null)
                    {
                        data.Add("cardInfo", JToken.FromObject(info));
                    }
                }

                // BeginInvoke needs a window handle, so a form that was never shown or is already
                // disposed drops the result.
                if (HostForm.IsHandleCreated && !HostForm.IsDisposed)
                {
                    HostForm.BeginInvoke(new Action(() =>
                    {
                        // Dates go through Consts.DateTimeConverter, so the page receives them in
                        // that converter's format.
                        HostForm.Chromium.ExecuteJavascript("PopMessage(" + JsonConvert.SerializeObject(data, Formatting.None, Consts.DateTimeConverter) + ")");
                    }));
                }
            }
            catch (Exception ex)
            {
                LogHelper.Log("获取会话详情失败："+ex.ToString());
            }
        }

        /// <summary>
        /// 获取历史会话记录
        /// </summary>
        /// <param name="begin"></param>
        /// <param name="end"></param>
        /// <param name="sql"></param>
        public void GetHistorySession(DateTime begin,DateTime end,string sql,string order)
        {
            try
            {
                HostForm.Chromium.ExecuteJavascript("StartLoadData()");

                // Month and day are not zero-padded, giving year-M-D strings; the two bounds span
                // from the first second of begin to the last second of end.
                var begin_ = string.Format("'{0}-{1}-{2} 00:00:00'", begin.Year, begin.Month, begin.Day);
                var end_ = string.Format("'{0}-{1}-{2} 23:59:59'", end.Year, end.Month, end.Day);
				
				if (string.IsNullOrEmpty(order))
                {
                    order = "createtime desc";
                }
                // The sql text is placed right after the date condition, so it must be empty or
                // start with a connective such as "and"; an empty order falls back to newest
                // first.
                var sessList = HistoryDB.Query(string.Format("select * from HSession where createtime>={0} and createtime<={1} {2} order by {3}", begin_, end_, sql,order));
                if (sessList == null)
                {
                    HostForm.Chromium.ExecuteJavascript("EndLoadData()");
                    return;
                }
                // Serializing here means the UI-thread callback only captures the finished string.
                var jsonstr = JsonConvert.SerializeObject(sessList, Newtonsoft.Json.Formatting.None);
                HostForm.InvokeOnWinformUIThreadAsync((Control control) =>
                {
                    HostForm.Chromium.ExecuteJavascript("LoadHistorySession(" + jsonstr + ")");
                });
            }
            catch(Exception ex)
            {
                LogHelper.Log("加载会话记录失败:" + ex.ToString());
            }
            HostForm.Chromium.ExecuteJavascript("EndLoadData()");
        }
        
        /// <summary>
        /// 导出历史会话记录
        /// </summary>
        /// <param name="begin"></param>
        /// <param name="end"></param>
        /// <param name="sql"></param>
        public void ExportHistorySession(DateTime begin, DateTime end, string sql,string order,string filename)
        {
            try
            {
                HostForm.Chromium.ExecuteJavascript("StartLoadData()");

                // A null or empty name means the save dialog was cancelled, so loading ends and
                // nothing is queried.
                string fileName = FileHelper.GetSelectFileSave("ExportHistory", "保存导出的历史会话", ".xls", "Excel 文件 (*.xls)|*.xls", filename);
                if(string.IsNullOrEmpty(fileName))
                {
                    HostForm.Chromium.ExecuteJavascript("EndLoadData()");
                    return;
                }

                var begin_ = string.Format("'{0}-{1}-{2} 00:00:00'", begin.Year, begin.Month, begin.Day);
                var end_ = string.Format("'{0}-{1}-{2} 23:59:59'", end.Year, end.Month, end.Day);
				if (string.IsNullOrEmpty(order))
                {
                    order = "createtime desc";
                }
                // The query matches GetHistorySession's, so an export holds the same rows the list
                // shows for the same inputs.
                var sessList = HistoryDB.Query(string.Format("select * from HSession where createtime>={0} and createtime<={1} {2} order by {3}", begin_, end_, sql, order));
                if(sessList == null)
                {
                    HostForm.Chromium.ExecuteJavascript("EndLoadData()");
                    return;
                }

                // The file is encrypted only if the export succeeded and the Protect setting is
                // on; either way the page gets SaveHistorySession with a JSON string in single
                // quotes.
                if (ExcelHelper.ExportHSessionToExcel(fileName, sessList))
                {
                    if (XmlSetting.SafeSetting.Protect)
                    {
                        FlieFormatHelper.Encryption(fileName);
                    }
                    HostForm.Chromium.ExecuteJavascript("SaveHistorySession('" + JsonConvert.SerializeObject(new { futh = true }) + "')");
                }
                else
                {
                    HostForm.Chromium.ExecuteJavascript("SaveHistorySession('" + JsonConvert.SerializeObject(new { futh = false }) + "')");
                }
            }
            catch (Exception ex)
            {
                LogHelper.Log("关闭窗口出错：" + ex.ToString());
            }
            HostForm.Chromium.ExecuteJavascript("EndLoadData()");
        }
        /// <summary>
        /// 更新信息卡 昵称  备注 
        /// </summary>
        /// <param name="visitorid"></param>
        /// <param name="column"></param>
        /// <param name="value"></param>
        public void ExcNicknameAndRemarkName(string visitorid, string column,string value)
        {
            // Unlike the other methods there is no try here, so an exception propagates to the
            // caller.
            HostForm.Chromium.ExecuteJavascript("StartLoadData()");
            var success = false;

            // The join supplies accessway, appid and openid for syncing; both queries bind
            // visitorid as a parameter.
            var item = (HSessionItem)HistoryDB.QueryObject<HSessionItem>("select a.id_ , a.appid, a.openid, a.accessway, v.* from HSession a left join Visitor v on a.visitorid = v.vid where visitorid = @visitorid",
                new List<System.Data.SQLite.SQLiteParameter>() { new System.Data.SQLite.SQLiteParameter("@visitorid", visitorid) });
            var visitor = (CustomItem)HistoryDB.QueryObject<CustomItem>("select id_ , name , lastvisittime , pvcount , realname , sex , age,id_num , mobile , email , qq , vip , tags , photo , fields , groupid ,sysremark from Visitor where vid = @visitorid",
                new List<System.Data.SQLite.SQLiteParameter>() { new System.Data.SQLite.SQLiteParameter("@visitorid", visitorid) });
            // Only an exact column of "name" changes the loaded card; any other column leaves it
            // as read.
            if (visitor != null && string.Compare(column, "name") == 0)
            {
                visitor.name = value;
            }
            // Success depends only on the session row existing; with no row, false is reported and
            // nothing is synced or saved.
            success = item != null;
            if (!success)
            {
                HostForm.Chromium.ExecuteJavascript("SaveHistorySession('" + JsonConvert.SerializeObject(new { fogu = success }) + "')");
                return;
            }
            // For these accessway values the name is pushed outward: with a card, its name, group
            // id and tags are sent; without one, only a "name" change is sent, with null group and
            // tags.
            if (item.accessway == 3 || item.accessway == 4 || item.accessway == 6 || item.accessway == 7)
            {
                if (visitor != null)
                {
                    SynchCommonData.SynchVisitorRemarkName(item.accessway, item.appid, item.openid, visitor.name, visitor.groupid.ToString(), visitor.tags);
                }
                else if (string.Compare(column, "name") == 0)
                {
                    SynchCommonData.SynchVisitorRemarkName(item.accessway, item.appid, item.openid, value, null, null);
                }
            }
            if (visitor != null)
            {
                // The card is pushed whenever it exists, whatever the accessway.
                CustomDataAccess.PushCardData(visitor);
            }
            // Reaching here always reports true, since a missing session returned earlier.
            HostForm.Chromium.ExecuteJavascript("SaveHistorySession('" + JsonConvert.SerializeObject(new { fogu = success }) + "')");
        }
    }
}
