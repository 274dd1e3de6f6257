/*
 * Asks the server to refresh a visitor's session with one field change sent from the embedded
 * page, and does the work on a background task. It finds the visitor's latest session item, first
 * in history data and then in temporary data, and builds a form of session fields plus the page's
 * column/value pair. The form is sent to the marketing refresh endpoint. A successful reply may
 * carry a customer record, which is cached. The result is then passed to ApplyRefreshedSession on
 * the main form's thread, and any exception is logged.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using System.Threading.Tasks;
using Newtonsoft.Json;
using Newtonsoft.Json.Linq;
using WCClient.Code.Common;
using WCClient.Code.Data;
using WCClient.Code.Data.History;
using WCClient.Code.Models;

namespace WCClient.Code.JSObjects
{
    public partial class JsMarketingObject : Chromium.WebBrowser.JSObject
    {
        /// <summary>
        /// Returns at once, because the refresh runs on a background task. data must hold "column"
        /// and "value", and may hold "token" and "logouttime".
        /// </summary>
        public void noticeRefreshAboutSession(string visitorid, JObject data)
        {
            Task.Factory.StartNew(new Action(delegate
            {
                try
                {
                    bool success = false;
                    HSessionItem item = null;
                    CustomItem visitor = null;
                    string column = "";
                    string value = "";

                    HSessionData hd = new HSessionData();
                    List<TmpSessionData> hdatas = null;
                    hdatas = hd.GetHistoryData(visitorid, 0, 0);
                    // If the history store has no rows for this visitor, the temporary store is
                    // tried with the same arguments.
                    if (hdatas == null || hdatas.Count == 0)
                    {
                        TmpData td = new TmpData();
                        hdatas = td.GetHistoryData(visitorid, 0, 0);
                    }
                    item = null;
                    if (hdatas != null && hdatas.Count > 0)
                    {
                        // Only the first row's session id is used, and it is always resolved
                        // through the history store, even when the row came from the temporary
                        // store.
                        item = hd.GetHSessionItem(hdatas[0].session.sessionid);
                    }

                    // With no session item, nothing is sent and the UI is not notified.
                    if (item == null)
                    {
                        return;
                    }

                    string uid = item.visitorid;

                    int accessway;
                    // Turns the stored accessway code into the "karma" value sent to the server.
                    // For example, 6 becomes 5 and 7 becomes 6. Any code not listed, including 0
                    // to 2, becomes 0.
                    switch (item.accessway)
                    {
                        case 3:
                            accessway = 1;
                            break;
                        case 4:
                            accessway = 2;
                            break;
                        case 5:
                            accessway = 3;
                            break;
                        case 6:
                            accessway = 5;
                            break;
                        case 7:
                            accessway = 6;
                            break;
                        default:
                            accessway = 0;
                            break;
                    }

                    column = (string)CheckData.Check_String(data["column"]);
                    // The value is URL-decoded here and re-encoded when it is added to the form.
                    // For example, "a%20b" becomes "a b" here and is sent as "a+b". The decoded
                    // form is what reaches ApplyRefreshedSession.
                    value = System.Web.HttpUtility.UrlDecode((string)CheckData.Check_String(data["value"]));

                    string token = string.Empty;
                    long l = 0;
                    // logouttime is read only when a token key exists, and both are sent only when
                    // the token is non-empty.
                    if (data["token"] != null)
                    {
                        token = (string)CheckData.Check_String(data["token"]);
                        l = CheckData.Check_Long(data["logouttime"]);
                    }

                    Dictionary<string, string> dataToSend = new Dictionary<string, string>();

                    dataToSend.Add("visitorid", item.visitorid);

                    dataToSend.Add("uid", uid);

                    dataToSend.Add("visitorname", item.visitorname);

                    dataToSend.Add("column", column);

                    dataToSend.Add("value", System.Web.HttpUtility.UrlEncode(value));

                    dataToSend.Add("site", item.appid);

                    dataToSend.Add("openid", item.openid);

                    dataToSend.Add("productid", item.appname);

                    dataToSend.Add("province", item.province);

                    dataToSend.Add("city", item.city);

                    dataToSend.Add("nickname", item.nickname);

                    dataToSend.Add("sex", item.sex.ToString());

                    if (!string.IsNullOrEmpty(token))
                    {
                        dataToSend.Add("token", token);

                        dataToSend.Add("logouttime", l.ToString());
                    }

                    dataToSend.Add("karma", accessway.ToString());

                    // The tick count makes every request URL unique.
                    string url = string.Concat(Config.ServerURL, "/api/marketing/refresh?accountid=", Config.AccountID.ToString(), "&t=", DateTime.Now.Ticks.ToString());
                    string result = RequestCommon.HttpGetData(url, "utf-8", dataToSend);

                    success = false;
                    JObject j = null;
                    visitor = null;

                    // An empty reply skips parsing and leaves success false.
                    if (string.Compare("", result) != 0)
                    {
                        j = JsonConvert.DeserializeObject(result) as JObject;
                        // Success depends only on the reply's error flag being false.
                        if (!CheckData.Check_Bool(j["error"]))
                        {
                            success = true;
                            if (j["data"]["customer"] != null)
                            {
                                // data is overwritten with the server's customer object, so
                                // ApplyRefreshedSession gets that object instead of the page input
                                // whenever the reply has one.
                                data = JsonConvert.DeserializeObject<JObject>(j["data"]["customer"].ToString());
                                if (data != null)
                                {
                                    visitor = JsonConvert.DeserializeObject<CustomItem>(data["visitor"].ToString());
                                    if (visitor != null)
                                    {
                                        CRMCacheManager.AddCacheModel<CustomItem>(visitor);
                                    }
                                }
                            }
                        }
                    }

                    // Skips the UI callback when the main form has no window handle yet or has
                    // been disposed.
                    if (!mainForm.IsHandleCreated || mainForm.IsDisposed)
                    {
                        return;
                    }

                    // BeginInvoke queues the update on the UI thread and does not wait for it to
                    // finish.
                    mainForm.BeginInvoke(new Action(delegate
                    {
                        ApplyRefreshedSession(visitorid, data, item, visitor, success, column, value);
                    }));
                }
                catch (Exception ex)
                {
                    // Any failure, including a malformed reply, ends here and is only logged.
                    LogHelper.Log(string.Concat("giftToMarket ", ex.ToString()));
                }
            }));
        }
    }
}
