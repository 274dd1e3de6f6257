// Stand-in for the web server WCClient talks to: the history download SynchHistoryData posts to (ServerURL + its
// hidden path + account id; one 256-byte header, then the zipped lines HistoryData reads) and the notification
// centre message.aspx (JsNewsObject). The client's path, post keys, actions and header statuses are hidden-string
// tokens ("s" + id, see src/s30DKUxc3TiQUNiwbXv): the tokens below are what actually goes out and what it compares.
using System;
using System.Collections.Generic;
using System.Globalization;
using System.IO;
using System.IO.Compression;
using System.Linq;
using System.Text;
using System.Web;
using Newtonsoft.Json.Linq;

namespace ServerStandIn
{
    public partial class StandInServer
    {
        /// <summary>Path SynchHistoryData posts to, followed by the account id.</summary>
        public const string HistoryPath = "/s69982";

        private const string KeyAction = "s2170", KeyDataMonth = "s2198", KeyReadLine = "s69814";
        private const string ActFirstHistory = "s69744", ActHistory = "s32850", ActEditLog = "s69918", ActOperatorLog = "s69936";
        private const string StatusOk = "s64506", StatusHistoryDone = "s70108", StatusEditLogDone = "s70116", StatusOperatorLogDone = "s70124", StatusAllDone = "s70132";
        private const string HeaderPadding = "s2028";

        /// <summary>The hsession columns in the order of a history line (HistoryData.SaveHistoryData reads them by
        /// index); "tracks" and "messages" are the comma lists of fields 39 and 41.</summary>
        private static readonly string[] SessionFields =
        {
            "sessionid", "visitorid", "visitorname", "sessionstarttime", "accessway", "leavetime", "firstvisittime", "lastvisittime",
            "visittimes", "visitpages", "os", "resolution", "screenbitdepth", "timezone", "lng", "browser", "useragent", "ip",
            "iplocation", "ipexplain", "invitetimes", "refusetimes", "initiator", "receiver", "sitename", "pageurl", "pagetitle",
            "pagerefer", "chatpage", "chatpagetitle", "inviteoperators", "chatoperators", "chatbegintype", "chatendtype", "memberid",
            "membername", "memberinfo", "other", "geographic", "tracks", "currentvisitpages", "messages", "vcount", "ocount",
            "sessiontype", "evaluateid", "evaluateremark", "tags", "lastgroupid", "chatstarttime", "customid", "lastoperator",
            "robotchated", "appid", "apptype", "appname", "openid", "sex", "country", "province", "city", "avatar", "nickname",
            "appkind", "firstchatoid", "firstchatgid", "chatoperatorids", "inviteoperatorids", "scene", "ipv6", "winfoid", "awake", "xst"
        };

        /// <summary>The operatorlog columns in the order of an operator log line (HistoryData.SaveOperatorLogData).</summary>
        private static readonly string[] OperatorLogFields =
        {
            "operatorname", "ip", "iplocation", "acttime", "status", "device", "trigger", "mac", "wxnickname", "qqnickname"
        };

        private static readonly HashSet<string> TimeFields = new HashSet<string> { "sessionstarttime", "leavetime", "firstvisittime", "lastvisittime", "chatstarttime", "acttime" };

        /// <summary>One round of the month's download: the sessions (family hsession) of the month asked for, as one
        /// file, then the edit log (nothing kept: done), the operator log (family operatorlog), then the reply log
        /// (nothing kept: all done).</summary>
        private Reply HistoryDownload(Call c, string family)
        {
            string action = c.Get(KeyAction) ?? "";
            DateTime month = new DateTime(c.Long(KeyDataMonth));
            bool history = action == ActFirstHistory || action.StartsWith(ActHistory);
            if (action == ActEditLog)
                return new Reply { Bytes = Header(StatusEditLogDone) };
            if (!history && action != ActOperatorLog)
                return new Reply { Bytes = Header(StatusAllDone) };

            string[] fields = history ? SessionFields : OperatorLogFields;
            string timeField = history ? "sessionstarttime" : "acttime";
            List<JObject> rows;
            lock (sync)
                rows = RowsOf(history ? "hsession" : "operatorlog").Where(r => InMonth(RowTime(r, timeField), month))
                    .OrderBy(r => (long)r["ticks"]).Select(r => (JObject)r.DeepClone()).ToList();
            // The client skips the history lines it has already read (its read mark); the operator log is sent
            // from its read mark on. A month with none left is done.
            long read = c.Long(KeyReadLine);
            if (rows.Count <= read)
                return new Reply { Bytes = Header(history ? StatusHistoryDone : StatusOperatorLogDone) };
            if (!history)
                rows = rows.Skip((int)read).ToList();

            var text = new StringBuilder();
            foreach (var row in rows)
                text.Append(string.Join(" ", fields.Select(f => Field(row, f, timeField)))).Append("\n");
            long ticks = rows.Max(r => (long)r["ticks"]);
            // Flag 1: the body is a zip; file 1 of 1.
            byte[] head = Header(StatusOk + "|1|" + ticks + "|1|1");
            byte[] body = Zip(Encoding.UTF8.GetBytes(text.ToString()));
            return new Reply { Bytes = head.Concat(body).ToArray() };
        }

