/*
 * Loads a visitor's track list and base attributes from the server and passes the results to the
 * chat panel's script. Each loader runs on a background thread, posts form fields to a URL built
 * from the configured server and account, and parses the JSON reply. On success it calls a script
 * function on the given control through BeginInvokeJs. LoadCustomCommonAttr takes its session
 * fields from a cached session when one exists, and from the passed session otherwise. Exceptions
 * are logged and never reach the caller.
 */
using System;
using System.Collections.Generic;
using System.Threading;
using System.Web;
using System.Runtime.InteropServices;
using System.Windows.Forms;
using Newtonsoft.Json;
using Newtonsoft.Json.Linq;
using WCClient.Code;
using WCClient.Code.Common;
using WCClient.Code.Models;
using System.Data.SQLite;
using ICSharpCode.SharpZipLib.Zip;
using System.Data.Sql;
using ThoughtWorks.QRCode.Codec;
using NPOI.HSSF.UserModel;
using NPOI.XSSF.UserModel;

using System.Management;
using Microsoft.Win32;
using System.Drawing.Imaging;

namespace WCClient.Forms
{
    /// <summary>
    /// 浏览器对象层主窗体
    /// </summary>
    public partial class frmMain : Net.HtmlUI.Formium
    {
        /// <summary>
        /// 加载客户轨迹
        /// </summary>
        /// <param name="cdz"></param>
        /// <param name="session"></param>
        /// <param name="token"></param>
        protected void LoadCustomTabs(Control cdz, SessionItem session, string token)
        {
            // A background thread keeps the HTTP call off the UI thread, and IsBackground stops it
            // from keeping the process alive on exit.
            new Thread(st =>
            {
                try
                {
                    // The _ parameter gets the current Ticks so every request URL differs and no
                    // cached reply is reused.
                    string url = string.Format("{0}im/gettracklist?accountid={1}&_={2}", WCClient.Code.Config.ServerURL, WCClient.Code.Config.AccountID, DateTime.Now.Ticks);
                    var visitorid = session.visitorid;


                    Dictionary<string, string> pars = new Dictionary<string, string>();
                    pars.Add("visitorid", session.visitorid);
                    pars.Add("sessionid", session.sessionid.ToString());
                    string data = RequestCommon.HttpGetData(url, "POST", pars);

                    JObject jo = JsonConvert.DeserializeObject(data) as JObject;
                    // Only a reply whose success field passes Check_Bool leads to a script call;
                    // any other reply ends the thread silently.
                    if (CheckData.Check_Bool(jo["success"]))
                    {
                        // The first argument of initTrackList is whatever CustomItem.ToString
                        // returns for the deserialized trackInfo.
                        var trackInfo = JsonConvert.DeserializeObject<CustomItem>(jo["trackInfo"].ToString());
                        // JsonConvert.ToString turns the visitor id into a quoted, escaped script
                        // string literal, and a null id becomes "".
                        BeginInvokeJs(cdz, "initTrackList(" + trackInfo.ToString() + "," + JsonConvert.ToString(visitorid ?? string.Empty) + ");");
                        return;
                    }
                }
                catch (Exception ex)
                {
                    // Network errors, parse errors and a reply that is not a JSON object (jo is
                    // null) all end here, and the panel is left unchanged.
                    LogHelper.Error("加载客户轨迹异常", ex);
                }
            }) { IsBackground = true }.Start();
        }



        /// <summary>
        /// 加载客户基本属性
        /// </summary>
        /// <param name="cdz"></param>
        /// <param name="session"></param>
        /// <param name="visitorid"></param>
        /// <param name="column"></param>
        /// <param name="tagid"></param>
        /// <param name="tagact"></param>
        /// <param name="token"></param>
        protected void LoadCustomCommonAttr(Control cdz, SessionItem session, string visitorid, string column, int tagid, string tagact, string value, string token)
        {
            new Thread(st =>
            {
                try
                {

                    string url = string.Format("{0}im/getcustinfo?account={1}&_={2}", WCClient.Code.Config.ServerURL, WCClient.Code.Config.AccountID, DateTime.Now.Ticks);



                    Dictionary<string, string> pars = new Dictionary<string, string>();
                    pars.Add("visitorid", visitorid);
                    pars.Add("column", column);
                    pars.Add("tagid", tagid.ToString());
                    pars.Add("tagact", tagact);
                    // Only value is URL-encoded here; the other fields are added as they are.
                    pars.Add("value", System.Web.HttpUtility.UrlEncode(value));
                    // The cache key joins the session id, the visitor id and "cusession", so
                    // session id 12 with visitor "v7" gives "12v7cusession".
                    var currentsession = SessionCacheManager.GetCacheModel<SessionItem>(session.sessionid + visitorid + "cusession");
                    // Both branches add the same ten keys. They differ only in which session
                    // supplies the values.
                    if (currentsession == null)
                    {
                        if (session != null)
                        {
                            pars.Add("sessionid", session.sessionid.ToString());
                            pars.Add("city", session.city);
                            pars.Add("appid", session.appid);
                            pars.Add("accountid", session.accountid.ToString());
                            pars.Add("openid", session.openid);
                            pars.Add("visitorname", session.visitorname);
                            pars.Add("appname", session.appname);
                            pars.Add("nickname", session.nickname);
                            pars.Add("province", session.province);
                            pars.Add("sex", session.sex.ToString());
                        }
                    }
                    else
                    {
                        pars.Add("sessionid", currentsession.sessionid.ToString());
                        pars.Add("city", currentsession.city);
                        pars.Add("appid", currentsession.appid);
                        pars.Add("accountid", currentsession.accountid.ToString());
                        pars.Add("openid", currentsession.openid);
                        pars.Add("visitorname", currentsession.visitorname);
                        pars.Add("appname", currentsession.appname);
                        pars.Add("nickname", currentsession.nickname);
                        pars.Add("province", currentsession.province);
                        pars.Add("sex", currentsession.sex.ToString());
                    }
                    string data = RequestCommon.HttpGetData(url, "POST", pars);

                    JObject jo = JsonConvert.DeserializeObject(data) as JObject;
                    // Besides success, the reply must carry baseinfo, whose values member is what
                    // gets deserialized.
                    if (CheckData.Check_Bool(jo["success"]) && jo["baseinfo"] != null)
                    {
                        var baseinfo = JsonConvert.DeserializeObject<CustomItem>(jo["baseinfo"]["values"].ToString());
                        // Either branch makes the same initCustomTabs call with the deserialized
                        // base info.
                        Action act = () =>
                        {
                            if (currentsession == null)
                            {
                                BeginInvokeJs(cdz, "initCustomTabs(" + baseinfo.ToString() + ");");
                            }
                            else
                            {
                                BeginInvokeJs(cdz, "initCustomTabs(" + baseinfo.ToString() + ");");
                            }
                        };

                        // BeginInvoke needs a live window handle; if the control has no handle yet
                        // or is disposed, the result is dropped.
                        if (cdz.IsHandleCreated && !cdz.IsDisposed)
                        {
                            cdz.BeginInvoke(act);
                        }
                    }
                }
                catch (Exception ex)
                {
                    // Here the full exception text is logged as a single message.
                    LogHelper.Error(ex.ToString());
                }
            }) { IsBackground = true }.Start();
        }
    }
}
