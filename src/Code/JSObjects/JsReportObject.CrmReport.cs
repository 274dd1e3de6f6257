/*
 * These handlers take a JSON object passed as the first argument of a browser-side call, copy its
 * values into filter fields shared by the whole partial class, and then queue background work with
 * Action.BeginInvoke without waiting for it. getReportData and seSearch both overwrite the same
 * filter fields, and getSqlLike reads them, so the SQL condition it builds always reflects
 * whichever of the two ran last. Errors thrown while reading the argument are logged and
 * swallowed, but errors inside the queued work never reach these catch blocks.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using Chromium.WebBrowser;
using Chromium.Remote.Event;
using Newtonsoft.Json;
using Newtonsoft.Json.Linq;
using WCClient.Code.Config.Bean;
using WCClient.Code.Data;
using System.Web;

namespace WCClient.Code.JSObjects
{
    public partial class JsReportObject : JSObject
    {
        /// <summary>
        /// 获取列表
        /// </summary>
        /// <param name="sender"></param>
        /// <param name="e"></param>
        private void getReportData(object sender, CfrV8HandlerExecuteEventArgs e)
        {
            try
            {
                // With no argument the call does nothing; JSON that is not an object throws and is
                // logged below.
                if (e.Arguments != null && e.Arguments.Length > 0)
                {
                    bjm st = new bjm();
                    st.gov = this;
                    var par = new JObject();
                    // Deserializing the literal text null yields null, which ends the call here.
                    par = JsonConvert.DeserializeObject<JObject>(e.Arguments[0].ToString());
                    if (par == null) return;
                    //检测输入的日期是否正确
                    bool isError = !PCAmKlyIuUb.VerifyDateTime(par, ref XUAmKJH7qTG, ref B9mmK6R9faY);
                    //如果输入的日期不正确则返回
                    if (isError) return;
                    // A missing key gives a null token, which Convert turns into an empty string
                    // or 0, so an absent filter reads as "not set" in getSqlLike.
                    N9jmKATeMQf = Convert.ToString(par["rid"]);
                    KpLmKS5uWN3 = Convert.ToString(par["key"]);
                    CeCmKMZ5xpq = Convert.ToString(par["gid"]);
                    AGLmKOfAIJJ = Convert.ToString(par["oid"]);
                    d1KmKjRxvPc = Convert.ToString(par["queue_name"]);
                    // The type value picks which queue-name column getSqlLike filters on; 0 or any
                    // value outside 1 to 3 adds no queue filter.
                    jOFmKvk67Xv = Convert.ToInt32(par["type"]);
                    st.firstchatoid = Convert.ToString(par["firstoid"]);
                    st.firstchatgid = Convert.ToString(par["firstgid"]);
                    st.status = Convert.ToString(par["dataPage"]);
                    st.currPage = Convert.ToInt32(par["currPage"]);
                    st.num = Convert.ToInt32(par["num"]);
                    // Converts the 1-based page number into a row offset: currPage 3 with num 20
                    // gives 40.
                    st.page = (st.currPage - 1) * st.num;
                    // Runs after every field is set, because the queued work reads them.
                    new Action(st.gow).BeginInvoke(null, null);
                }
            }
            catch (Exception ex)
            {
                LogHelper.Error(Message.FormerError + ":" + ex.ToString());
            }
        }

        private void preview(object sender, CfrV8HandlerExecuteEventArgs e)
        {
            try
            {
                if (e.Arguments == null || e.Arguments.Length == 0) return;

                var s = new bjq();
                s.data = JsonConvert.DeserializeObject<JObject>(e.Arguments[0].ToString());
                if (s.data == null) return;
                // Only the parsed JSON is handed to the queued work; no shared filter fields
                // change here.
                new Action(s.gpb).BeginInvoke(null, null);
            }
            catch (Exception error)
            {
                LogHelper.Error(Message.FormerError + ":" + error.ToString());
            }
        }

        private void getCrmReport(object sender, CfrV8HandlerExecuteEventArgs e)
        {
            try
            {
                // Takes no arguments and only queues the work; nothing here waits for its result.
                new Action(zELmKqLECIP).BeginInvoke(null, null);
            }
            catch (Exception ex)
            {
                LogHelper.Error(Message.FormerError + ":" + ex.ToString());
            }
        }

        /// <summary>
        /// 计算sql语名
        /// </summary>
        /// <param name="a"></param>
        /// <returns></returns>
        private string getSqlLike(string a)
        {
            // When every filter field is empty, the caller's condition comes back unchanged,
            // whatever the type value is.
            if (string.IsNullOrEmpty(N9jmKATeMQf) && string.IsNullOrEmpty(CeCmKMZ5xpq)
                && string.IsNullOrEmpty(KpLmKS5uWN3) && string.IsNullOrEmpty(d1KmKjRxvPc)
                && string.IsNullOrEmpty(AGLmKOfAIJJ))
            {
                return a;
            }

            string s = string.Empty;

            if (!string.IsNullOrEmpty(N9jmKATeMQf))
            {
                List<string> row = new List<string>();
                // Each comma-separated value becomes one equality test, the tests are joined with
                // OR, and each field's group is joined to the others with AND.
                foreach (var item in N9jmKATeMQf.Split(new char[] { ',' }, StringSplitOptions.RemoveEmptyEntries))
                {
                    row.Add(" t.Rid = '" + escapeSql(item) + "'");
                }
                s = "(" + string.Join(" OR ", row) + ")";
            }
            if (!string.IsNullOrEmpty(KpLmKS5uWN3))
            {
                List<string> keys = new List<string>();
                foreach (var item in KpLmKS5uWN3.Split(new char[] { ',' }, StringSplitOptions.RemoveEmptyEntries))
                {
                    keys.Add(" t.Key = '" + escapeSql(item) + "'");
                }
                s = string.IsNullOrEmpty(s)
                    ? "(" + string.Join(" OR ", keys) + ")"
                    : s + " AND (" + string.Join(" OR ", keys) + ")";
            }
            if (!string.IsNullOrEmpty(AGLmKOfAIJJ))
            {
                List<string> opens = new List<string>();
                foreach (var item in AGLmKOfAIJJ.Split(new char[] { ',' }, StringSplitOptions.RemoveEmptyEntries))
                {
                    opens.Add(" t.OId = '" + escapeSql(item) + "'");
                }
                s = string.IsNullOrEmpty(s)
                    ? "(" + string.Join(" OR ", opens) + ")"
                    : s + " AND (" + string.Join(" OR ", opens) + ")";
            }
            if (!string.IsNullOrEmpty(CeCmKMZ5xpq))
            {
                List<string> cols = new List<string>();
                foreach (var item in CeCmKMZ5xpq.Split(new char[] { ',' }, StringSplitOptions.RemoveEmptyEntries))
                {
                    // Gid matches by substring rather than equality, unlike rid, key and oid.
                    cols.Add(" t.Gid LIKE '%" + escapeSql(item) + "%'");
                }
                s = string.IsNullOrEmpty(s)
                    ? "(" + string.Join(" OR ", cols) + ")"
                    : s + " AND (" + string.Join(" OR ", cols) + ")";
            }

            // queue_name is one whole value, not a comma list; type 1 matches it on the t alias,
            // type 2 on h, and type 3 on cols by exact equality.
            if (jOFmKvk67Xv == 1)
            {
                if (!string.IsNullOrEmpty(d1KmKjRxvPc))
                {
                    string chatStr = " t.QueueName LIKE '%" + escapeSql(d1KmKjRxvPc) + "%'";
                    s = string.IsNullOrEmpty(s) ? chatStr : s + " AND (" + chatStr + ")";
                }
            }
            else if (jOFmKvk67Xv == 2)
            {
                if (!string.IsNullOrEmpty(d1KmKjRxvPc))
                {
                    string openStr = " h.QueueName LIKE '%" + escapeSql(d1KmKjRxvPc) + "%'";
                    s = string.IsNullOrEmpty(s) ? openStr : s + " AND (" + openStr + ")";
                }
            }
            else if (jOFmKvk67Xv == 3)
            {
                if (!string.IsNullOrEmpty(d1KmKjRxvPc))
                {
                    string colsStr = " cols.QueueName = '" + escapeSql(d1KmKjRxvPc) + "'";
                    s = string.IsNullOrEmpty(s) ? colsStr : s + " AND (" + colsStr + ")";
                }
            }

            // Example: rid "1,2", gid "ab", type 1, queue_name "q" and a "x=1" give "x=1 AND (
            // t.Rid = '1' OR  t.Rid = '2') AND ( t.Gid LIKE '%ab%') AND ( t.QueueName LIKE
            // '%q%')".
            if (string.IsNullOrEmpty(s)) return a;
            // An empty caller condition returns the built fragment alone, with no leading AND.
            return string.IsNullOrEmpty(a) ? s : a + " AND " + s;
        }

        private static string escapeSql(string value)
        {
            // Doubles each single quote so a value stays inside its quoted literal: O'Neil becomes
            // O''Neil.
            return value.Replace("'", "''");
        }

        private void seSearch(object sender, CfrV8HandlerExecuteEventArgs e)
        {
            try
            {
                if (e.Arguments == null || e.Arguments.Length == 0) return;

                var s = new bjs();
                s.gpe = this;
                var data = JsonConvert.DeserializeObject<JObject>(e.Arguments[0].ToString());

                if (data == null) return;

                // A failed date check ends the call before any filter field changes, so earlier
                // filters stay in place.
                if (!PCAmKlyIuUb.VerifyDateTime(data, ref XUAmKJH7qTG, ref B9mmK6R9faY)) return;

                N9jmKATeMQf = Convert.ToString(data["rid"]);
                KpLmKS5uWN3 = Convert.ToString(data["key"]);   //关键字
                CeCmKMZ5xpq = Convert.ToString(data["gid"]);
                AGLmKOfAIJJ = Convert.ToString(data["oid"]);
                d1KmKjRxvPc = Convert.ToString(data["queue_name"]); //queue_name
                jOFmKvk67Xv = Convert.ToInt32(data["type"]);
                // Only the status value is passed on the new object; the other filters go into the
                // shared fields that getSqlLike reads.
                s.statustype = Convert.ToString(data["status"]);//查询的类型

                new Action(s.gpf).BeginInvoke(null, null);
            }
            catch (Exception error)
            {
                LogHelper.Error(Message.FormerError + ":" + error.ToString());
            }
        }

    }
}
