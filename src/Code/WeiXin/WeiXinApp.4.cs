using System;
using System.Collections.Generic;
using System.Linq;
using WCClient.Properties;
using WCClient.Code.Common;
using WCClient.Code.WeiXin.Models;
using System.Web;
using Newtonsoft.Json;
using Newtonsoft.Json.Linq;
using ThoughtWorks.QRCode.Codec;
using System.Windows.Forms;

namespace WCClient.Code.WeiXin
{
    /// <summary>
    /// 系统数据
    /// </summary>
    public partial class WeiXinApp
    {
        /// <summary>
        /// Defaults until LoadConfig succeeds. CurrentStatus starts at 4, the same value WXExit
        /// sets, so a fresh process and a signed-out one look alike. AutoReplyTimeout keeps 60
        /// until the server sends its own value.
        /// </summary>
        static WeiXinApp()
        {
            SiteID = string.Empty;
            UserName = string.Empty;
            OperatorID = string.Empty;
            SessionID = string.Empty;
            CurrentStatus = 4;
            ServerURL = string.Empty;
            MaxOnlines = 0;
            LoginWXCount = 0;
            SitePermission = 0L;
            bkHXADXAtD = string.Empty;
            l8aXSfo5hX = string.Empty;
            jovXMK4oss = string.Empty;
            Al0XOVq3Cd = string.Empty;
            AZAXjhRpK2 = string.Empty;
            R2MXZuPSES = 3;
            QsHXlE5ow8 = 0;
            SensitiveWords = string.Empty;
            FriendCategory = string.Empty;
            DefaultCategory = string.Empty;
            AutoReply = false;
            AutoReplyTxt = string.Empty;
            AutoReplyTimeout = 60;
            AutoreplyTimeoutTxt = string.Empty;
            AutoreplyTimeoutOnlyOnce = false;
        }

        /// <summary>
        /// 注销
        /// </summary>
        private void WXExit()
        {
            // Every failure is only logged, so the caller never learns of it. An exception before
            // the status reset leaves CurrentStatus and the sync object as they were.
            try
            {
                HttpHelper httpHelper = new HttpHelper();
                FZxVHU7GJ2JwduJosfcI(httpHelper, 1);
                JRGmqW7GdhtfQq7uxay7(httpHelper, false);
                icla3o7GhEH34kebL4Lc(httpHelper, false);
                // SiteID, OperatorID and SessionID come from LoadConfig. Before a successful load
                // they are still the empty defaults.
                httpHelper.AddPostKey("mws_act", "logout");
                httpHelper.AddPostKey("site_id", SiteID);
                httpHelper.AddPostKey("t", OperatorID);
                httpHelper.AddPostKey(GetString(8668), SessionID);
                string uriString = httpHelper.GetUrl(ServerURL + "/t/");
                string obj = GetString(89544);
                // "as JObject" gives null for JSON that isn't an object, and then the preset text
                // in obj is logged. A missing key makes ToString throw, which the catch below
                // handles.
                JObject jObject = JsonConvert.DeserializeObject(uriString) as JObject;
                if (jObject == null || !to0Off7WN06rt8EPTYRG(obj = jObject[GetString(2022)].ToString(), GetString(64506)))
                {
                    LogHelper.Log(GetString(89560) + obj);
                }
                // Set whatever the server answered, so a rejected logout still counts as signed
                // out locally.
                CurrentStatus = 4;
                if (TYZX6BAouN != null)
                {
                    CJJ8OC7GBl70796YLMVS(TYZX6BAouN);
                    // Dropping the reference makes the next LoadConfig build and subscribe a new
                    // sync object.
                    TYZX6BAouN = null;
                }
            }
            catch (Exception ex)
            {
                LogHelper.Log(GetString(89598) + ex.ToString());
            }
        }

