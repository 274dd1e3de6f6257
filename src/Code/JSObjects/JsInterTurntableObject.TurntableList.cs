/*
 * Fetches paged turntable lists and prize logs through UKgm39aAsDp and hands the results to the
 * page's turntable script object by running JavaScript in mydm30F23Pl.Chromium. Each method builds
 * a parameter dictionary, parses the JSON reply with Newtonsoft.Json, and moves the script call
 * onto mydm30F23Pl's thread with BeginInvoke. LoadTurntable makes its request on the calling
 * thread, while LoadPrizeList starts a new thread for each call. Failed replies show
 * LocalString.NetworkError through turntable.show_message.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using System.Windows.Forms;
using Net.HtmlUI;
using Chromium;
using Chromium.WebBrowser;
using WCClient.Code;
using Newtonsoft.Json;
using Newtonsoft.Json.Linq;
using System.Threading;
using WCClient.Code.Common;
namespace WCClient.Code.JSObjects
{
    public partial class JsInterTurntableObject : JSObject
    {
        /// <summary>
        /// 获取大转盘列表
        /// </summary>
        /// <param name="num">指定的条数</param>
        /// <param name="page">指定的页码</param>
        public void LoadTurntable(int num ,int page)
        {
            // Any exception, such as one from parsing an unreadable reply, is swallowed here, so
            // the page gets no message.
            try
            {
                Dictionary<string, string> paramters = new Dictionary<string, string>();
                paramters.Add("page",page.ToString());
                paramters.Add("num",num.ToString());
                bool success = false;
                string content = UKgm39aAsDp("/select_market",paramters);
                JObject jData = JsonConvert.DeserializeObject(content) as JObject;
                if (jData != null)
                {
                    success = CheckData.Check_Bool(jData["success"]);

                    // Results are posted only when this runs off mydm30F23Pl's thread; when
                    // InvokeRequired is false, the method ends without touching the page.
                    if (mydm30F23Pl.InvokeRequired)
                    {
                        mydm30F23Pl.BeginInvoke(new Action(() =>
                        {
                            if (success)
                            {
                                // The datas field carries JSON text, so it is read as a string and
                                // parsed a second time into an object.
                                JObject obj_data = JsonConvert.DeserializeObject(CheckData.Check_String(jData["datas"])) as JObject;
                                if (obj_data != null)
                                {
                                    int total = CheckData.Check_Int(obj_data["total"]);
                                    // Floating-point division rounds partial pages up: a total of
                                    // 25 with num 10 gives 2.5, so totalpage is 3.
                                    int totalpage = (int)Math.Ceiling((double)total / num);
                                    // This queues a second callback on the same thread, so the
                                    // script call runs after the current callback returns.
                                    mydm30F23Pl.BeginInvoke(new Action(() =>
                                    {
                                        JObject data = new JObject();
                                        data.Add("data", obj_data["data"] == null ? null : obj_data["data"]);
                                        data.Add("page", page);
                                        data.Add("num", num);
                                        data.Add("totalpage", totalpage);
                                        data.Add("total", total);
                                        // The page receives data, page, num, totalpage and total
                                        // in one object, with dates formatted by
                                        // Consts.DateTimeConverter.
                                        mydm30F23Pl.Chromium.ExecuteJavascript(string.Concat("turntable.load_turntable_List(", JsonConvert.SerializeObject(data, Newtonsoft.Json.Formatting.None, Consts.DateTimeConverter), ");"));
                                    }));
                                }
                            }
                            else
                            {
                                mydm30F23Pl.Chromium.ExecuteJavascript(string.Concat("turntable.show_message('", LocalString.NetworkError, "');"));
                            }
                        }));
                    }
                }

            }
            catch (Exception)
            {
            }
        }

        public void LoadPrizeList(int num, int page ,string begintime, string endtime,string tid)
        {
            // Each call starts its own thread, so the request does not block the caller, and
            // overlapping calls can finish in any order.
            Thread thread = new Thread(() =>
            {
                try
                {
                    Dictionary<string, string> paramters = new Dictionary<string, string>();
                    paramters.Add("begintime", begintime);
                    paramters.Add("endtime", endtime);
                    paramters.Add("tid", tid);
                    paramters.Add("page", page.ToString());
                    paramters.Add("num", num.ToString());
                    string content = UKgm39aAsDp("/select_prize_log", paramters ,"");
                    bool success = false;
                    JObject jData = null;
                    // The literal replies error and null count as failures without parsing; any
                    // other text must parse to a JSON object, or jData stays null and the indexer
                    // below throws into the catch.
                    if (string.Compare("error", content) != 0 && string.Compare("null", content) != 0)
                    {
                        jData = JsonConvert.DeserializeObject(content) as JObject;
                        // A reply counts as successful only when its error field reads false
                        // through CheckData.Check_Bool.
                        if (!CheckData.Check_Bool(jData["error"]))
                        {
                            success = true;
                        }
                    }

                    // The control may be closed before the reply arrives; BeginInvoke needs a
                    // created handle, so nothing is posted otherwise.
                    if (mydm30F23Pl.IsHandleCreated && !mydm30F23Pl.IsDisposed)
                    {
                        mydm30F23Pl.BeginInvoke(new Action(() =>
                        {
                            if (success)
                            {
                                mydm30F23Pl.Chromium.ExecuteJavascript(string.Concat("turntable.load_prize_log_List(", JsonConvert.SerializeObject(jData["datas"], Newtonsoft.Json.Formatting.None, Consts.DateTimeConverter), ");"));
                            }
                            else
                            {
                                mydm30F23Pl.Chromium.ExecuteJavascript(string.Concat("turntable.show_message('", LocalString.NetworkError, "');"));
                            }
                        }));
                    }
                }
                catch (Exception ex)
                {
                    // Errors on this worker thread are logged rather than shown, so the page gets
                    // no message for them.
                    LogHelper.Log("Error" + ex.ToString());
                }
            });
            thread.Start();
        }
    }
}
