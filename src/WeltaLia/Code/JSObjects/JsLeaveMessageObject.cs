/*
 * Handles calls made from browser-side JavaScript, with each handler reading only its first
 * argument from the V8 call arguments and doing nothing when there are none. Some handlers act
 * straight away: running decoded script text, passing parsed viewer data to staff, or resetting a
 * count through ProcObj. Others fill a helper object with parsed JSON fields and a reference back
 * to this instance, then start that helper's method on a background delegate so the JavaScript
 * call returns at once. The pager handler writes the page index and date range into shared fields
 * before starting the load, so the background work reads those values. Each handler catches its
 * own exceptions and logs them through logView.showLogList, but errors thrown later in the started
 * work do not reach these catch blocks.
 */
using System;
using System.Runtime.CompilerServices;
using Chromium.Remote.Event;
using Chromium.WebBrowser;
using WeltaLia.Code;
using Newtonsoft.Json.Linq;
using Newtonsoft.Json;
using WeltaLia.Code.Models;

namespace WeltaLia.Code.JSObjects
{
    public partial class JsLeaveMessageObject : JSObject
    {

        [MethodImpl(MethodImplOptions.NoInlining)]
        private void saveLeaveMessage(object sender, CfrV8HandlerExecuteEventArgs e)
        {
            try
            {
                string remark = null;
                if (e.Arguments != null && e.Arguments.Length > 0)
                {
                    // The argument is decoded with UnJsencode and the result is passed whole to
                    // fmu.ExecuteJavascript, so it is run as script rather than stored here.
                    remark = Convert.ToString(e.Arguments[0].ToString().UnJsencode());
                    fmu.ExecuteJavascript(remark);
                }
            }
            catch (Exception ex)
            {
                logView.showLogList("JsLeaveMessageObject里保存留言时出错：" + ex.ToString());
            }
        }

        [MethodImpl(MethodImplOptions.NoInlining)]
        private void getSingleViewerData(object sender, CfrV8HandlerExecuteEventArgs e)
        {
            try
            {
                if (e.Arguments != null && e.Arguments.Length > 0)
                {
                    ViewerData data = JsonConvert.DeserializeObject<ViewerData>(e.Arguments[0].ToString());
                    if (data != null)
                    {
                        // A ViewerData with a null items list throws here, and that error ends up
                        // in the log below.
                        if (data.items.Count != 0)
                        {
                            staff.sAddErrVistor(data);
                        }
                    }
                }

            }
            catch (Exception ex)
            {

                logView.showLogList("JsLeaveMessageObject里获取单个客源信息时出错：" + ex.ToString());
            }
        }

        [MethodImpl(MethodImplOptions.NoInlining)]
        private void ignoreRemind(object sender, CfrV8HandlerExecuteEventArgs e)
        {
            try
            {
                if (e.Arguments != null && e.Arguments.Length > 0)
                {
                    var vId = Convert.ToString(e.Arguments[0].ToString().UnJsencode());
                    // Only a non-empty decoded id resets the count, so an empty argument does
                    // nothing.
                    if (!string.IsNullOrEmpty(vId))
                    {
                        ProcObj.ResetCount(vId);
                    }
                }
            }
            catch (Exception ex)
            {
                logView.showLogList("JsLeaveMessageObject里忽略未作处理错误：" + ex.ToString());
            }
        }