        /// <summary>
        /// 加载配置信息
        /// </summary>
        private void LoadConfig()
        {
            // On success the result goes only to the success handler, and on failure only to the
            // error handler. Both are skipped when unsubscribed.
            try
            {
                Dictionary<string, string> dictionary = new Dictionary<string, string>();
                dictionary.Add(GetString(37680), (string)c6B6MP7W3bhhGaUQYWl1());
                dictionary.Add(GetString(8668), Config.SID.ToString());
                string[] values = new string[5]
                {
                    Config.ServerURL,
                    GetString(89634),
                    Config.AccountID.ToString(),
                    GetString(10802),
                    DateTime.Now.Ticks.ToString()
                };
                string uriString = string.Concat(values);
                string text2 = RequestCommon.HttpGetData(uriString, GetString(89706), dictionary);
                // When this check returns 0, neither handler is called and no setting changes.
                if (eRAYdv7GIZm4wgrypaR4(GetString(27596), text2) != 0)
                {
                    JObject jObject = JsonConvert.DeserializeObject(text2) as JObject;
                    string text = GetString(87082);
                    if (jObject != null && !itUZUx7W0rhZ5ceO98I3(jObject[GetString(27622)]))
                    {
                        OperatorID = (string)aGbW2r7Wq37VUusAmQOT(vXNhDC7Wepk8tY1Vxdba(jObject[GetString(27676)], GetString(89730)));
                        SitePermission = wuld317WpRjTLjfN8xGf(vXNhDC7Wepk8tY1Vxdba(jObject[GetString(27676)], GetString(89740)));
                        MaxOnlines = MKyPAM7W2KGr5mpUvyaY(vXNhDC7Wepk8tY1Vxdba(jObject[GetString(27676)], GetString(89772)));
                        LoginWXCount = MKyPAM7W2KGr5mpUvyaY(vXNhDC7Wepk8tY1Vxdba(jObject[GetString(27676)], GetString(89796)));
                        AutoReply = itUZUx7W0rhZ5ceO98I3(vXNhDC7Wepk8tY1Vxdba(jObject[GetString(27676)], GetString(89824)));
                        AutoReplyTxt = (string)idoiUD7GfK00RYMSZJrd(aGbW2r7Wq37VUusAmQOT(vXNhDC7Wepk8tY1Vxdba(jObject[GetString(27676)], GetString(89860))));
                        AutoReplyTimeout = MKyPAM7W2KGr5mpUvyaY(vXNhDC7Wepk8tY1Vxdba(jObject[GetString(27676)], GetString(89890)));
                        AutoreplyTimeoutTxt = (string)idoiUD7GfK00RYMSZJrd(aGbW2r7Wq37VUusAmQOT(vXNhDC7Wepk8tY1Vxdba(jObject[GetString(27676)], GetString(89938))));
                        AutoreplyTimeoutOnlyOnce = itUZUx7W0rhZ5ceO98I3(vXNhDC7Wepk8tY1Vxdba(jObject[GetString(27676)], GetString(89984)));
                        BJcQov7WC17QdYya3vP1(idoiUD7GfK00RYMSZJrd(aGbW2r7Wq37VUusAmQOT(vXNhDC7Wepk8tY1Vxdba(jObject[GetString(27676)], GetString(39352)))));
                        pHCaGw7W9WLZ5q7HweYp(idoiUD7GfK00RYMSZJrd(aGbW2r7Wq37VUusAmQOT(vXNhDC7Wepk8tY1Vxdba(jObject[GetString(27676)], GetString(90040)))));
                        K8wJi37WyWAWRfgYF5Bs(idoiUD7GfK00RYMSZJrd(aGbW2r7Wq37VUusAmQOT(vXNhDC7Wepk8tY1Vxdba(jObject[GetString(27676)], GetString(90074)))));
                        XsSWNV7WlUhU5v939fIH(idoiUD7GfK00RYMSZJrd(aGbW2r7Wq37VUusAmQOT(vXNhDC7Wepk8tY1Vxdba(jObject[GetString(27676)], GetString(90114)))));
                        PFD33V7WUSbvD6KldNPg(MKyPAM7W2KGr5mpUvyaY(vXNhDC7Wepk8tY1Vxdba(jObject[GetString(27676)], GetString(90150))));
                        gMkdgB7Wi0gM8oIikJDp(MKyPAM7W2KGr5mpUvyaY(vXNhDC7Wepk8tY1Vxdba(jObject[GetString(27676)], GetString(90184))));
                        ihdSq97WsESpbqDkRBOh(idoiUD7GfK00RYMSZJrd(aGbW2r7Wq37VUusAmQOT(vXNhDC7Wepk8tY1Vxdba(jObject[GetString(27676)], GetString(90216)))));
                        GMHYo17WOBpvlUjqaMTQ(MKyPAM7W2KGr5mpUvyaY(vXNhDC7Wepk8tY1Vxdba(jObject[GetString(27676)], GetString(90264))));
                        // ServerURL is replaced by the server's value, and WXExit posts to it
                        // afterwards.
                        SiteID = (string)aGbW2r7Wq37VUusAmQOT(vXNhDC7Wepk8tY1Vxdba(jObject[GetString(27676)], "site_id"));
                        ServerURL = (string)idoiUD7GfK00RYMSZJrd(aGbW2r7Wq37VUusAmQOT(vXNhDC7Wepk8tY1Vxdba(jObject[GetString(27676)], GetString(18840))));
                        FriendCategory = (string)aGbW2r7Wq37VUusAmQOT(vXNhDC7Wepk8tY1Vxdba(jObject[GetString(27676)], GetString(90304)));
                        DefaultCategory = (string)aGbW2r7Wq37VUusAmQOT(vXNhDC7Wepk8tY1Vxdba(jObject[GetString(27676)], GetString(90336)));
                        // An empty default is kept. A non-empty one survives only if
                        // GetCategoryList contains it.
                        if (!gGMxp47Gbalf9U88ui0i(DefaultCategory) && GetCategoryList().IndexOf(DefaultCategory) == -1)
                        {
                            DefaultCategory = string.Empty;
                        }
                        SensitiveWords = (string)aGbW2r7Wq37VUusAmQOT(vXNhDC7Wepk8tY1Vxdba(jObject[GetString(27676)], GetString(90370)));
                        SessionID = (string)aGbW2r7Wq37VUusAmQOT(vXNhDC7Wepk8tY1Vxdba(jObject[GetString(27676)], GetString(59176)));
                        // With no success handler subscribed, the settings are still stored, but
                        // the status stays unchanged and sync does not start.
                        if (LSZXmscR9X != null)
                        {
                            CurrentStatus = 0;
                            LSZXmscR9X();
                            // Handlers are attached only when the object is created, so a repeated
                            // load reuses it without subscribing twice.
                            if (TYZX6BAouN == null)
                            {
                                TYZX6BAouN = new TelsaRenSynchData();
                                g270GQ7WKi04fdE9llyA(TYZX6BAouN, new OnTelsaRenSynchDataSuccessHandler(KD3KsD9Gut));
                                VFBOAL7WkQWCabd0PxB7(TYZX6BAouN, new OnTelsaRenSynchDataErrorHandler(niYKPQjif5));
                            }
                            CJJ8OC7GBl70796YLMVS(TYZX6BAouN);
                            S4ouyi7WFYXimdoHQbjY(TYZX6BAouN, true);
                        }
                    }
                    else
                    {
                        if (jObject != null)
                        {
                            // Uses the server's message when the response parsed as an object,
                            // otherwise the preset text.
                            text = jObject[GetString(27640)].ToString();
                        }
                        if (qE8X9xgjMb != null)
                        {
                            qE8X9xgjMb(text);
                        }
                    }
                }
            }
            catch (Exception ex)
            {
                // Any exception, including a missing key in the response, ends here and reports a
                // fixed message.
                LogHelper.Log(GetString(89598) + ex.ToString());
                if (qE8X9xgjMb != null)
                {
                    qE8X9xgjMb(GetString(90402));
                }
            }
        }

        internal static string GetString(int id)
        {
            return (string)s30DKUxc3TiQUNiwbXv.Agm0O2xlrXeyA4AtOK4.I39m704EPVs(id);
        }
    }
}
