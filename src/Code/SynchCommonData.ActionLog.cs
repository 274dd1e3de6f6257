/*
 * Holds small static helpers for SynchCommonData and a fire-and-forget action-log upload.
 * ReportActionLog copies its arguments into an ActionLogReport and runs its Send on a new
 * background thread, logging any exception instead of letting it escape. ActionLogReport.Send and
 * CharCountReport.Send follow the same path: build a parameter dictionary, append the account ID
 * and the current tick count to the server URL, call RequestCommon.HttpGetData, stop on one fixed
 * response, and otherwise parse the JSON and log its message when a flag field is true.
 */
using Newtonsoft.Json;
using Newtonsoft.Json.Linq;
using System;
using System.Collections.Generic;
using System.Runtime.CompilerServices;
using WCClient.Code.Common;
using WCClient.Code.Data.History;

namespace WCClient.Code
{
    public partial class SynchCommonData
    {
        /// <summary>
        /// A thin pass-through, so the result and any exception come straight from
        /// AppGlobal.AccesswayToChannel.
        /// </summary>
        [MethodImplAttribute(MethodImplOptions.NoInlining)]
        internal static int AccesswayToChannel(int accessway)
        {
            return AppGlobal.AccesswayToChannel(accessway);
        }

        /// <summary>
        /// sessionData must be an HSessionData; any other type throws InvalidCastException at the cast.
        /// </summary>
        [MethodImplAttribute(MethodImplOptions.NoInlining)]
        internal static object GetHSessionItem(object sessionData, long sessionid) => ((HSessionData)sessionData).GetHSessionItem(sessionid);

        /// <summary>
        /// 上报操作日志，在后台线程提交，失败只记录日志
        /// </summary>
        [MethodImplAttribute(MethodImplOptions.NoInlining)]
        public static void ReportActionLog(EnumActionModule module, EnumActionKind kind, EnumActionSub sub, string description, string other = "")
        {
            // The arguments are copied into one object before the thread starts, so the lambda
            // captures only that object.
            ActionLogReport report = new ActionLogReport();
            report.module = module;
            report.kind = kind;
            report.sub = sub;
            report.description = description;
            report.other = other;
            // Each call starts its own thread and returns at once, without waiting for Send to
            // finish.
            System.Threading.Thread thread = new System.Threading.Thread(() =>
            {
                // An unhandled exception on a thread ends the process in .NET, so every failure
                // from Send is caught here and only logged.
                try
                {
                    report.Send();
                }
                catch (Exception ex)
                {
                    LogHelper.Log("上报操作日志错误：" + ex.ToString());
                }
            });
            // As a background thread it does not keep the process alive, so a report still in
            // flight at exit may be lost.
            thread.IsBackground = true;
            thread.Start();
        }

        /// <summary>
        /// Carries the six arguments that Run hands to DoSynchVisitorRemarkName.
        /// </summary>
        private sealed class VisitorRemarkNameSynch
        {
            public int accessway;
            public string appid;
            public string openid;
            public string name;
            public string groupid;
            public string tags;

            [MethodImplAttribute(MethodImplOptions.NoInlining)]
            internal void Run()
            {
                // Forwards the captured fields in the same order that DoSynchVisitorRemarkName takes them.
                SynchCommonData.DoSynchVisitorRemarkName(accessway, appid, openid, name, groupid, tags);
            }
        }

        /// <summary>
        /// ReportActionLog fills these fields before calling Send on a worker thread.
        /// </summary>
        private sealed class ActionLogReport
        {
            public EnumActionModule module;
            public EnumActionKind kind;
            public EnumActionSub sub;
            public string description;
            public string other;

            [MethodImplAttribute(MethodImplOptions.NoInlining)]
            internal void Send()
            {
                Dictionary<string, string> dictionary = new Dictionary<string, string>();
                // Enum values are sent as their integer text, so a module value of 3 becomes "3".
                // Dictionary.Add throws on a repeated key, so these ids must resolve to distinct
                // strings.
                dictionary.Add(Text(191896), ((int)module).ToString());
                dictionary.Add(Text(12492), ((int)kind).ToString());
                dictionary.Add(Text(388460), ((int)sub).ToString());
                dictionary.Add(Text(388470), description);
                dictionary.Add(Text(210638), other);
                // The tick count changes with every call, so two reports never produce the same
                // URL.
                string url = string.Concat(new string[]
                {
                    Config.ServerURL,
                    Text(69138),
                    Config.AccountID.ToString(),
                    Text(10802),
                    DateTime.Now.Ticks.ToString()
                });
                string res = RequestCommon.HttpGetData(url, Text(388496), dictionary);
                // string.Compare returns 0 when the two strings are equal, so that exact response
                // ends Send without any JSON parsing.
                if (string.Compare(Text(27596), res) == 0)
                {
                    return;
                }
                // When the flag field reads true, the message field is logged after a fixed
                // prefix.
                JObject obj = JsonConvert.DeserializeObject(res) as JObject;
                if (CheckData.Check_Bool(obj[Text(27622)]))
                {
                    LogHelper.Log(Text(388512) + CheckData.Check_String(obj[Text(27640)]));
                }
            }

            /// <summary>
            /// Turns a numeric id into a string through the s30DKUxc3TiQUNiwbXv lookup and casts
            /// the result to string.
            /// </summary>
            private static string Text(int id)
            {
                return (string)s30DKUxc3TiQUNiwbXv.Agm0O2xlrXeyA4AtOK4.I39m704EPVs(id);
            }
        }

        /// <summary>
        /// Follows the same request flow as ActionLogReport but sends a character count instead of
        /// module, kind and sub.
        /// </summary>
        private sealed class CharCountReport
        {
            public int charcount;
            public string description;
            public string other;

            [MethodImplAttribute(MethodImplOptions.NoInlining)]
            internal void Send()
            {
                Dictionary<string, string> dictionary = new Dictionary<string, string>();
                // The count is sent as decimal text, so 120 becomes "120".
                dictionary.Add(Text(388588), charcount.ToString());
                // These keys and ids match the ones ActionLogReport sends, so both reports carry description
                // and other under the same names.
                dictionary.Add(Text(388470), description);
                dictionary.Add(Text(210638), other);
                string[] array = new string[5];
                array[0] = Config.ServerURL;
                array[1] = Text(69138);
                array[2] = Config.AccountID.ToString();
                array[3] = Text(10802);
                array[4] = DateTime.Now.Ticks.ToString();
                string url = string.Concat(array);
                // Sent with the same URL shape as ActionLogReport, but with its own second argument and
                // parameter set.
                string res = RequestCommon.HttpGetData(url, Text(388610), dictionary);
                // This is the same early exit as in ActionLogReport.Send.
                if (string.Compare(Text(27596), res) == 0)
                {
                    return;
                }
                JObject obj = JsonConvert.DeserializeObject(res) as JObject;
                if (CheckData.Check_Bool(obj[Text(27622)]))
                {
                    // Uses its own prefix id, so these log lines can be told apart from action-log
                    // failures.
                    LogHelper.Log(Text(388644) + CheckData.Check_String(obj[Text(27640)]));
                }
            }

            private static string Text(int id)
            {
                return (string)s30DKUxc3TiQUNiwbXv.Agm0O2xlrXeyA4AtOK4.I39m704EPVs(id);
            }
        }
    }
}