        [MethodImpl(MethodImplOptions.NoInlining)]
        private void saveVisitorTag(object sender, CfrV8HandlerExecuteEventArgs e)
        {
            try
            {
                if (e.Arguments != null && e.Arguments.Length > 0)
                {
                    avf obj = new avf();
                    obj.fmu = this;
                    var data = JsonConvert.DeserializeObject<JObject>(e.Arguments[0].ToString());
                    obj.data = data;
                    if (data == null)
                    {
                        return;
                    }
                    // When a key is missing, Convert on a null token gives 0 for numbers, so
                    // absent fields become 0 rather than failing.
                    long customid = Convert.ToInt64(data["customid"]);
                    int channel = Convert.ToInt32(data["channel"]);
                    obj.visitorid = (string)data["visitorid"];
                    obj.visitorname = (string)data["visitorname"];
                    obj.msgid = Convert.ToInt64(data["msgid"]);
                    obj.messageitem = mklmYVJTXfj(obj.msgid);
                    // A message id that mklmYVJTXfj cannot resolve ends the call before any work
                    // is started.
                    if (obj.messageitem == null)
                    {
                        return;
                    }
                    obj.customid = obj.visitorid;

                    // Maps the incoming channel code to the helper's own numbering: 3→1, 4→2, 5→3,
                    // 6→5, 7→6, and any other value, including a missing one, →0.
                    switch (channel)
                    {
                        case 3:
                            obj.channel = 1;
                            break;
                        case 4:
                            obj.channel = 2;
                            break;
                        case 5:
                            obj.channel = 3;
                            break;
                        case 6:
                            obj.channel = 5;
                            break;
                        case 7:
                            obj.channel = 6;
                            break;
                        default:
                            obj.channel = 0;
                            break;
                    }
                    obj.column = (string)data["column"];
                    obj.value = Convert.ToString(((string)data["msg"]).UnJsencode());
                    obj.tagact = string.Empty;
                    obj.tagid = 0L;
                    // Without a tagact key the helper keeps an empty action and tag id 0; with the
                    // key, a missing tagid still converts to 0.
                    if (data["tagact"] != null)
                    {
                        obj.tagact = (string)data["tagact"];
                        obj.tagid = Convert.ToInt64(data["tagid"]);
                    }

                    // The helper runs on a thread-pool delegate, and its errors are not caught by
                    // this handler.
                    new Action(obj.fmv).BeginInvoke(null, null);
                }

            }
            catch (Exception ex)
            {
                logView.showLogList("JsLeaveMessageObject里保存标签操作时出错：" + ex.ToString());
            }
        }

        [MethodImpl(MethodImplOptions.NoInlining)]
        private void sendEmail(object sender, CfrV8HandlerExecuteEventArgs e)
        {
            try
            {
                if (e.Arguments != null && e.Arguments.Length > 0)
                {
                    avh obj = new avh();
                    obj.fmy = this;
                    JObject data = JsonConvert.DeserializeObject<JObject>(e.Arguments[0].ToString());
                    if (data == null)
                    {
                        return;
                    }
                    obj.id = Convert.ToInt64(data["id"]);
                    obj.notes = (string)data["notes"];
                    // send is read as an integer, so a missing key gives 0.
                    obj.send = Convert.ToInt32(data["send"]);

                    new Action(obj.fmz).BeginInvoke(null, null);
                }

            }
            catch (Exception ex)
            {

                logView.showLogList("JsLeaveMessageObject里发送邮件时出错：" + ex.ToString());
            }
        }


        #region 短信留言功能入口

        [MethodImpl(MethodImplOptions.NoInlining)]
        private void sendMsg(object sender, CfrV8HandlerExecuteEventArgs e)
        {
            try
            {
                if (e.Arguments != null && e.Arguments.Length > 0)
                {
                    avj obj = new avj();
                    obj.fnc = this;
                    // The argument must be a numeric string, or Convert throws and the error is
                    // logged.
                    obj.id = Convert.ToInt64(e.Arguments[0].ToString());

                    new Action(obj.fnd).BeginInvoke(null, null);
                }

            }
            catch (Exception ex)
            {

                logView.showLogList("JsLeaveMessageObject里发送短信时出错：" + ex.ToString());
            }


        }

        #endregion

        [MethodImpl(MethodImplOptions.NoInlining)]
        private void processMessageItem(object sender, CfrV8HandlerExecuteEventArgs e)
        {
            try
            {
                if (e.Arguments != null && e.Arguments.Length > 0)
                {
                    avl obj = new avl();
                    obj.fng = this;
                    obj.id = Convert.ToInt64(e.Arguments[0].ToString());
                    // An id of 0, including one parsed from "0", is treated as no item and nothing
                    // is started.
                    if (obj.id == 0L)
                    {
                        return;
                    }
                    obj.item = mklmYVJTXfj(obj.id);
                    if (obj.item == null)
                    {
                        return;
                    }

                    new Action(obj.fnh).BeginInvoke(null, null);
                }
            }
            catch (Exception ex)
            {
                logView.showLogList("JsLeaveMessageObject里处理留言时出错：" + ex.ToString());
            }
        }