        private static DateTime RowTime(JObject row, string field)
        {
            JToken v = row[field] ?? row["createtime"];
            if (v == null)
                return DateTime.MinValue;
            if (v.Type == JTokenType.Date)
                return (DateTime)v;
            DateTime.TryParse(v.ToString(), CultureInfo.InvariantCulture, DateTimeStyles.None, out DateTime t);
            return t;
        }

        private static bool InMonth(DateTime t, DateTime month) => t.Year == month.Year && t.Month == month.Month;

        /// <summary>A field as the line carries it: times as ticks, numbers as they are, text url-encoded, a missing field
        /// empty (read as 0 or empty text).</summary>
        private static string Field(JObject row, string name, string timeField)
        {
            if (TimeFields.Contains(name))
            {
                DateTime t = name == timeField ? RowTime(row, name) : (row[name] == null ? DateTime.MinValue : RowTime(row, name));
                return t.Ticks.ToString();
            }
            JToken v = row[name];
            if (v == null || v.Type == JTokenType.Null)
                return "";
            return v.Type == JTokenType.Integer ? v.ToString() : HttpUtility.UrlEncode(v.ToString());
        }

        /// <summary>The 256-byte header: the '|' fields, then the padding the client removes, then '|' (empty fields).</summary>
        private static byte[] Header(string fields)
        {
            var text = new StringBuilder(fields);
            while (Encoding.UTF8.GetByteCount(text.ToString()) + HeaderPadding.Length <= 256)
                text.Append(HeaderPadding);
            while (Encoding.UTF8.GetByteCount(text.ToString()) < 256)
                text.Append('|');
            return Encoding.UTF8.GetBytes(text.ToString());
        }

        private static byte[] Zip(byte[] data)
        {
            using (var ms = new MemoryStream())
            {
                using (var zip = new ZipArchive(ms, ZipArchiveMode.Create, true))
                using (var entry = zip.CreateEntry("history.txt").Open())
                    entry.Write(data, 0, data.Length);
                return ms.ToArray();
            }
        }

        /// <summary>message.aspx: act "2" lists the notifications (read -1 = all, txt, begin/end days), "1" gives one,
        /// "read" marks one read; the answer is {success: false = ok, msg: rows}.</summary>
        private Reply Notify(Call c, string family)
        {
            lock (sync)
            {
                if (c.Act == "2")
                {
                    long read = c.Get("read") == null ? -1 : c.Long("read");
                    string txt = c.Get("txt");
                    DateTime.TryParse(c.Get("begin"), CultureInfo.InvariantCulture, DateTimeStyles.None, out DateTime begin);
                    DateTime.TryParse(c.Get("end"), CultureInfo.InvariantCulture, DateTimeStyles.None, out DateTime end);
                    var rows = RowsOf(family)
                        .Where(r => read < 0 || Same(r["read"], read.ToString()))
                        .Where(r => string.IsNullOrEmpty(txt) || r.Properties().Any(p => p.Value.Type == JTokenType.String && ((string)p.Value).Contains(txt)))
                        .Where(r => begin == DateTime.MinValue || RowTime(r, "createtime").Date >= begin.Date)
                        .Where(r => end == DateTime.MinValue || RowTime(r, "createtime").Date <= end.Date)
                        .OrderBy(r => (long)r["ticks"]).Select(r => r.DeepClone());
                    return Reply.Ok(new JArray(rows));
                }
                var row = RowsOf(family).FirstOrDefault(r => Same(r["id"], c.Get("id")));
                if (row == null)
                    return Reply.Error("not-exist");
                if (c.Act == "read")
                {
                    row["read"] = 1;
                    row["ticks"] = NextTicks();
                }
                return Reply.Ok(row.DeepClone());
            }
        }
    }
}
