/*
 * Sends a quick-reply edit to the server and reports the outcome back to the embedded browser
 * page. ReplySaveRequest.Save builds form fields from a JObject, calls RequestCommon.HttpGetData
 * and records success in an ars result. It then queues result.ffw on the form's thread with
 * BeginInvoke. ReplySyncNotice.Notify runs page scripts and, on success only, also logs the action
 * and resyncs common replies.
 */
using Chromium;
using Chromium.WebBrowser;
using Net.HtmlUI;
using Newtonsoft.Json;
using Newtonsoft.Json.Linq;
using System;
using System.Collections.Generic;
using System.Web;
using WCClient.Code.Common;
using WCClient.Code.DS;

namespace WCClient.Code.JSObjects
{
    public partial class JsFastReplyObject : JSObject
    {
        /// <summary>
        /// 快捷回复同步结果通知页面
        /// </summary>
        private sealed class ReplySyncNotice
        {
            /// <summary>
            /// Nothing in this class sets this flag; it picks between the failure path and the
            /// success path in Notify.
            /// </summary>
            public bool success;
            public aro state;

            internal void Notify()
            {
                if (!success)
                {
                    // On failure only this script runs, and the early return skips the frame
                    // script, the action log and SynchReply.
                    state.ffj.frm.Chromium.ExecuteJavascript(string.Concat(Str(43056), LN8K0GDVoautjanoaK.ut9Du2WVWKguLglrjN.MQJ6C9iUfv(), Str(8526)));
                    return;
                }
                state.ffj.frm.Chromium.ExecuteJavascript(string.Concat(Str(119420), LN8K0GDVoautjanoaK.ut9Du2WVWKguLglrjN.TfA6LobDrp(), Str(8526)));
                // The kind value is joined into the script text, so the named frame receives it.
                state.ffj.frm.Chromium.Browser.GetFrame(Str(19246)).ExecuteJavaScript(string.Concat(Str(427218), state.kind.ToString(), Str(702)));
                SynchCommonData.ReportActionLog(EnumActionModule.szzx, EnumActionKind.szzx_kjhf, EnumActionSub.update, Str(427264), "");
                //激活常用语
                SynchCommonData.SynchReply();
            }

            /// <summary>
            /// Resolves a numeric id to a string through the shared lookup; ReplySaveRequest has an
            /// identical helper.
            /// </summary>
            private static string Str(int id)
            {
                return s30DKUxc3TiQUNiwbXv.Agm0O2xlrXeyA4AtOK4.I39m704EPVs(id);
            }
        }

        /// <summary>
        /// 提交快捷回复到服务器
        /// </summary>
        private sealed class ReplySaveRequest
        {
            public JObject data;
            public long id;
            public JsFastReplyObject owner;

            internal void Save()
            {
                try
                {
                    // ffv holds this request and success holds the outcome, for use by the
                    // callback queued below.
                    ars result = new ars();
                    result.ffv = this;
                    // A missing key yields null from the JObject indexer, so ToString throws here;
                    // the catch logs it and no callback is queued.
                    string table = data[Str(8364)].ToString();
                    string type_id = data[Str(8346)].ToString();
                    Dictionary<string, string> dic = new Dictionary<string, string>();
                    dic.Add(Str(8364), HttpUtility.UrlEncode(table));
                    dic.Add(Str(8346), HttpUtility.UrlEncode(type_id));
                    // Missing optional fields become an empty string, or a fixed default for this
                    // key; some values are URL-encoded and others are sent as they are.
                    dic.Add(Str(25554), data[Str(25554)] == null ? Str(17908) : data[Str(25554)].ToString());
                    dic.Add(Str(232262), data[Str(232262)] == null ? "" : HttpUtility.UrlEncode(data[Str(232262)].ToString()));
                    dic.Add(Str(232290), data[Str(232290)] == null ? "" : HttpUtility.UrlEncode(data[Str(232290)].ToString()));
                    dic.Add(Str(232316), data[Str(232316)] == null ? "" : HttpUtility.UrlEncode(data[Str(232316)].ToString()));
                    dic.Add(Str(232340), data[Str(232340)] == null ? "" : HttpUtility.UrlEncode(data[Str(232340)].ToString()));
                    dic.Add(Str(233376), data[Str(233376)] == null ? "" : data[Str(233376)].ToString());
                    dic.Add(Str(32050), id.ToString());
                    // The current tick count goes at the end, so every request URL differs.
                    string url = string.Concat(new string[] { Config.ServerURL, Str(65204), Config.AccountID.ToString(), Str(10802), DateTime.Now.Ticks.ToString() });
                    string ret = RequestCommon.HttpGetData(url, Str(153040), dic);
                    // Success becomes true only if the reply differs from one fixed string and its
                    // flag field fails Check_Bool.
                    result.success = false;
                    if (string.Compare(Str(27596), ret) != 0)
                    {
                        JObject o_ret = JsonConvert.DeserializeObject(ret) as JObject;
                        if (!CheckData.Check_Bool(o_ret[Str(27622)]))
                        {
                            result.success = true;
                            owner.yClmluSMXBg(id, table, type_id);
                        }
                    }
                    // BeginInvoke needs a live window handle, so the callback is skipped before
                    // the handle exists or after disposal.
                    if (owner.frm.IsHandleCreated && !owner.frm.IsDisposed)
                    {
                        owner.frm.BeginInvoke(new Action(result.ffw));
                    }
                }
                catch (Exception e)
                {
                    // Any failure, including a reply that is not JSON, is only logged, and the
                    // page gets no notice.
                    LogHelper.Log(Str(156108) + e.ToString());
                }
            }

            private static string Str(int id)
            {
                return s30DKUxc3TiQUNiwbXv.Agm0O2xlrXeyA4AtOK4.I39m704EPVs(id);
            }
        }
    }
}