        [MethodImpl(MethodImplOptions.NoInlining)]
        private void getLeaveMessagePager(object sender, CfrV8HandlerExecuteEventArgs e)
        {
            try
            {
                if (e.Arguments != null && e.Arguments.Length > 0)
                {
                    JObject data = JsonConvert.DeserializeObject<JObject>(e.Arguments[0].ToString());
                    if (data == null || data.Count == 0)
                    {
                        return;
                    }
                    // These fields are shared state that VjhmYCHBh0M reads once it starts, so they
                    // must be set before it is launched at the end.
                    PxMmYriTwAf = Convert.ToInt32(data["index"]);
                    int saveType = Convert.ToInt32(data["saveType"]);

                    // Start with today's full span, midnight to 23:59:59. saveType values other
                    // than 0, 2 and 3 keep it unchanged.
                    DateTime now = DateTime.Now;
                    MyrmYupOeJj = new DateTime(now.Year, now.Month, now.Day, 0, 0, 0);
                    jLFmYPcPnxK = new DateTime(now.Year, now.Month, now.Day, 23, 59, 59);

                    if (saveType == 0)
                    {
                        // A missing date key converts to DateTime.MinValue, which the check below
                        // replaces with today.
                        MyrmYupOeJj = Convert.ToDateTime(data["date1"]);
                        jLFmYPcPnxK = Convert.ToDateTime(data["date2"]);

                        // A missing date or an end before the start falls back to today instead of
                        // raising an error.
                        if (MyrmYupOeJj == DateTime.MinValue || jLFmYPcPnxK == DateTime.MinValue || jLFmYPcPnxK < MyrmYupOeJj)
                        {
                            MyrmYupOeJj = new DateTime(now.Year, now.Month, now.Day, 0, 0, 0);
                            jLFmYPcPnxK = new DateTime(now.Year, now.Month, now.Day, 23, 59, 59);
                        }
                        else
                        {
                            // Widens the chosen days to whole days, so the end date is included up
                            // to 23:59:59.
                            MyrmYupOeJj = new DateTime(MyrmYupOeJj.Year, MyrmYupOeJj.Month, MyrmYupOeJj.Day, 0, 0, 0);
                            jLFmYPcPnxK = new DateTime(jLFmYPcPnxK.Year, jLFmYPcPnxK.Month, jLFmYPcPnxK.Day, 23, 59, 59);
                            TimeSpan span = jLFmYPcPnxK - MyrmYupOeJj;
                            // After widening, dates 89 days apart give about 89.9999 days and
                            // pass, covering 90 calendar days. Dates 90 days apart give about
                            // 90.9999 days and are rejected.
                            if (span.TotalDays > 90d)
                            {
                                // A rejected range calls gugmYWIRcRU through qO6mY7yYdnX and
                                // returns, so the shared fields keep the widened range but no load
                                // is started.
                                qO6mY7yYdnX.Invoke(new Action(gugmYWIRcRU));
                                return;
                            }
                        }
                    }
                    else if (saveType == 2)
                    {
                        // Seven days back from today's midnight, with the end still today at
                        // 23:59:59.
                        MyrmYupOeJj = MyrmYupOeJj.AddDays(-7d);
                    }
                    else if (saveType == 3)
                    {
                        MyrmYupOeJj = MyrmYupOeJj.AddDays(-30d);
                    }

                    // The load starts in the background after the fields are set. Two quick calls
                    // can overwrite these fields while an earlier load is still running.
                    new Action(VjhmYCHBh0M).BeginInvoke(null, null);
                }

            }
            catch (Exception ex)
            {
                logView.showLogList("JsLeaveMessageObject里获取分页留言时出错：" + ex.ToString());
            }
        }

    }
}
