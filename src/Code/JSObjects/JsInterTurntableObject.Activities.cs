/*
 * Fetches turntable activity lists and activity records over HTTP and hands the results to
 * JavaScript callbacks in the embedded page. Each public method queues its work on the form's UI
 * thread with BeginInvoke and builds a parameter dictionary for DoHttpRequest. A reply of "-1" or
 * a false "success" field counts as failure. A second BeginInvoke then calls the named page
 * function with either escaped JSON or ResultJson.Fail(). Exceptions are only logged, so the page
 * gets no callback when one occurs.
 */
using System;
using System.Collections.Generic;
using Chromium;
using Chromium.WebBrowser;
using Newtonsoft.Json.Linq;
using System.Windows.Forms;
using Newtonsoft.Json;
using ICSharpCode.SharpZipLib.Zip;
using System.Web;
using WCClient.Code;
using WCClient.Code.Common;
using System.Windows;
using System.ComponentModel;

namespace WCClient.Code.JSObjects
{
    /// <summary>
    /// 与页面交互对象
    /// 大转盘项目
    /// </summary>
    public partial class JsInterTurntableObject : JSObject
    {
        #region 抽奖活动列表
        public void GetTurntableActivityList(int num, int page, String username, String sort, String tid)
        {
            try
            {
                // The request runs inside this queued delegate, so the call returns at once but
                // the HTTP round trip still occupies the UI thread.
                this.frm.BeginInvoke(new Action(() =>
                    {
                        bool success = false;
                        JObject jData = null;

                        try
                        {
                            Dictionary<string, string> dic = new Dictionary<string, string>();
                            dic.Add(@"num", num.ToString());
                            // For example, page 1 is sent as "0", and page 0 would go out as "-1".
                            dic.Add(@"page", (page - 1).ToString());//由于显示第A页后台需要A-1
                            dic.Add(@"username", username);
                            dic.Add(@"sort", sort);
                            dic.Add(@"tid", tid);

                            // The code treats the exact string "-1" as the error marker, distinct
                            // from any JSON reply.
                            string resmsg = this.DoHttpRequest(@"getActivityList", dic, "");
                            if (!string.Equals(resmsg, "-1"))
                            {
                                // If the reply is not a JSON object, jData is null and the next
                                // line throws; the inner catch logs it and the page receives no
                                // callback.
                                jData = JsonConvert.DeserializeObject(resmsg) as JObject;
                                if (CheckData.Check_Bool(jData["success"]))
                                    success = true;
                                else
                                    success = false;
                            }
                            else
                            {
                                //接口状态校验 -1出错
                                success = false;
                            }

                            // Queuing onto a form whose handle is gone would throw, so the result
                            // is dropped once the window has closed.
                            if (this.frm.IsHandleCreated && !this.frm.IsDisposed)
                            {
                                this.frm.BeginInvoke(new Action(() =>
                                {
                                    if (success)
                                    {
                                        // obj_data holds a JSON string rather than a nested
                                        // object, so it is parsed a second time here.
                                        JObject obj_data = JsonConvert.DeserializeObject(CheckData.Check_String(jData["obj_data"])) as JObject;
                                        // When obj_data is missing or not an object, neither
                                        // branch runs and the page is left without a callback.
                                        if (obj_data != null)
                                        {
                                            int total = CheckData.Check_Int(obj_data["total"]);
                                            // Rounds up, so total 45 with num 10 gives 4.5 and
                                            // then 5 pages.
                                            int totalpage = (int)Math.Ceiling((double)total / (double)num);
                                            this.frm.BeginInvoke(new Action(() =>
                                            {
                                                // The full response is passed, not just obj_data.
                                                // Backslashes are doubled before quotes are escaped
                                                // so the JSON survives inside a single-quoted JS
                                                // literal; reversing the order would double the
                                                // backslashes added for the quotes.
                                                this.frm.Chromium.ExecuteJavascript("TurntableActvListCallback('" + JsonConvert.SerializeObject(jData, Newtonsoft.Json.Formatting.None, new Newtonsoft.Json.JsonConverter[] { Consts.DateTimeConverter }).Replace("\\", "\\\\").Replace("'", "\\'") + "');");
                                            }));
                                        }
                                    }
                                    else
                                    {
                                        // The failure payload is inserted without the escaping
                                        // used on the success path.
                                        this.frm.Chromium.ExecuteJavascript("TurntableActvListCallback('" + ResultJson.Fail() + "');");
                                    }
                                }));
                            }
                        }
                        catch (Exception ex) { LogHelper.Log("GetTurntableActivityList->DoHttpRequest:Error:" + ex.ToString()); }
                    }));
            }
            catch (Exception e)
            {
                // Reached when BeginInvoke itself fails, for instance if the form has no handle
                // yet.
                LogHelper.Log("GetTurntableActivityList->DoHttpRequest:Error:" + e.ToString());
            }
        }
        #endregion

        #region 抽奖活动详情
        public void GetTurntableActivityDetail(String tid, String openid)
        {
            try
            {
                this.frm.BeginInvoke(new Action(() =>
                    {
                        bool success = false;
                        JObject jData = null;

                        try
                        {
                            Dictionary<string, string> dic = new Dictionary<string, string>();
                            dic.Add(@"tid", tid);
                            dic.Add(@"openid", openid);

                            // Uses the record endpoint, keyed by activity id and openid.
                            string resmsg = this.DoHttpRequest(@"getActivityRecord", dic, "");

                            if (!string.Equals(resmsg, "-1"))
                            {
                                jData = JsonConvert.DeserializeObject(resmsg) as JObject;
                                if (CheckData.Check_Bool(jData["success"]))
                                    success = true;
                                else
                                    success = false;
                            }
                            else
                            {
                                //接口状态校验 -1出错
                                success = false;
                            }

                            if (this.frm.IsHandleCreated && !this.frm.IsDisposed)
                            {
                                this.frm.BeginInvoke(new Action(() =>
                                {
                                    if (success)
                                    {
                                        // Only obj_data is sent here; if the field is absent,
                                        // Json.NET serializes the null token as "null".
                                        this.frm.Chromium.ExecuteJavascript("TurntableActvDetailCallback('" + JsonConvert.SerializeObject(jData["obj_data"], Newtonsoft.Json.Formatting.None, new Newtonsoft.Json.JsonConverter[] { Consts.DateTimeConverter }).Replace("\\", "\\\\").Replace("'", "\\'") + "');");
                                    }
                                    else
                                    {
                                        this.frm.Chromium.ExecuteJavascript("TurntableActvDetailCallback('" + ResultJson.Fail() + "');");
                                    }
                                }));
                            }
                        }
                        catch (Exception ex) { LogHelper.Log("GetTurntableActivityDetail->DoHttpRequest:Error:" + ex.ToString()); }
                    }));
            }
            catch (Exception e)
            {
                LogHelper.Log("GetTurntableActivityDetail->DoHttpRequest:Error:" + e.ToString());
            }
        }
        #endregion
    }
}
