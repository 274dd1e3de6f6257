/*
 * Posts session-bound requests to the web chat endpoints on the host in HttpService.sync_host: a
 * sync call, a remark edit, user verification, adding a user, and removing a room member. Each
 * public method first reads the wx.qq.com and wx2.qq.com cookies through this.http and returns
 * null or false if either is missing. Request bodies join those cookie values with this.skey and
 * RandomDeviceID, and each URL carries the URL-encoded this.pass_ticket and Timestamp. A reply is
 * accepted only when BaseResponse.Ret reads "0". WxSync alone writes shared state: on success it
 * rebuilds this.formatDict, which the next WxSync call serializes into its request.
 */
using Microsoft.CSharp.RuntimeBinder;
using Newtonsoft.Json;
using Newtonsoft.Json.Linq;
using System;
using System.Collections.Generic;
using System.Diagnostics;
using System.Linq;
using System.Net;
using System.Runtime.CompilerServices;
using System.Web;

namespace WCClient.Code.WeiXin.Services
{
    public partial class ChatService
    {
        #region Public Methods

        /// <summary>
        /// Returns the parsed reply whenever it is a JSON object, even if Ret is not "0". Returns
        /// null if a cookie is missing or the reply fails to parse. Only JsonReaderException is
        /// caught, so any other exception reaches the caller.
        /// </summary>
        [MethodImpl(MethodImplOptions.NoInlining)]
        public JObject WxSync()
        {
            // Declared outside the try so the catch block can log the raw reply text.
            string data = string.Empty;
            try
            {
                string data2 = string.Concat("wxstatreport", RandomDeviceID, "AiCvxzsfwa4z0_D2_GmSHA11");
                Cookie cookie = this.http.GetCookie("wx.qq.com");
                Cookie cookie2 = this.http.GetCookie("wx2.qq.com");
                if (cookie == null || cookie2 == null) return null;
                string keys = "";
                // Each stored pair becomes a {"Key":…,"Val":…} fragment with key and value
                // inserted unquoted. For example, key "1" with value "650" yields
                // {"Key":1,"Val":650}. With an empty formatDict, keys stays "" and the count
                // passed on is 0.
                foreach (KeyValuePair<string, string> pair in this.formatDict)
                {
                    keys = string.Concat(new string[] { keys, "{\"Key\":", pair.Key, ",\"Val\":", pair.Value, "}," });
                }
                // Removes only the comma after the last fragment, so N pairs give N-1 separators.
                keys = keys.TrimEnd(',');
                // The placeholders in data2 are filled in this order: {0} the wx2.qq.com cookie,
                // {1} the wx.qq.com cookie, {2} the pair count, {3} the joined keys, {4} the
                // timestamp, and {5} this.skey.
                data2 = string.Format(data2, new object[] { cookie2.Value, cookie.Value, this.formatDict.Count, keys, Timestamp, this.skey });
                if (cookie != null && cookie2 != null)
                {
                    // The sync base URL ends with "sid=", so the wx.qq.com cookie value becomes
                    // that parameter's value. The ticket is URL-encoded because it is placed
                    // inside the query string.
                    data = this.http.Post(string.Concat(new string[] { GetSyncUrl(), cookie.Value, "&sid=", this.skey, "&url=", HttpUtility.UrlEncode(this.pass_ticket) }), data2);
                    // A reply that is valid JSON but not an object, such as an array, becomes null
                    // through the as cast. That null is returned at the end.
                    JObject jObject = JsonConvert.DeserializeObject(data) as JObject;
                    if (jObject != null && jObject["BaseResponse"] != null && jObject["BaseResponse"]["Ret"] != null && jObject["BaseResponse"]["Ret"].ToString() == "0")
                    {
                        // The dictionary is cleared before refilling, so afterwards it holds
                        // exactly the entries of the reply's SyncKey.List. A successful reply must
                        // therefore contain SyncKey.List, and each entry must have Key and Val.
                        this.formatDict.Clear();
                        // This explicit enumerator with Dispose in finally behaves like a foreach
                        // over the List array.
                        IEnumerator<JToken> enumerator = ((IEnumerable<JToken>)jObject["SyncKey"]["List"]).GetEnumerator();
                        try {
                            while (enumerator.MoveNext())
                            {
                                JObject jObject2 = (JObject)enumerator.Current;
                                this.formatDict.Add(jObject2["Key"].ToString(), jObject2["Val"].ToString());
                            }
                        } finally {
                            if (enumerator != null) enumerator.Dispose(); }
                    }
                    return jObject;
                }
                return null;
            }
            catch (Newtonsoft.Json.JsonReaderException)
            {
                // Writes the raw reply text to the debug output, then returns null as it does for
                // a missing cookie.
                Debug.WriteLine("Json 序列化出现错误：json='" + data);
                return null;
            }
        }

        /// <summary>
        /// Returns true only when the reply's BaseResponse.Ret is "0". Returns false if a cookie is
        /// missing or the reply is not a JSON object. The request goes to the webwxoplog URL,
        /// tagged with pass_ticket and timestamp.
        /// </summary>
        [MethodImpl(MethodImplOptions.NoInlining)]
        public bool WxEditRemark(string username, string remarkname)
        {
            string result = string.Empty;
            Cookie cookie = this.http.GetCookie("wx.qq.com");
            Cookie cookie2 = this.http.GetCookie("wx2.qq.com");
            string text;
            if (cookie != null && cookie2 != null)
            {
                // username and remarkname are concatenated into the body as given, without URL
                // encoding.
                result = string.Concat(new string[] { "uin=", cookie2.Value, "&sid=", cookie.Value, "&skey=", this.skey, "&deviceid=", RandomDeviceID, "https://wx.qq.com/cgi-bin/mmwebwx-bin/webwxoplog?lang=zh_CN&pass_ticket=", username, "&sid=", remarkname, "&url=https://wx.qq.com/cgi-bin/mmwebwx-bin/webwxoplog?lang=zh_CN" });
                text = this.http.Post(string.Concat(new string[] { GetEditRemarkUrl(), "&pass_ticket=", HttpUtility.UrlEncode(this.pass_ticket), "&timestamp=", Timestamp.ToString() }), result);
                var jObject = JsonConvert.DeserializeObject(text) as JObject;
                if (jObject == null) return false;
                if (jObject["BaseResponse"] != null && jObject["BaseResponse"]["Ret"].ToString() == "0") return true;
                return false;
            }
            return false;
        }

        /// <summary>
        /// Same cookie check, post and Ret test as WxEditRemark, but sent to the webwxverifyuser
        /// URL with the timestamp in the r parameter.
        /// </summary>
        [MethodImpl(MethodImplOptions.NoInlining)]
        public bool WxVerifyUser(string username, string ticket)
        {
            string result = string.Empty;
            Cookie cookie = this.http.GetCookie("wx.qq.com");
            Cookie cookie2 = this.http.GetCookie("wx2.qq.com");
            string text;
            if (cookie != null && cookie2 != null)
            {
                result = string.Concat(new string[] { "uin=", cookie2.Value, "&sid=", cookie.Value, "&skey=", this.skey, "&deviceid=", RandomDeviceID, "E1K5aJtM42h28nXIsCgJJw==", username, "&sid=", ticket, "&url=https://wx.qq.com/cgi-bin/mmwebwx-bin/webwxoplog?lang=zh_CN", this.skey, "&url=https://wx.qq.com/cgi-bin/mmwebwx-bin/webwxoplog?lang=zh_CN" });
                // WxVerifyUser and both WxAddUser overloads post to this same URL and differ only
                // in the body they build.
                text = this.http.Post(string.Concat(new string[] { GetVerifyUserUrl(), "&pass_ticket=", HttpUtility.UrlEncode(this.pass_ticket), "&r=", Timestamp.ToString() }), result);
                var jObject = JsonConvert.DeserializeObject(text) as JObject;
                if (jObject == null) return false;
                if (jObject["BaseResponse"] != null && jObject["BaseResponse"]["Ret"].ToString() == "0") return true;
                return false;
            }
            return false;
        }

        /// <summary>
        /// Reports only success or failure. Use the overload with a ref error to learn which step
        /// failed.
        /// </summary>
        [MethodImpl(MethodImplOptions.NoInlining)]
        public bool WxAddUser(string username, string verifycontent)
        {
            string result = string.Empty;
            Cookie cookie = this.http.GetCookie("wx.qq.com");
            Cookie cookie2 = this.http.GetCookie("wx2.qq.com");
            string text;
            if (cookie != null && cookie2 != null)
            {
                result = string.Concat(new string[] { "uin=", cookie2.Value, "&sid=", cookie.Value, "&skey=", this.skey, "&deviceid=", RandomDeviceID, "E1K5aJtM42h28nXIs0BGEw==", username, "&sid=", verifycontent, "&url=https://wx.qq.com/cgi-bin/mmwebwx-bin/webwxverifyuser?lang=zh_CN", this.skey, "&url=https://wx.qq.com/cgi-bin/mmwebwx-bin/webwxoplog?lang=zh_CN" });
                text = this.http.Post(string.Concat(new string[] { GetVerifyUserUrl(), "&pass_ticket=", HttpUtility.UrlEncode(this.pass_ticket), "&r=", Timestamp.ToString() }), result);
                var jObject = JsonConvert.DeserializeObject(text) as JObject;
                if (jObject == null) return false;
                if (jObject["BaseResponse"] != null && jObject["BaseResponse"]["Ret"].ToString() == "0") return true;
                return false;
            }
            return false;
        }

        /// <summary>
        /// The ref error is written only when a reply arrives. If a cookie is missing, it returns
        /// false and leaves error exactly as the caller passed it.
        /// </summary>
        [MethodImpl(MethodImplOptions.NoInlining)]
        public bool WxAddUser(string username, string verifycontent, ref string error)
        {
            string result = string.Empty;
            Cookie cookie = this.http.GetCookie("wx.qq.com");
            Cookie cookie2 = this.http.GetCookie("wx2.qq.com");
            string text;
            if (cookie != null && cookie2 != null)
            {
                result = string.Concat(new string[] { "uin=", cookie2.Value, "&sid=", cookie.Value, "&skey=", this.skey, "&deviceid=", RandomDeviceID, "E1K5aJtM42h28nXIs0BGEw==", username, "&sid=", verifycontent, "&url=https://wx.qq.com/cgi-bin/mmwebwx-bin/webwxverifyuser?lang=zh_CN", this.skey, "&url=https://wx.qq.com/cgi-bin/mmwebwx-bin/webwxoplog?lang=zh_CN" });
                text = this.http.Post(string.Concat(new string[] { GetVerifyUserUrl(), "&pass_ticket=", HttpUtility.UrlEncode(this.pass_ticket), "&r=", Timestamp.ToString() }), result);
                var jObject = JsonConvert.DeserializeObject(text) as JObject;
                if (jObject == null)
                {
                    // Set when the reply is not a JSON object, meaning the server's data could not
                    // be parsed.
                    error = "服务器返回的数据无法解析。";
                    return false;
                }
                if (jObject["BaseResponse"] != null && jObject["BaseResponse"]["Ret"].ToString() == "0")
                {
                    return true;
                }
                // Every reply whose Ret is not "0" maps to this one message (not a friend, so
                // cannot invite into the group chat), whatever the actual code.
                error = "服务器返回：不是朋友无法邀请加入群聊。";
                return false;
            }
            return false;
        }

        /// <summary>
        /// Returns true only when Ret is "0". Posts username and room, unencoded, to the
        /// delete-member URL.
        /// </summary>
        [MethodImpl(MethodImplOptions.NoInlining)]
        public bool DelRoomMember(string username, string room)
        {
            string result = string.Empty;
            Cookie cookie = this.http.GetCookie("wx.qq.com");
            Cookie cookie2 = this.http.GetCookie("wx2.qq.com");
            string text;
            if (cookie != null && cookie2 != null)
            {
                result = string.Concat(new string[] { "uin=", cookie2.Value, "&sid=", cookie.Value, "&skey=", this.skey, "&deviceid=", RandomDeviceID, "https://wx.qq.com/cgi-bin/mmwebwx-bin/webwxoplog?lang=zh_CN&pass_ticket=", username, "&sid=", room, "&url=https://wx.qq.com/cgi-bin/mmwebwx-bin/webwxoplog?lang=zh_CN" });
                // Like the other operations, adds the encoded pass_ticket and a timestamp in r to
                // the fixed base URL.
                text = this.http.Post(string.Concat(new string[] { GetDelMemberUrl(), "&pass_ticket=", HttpUtility.UrlEncode(this.pass_ticket), "&r=", Timestamp.ToString() }), result);
                var jObject = JsonConvert.DeserializeObject(text) as JObject;
                if (jObject == null) return false;
                if (jObject["BaseResponse"] != null && jObject["BaseResponse"]["Ret"].ToString() == "0")
                {
                    return true;
                }
                return false;
            }
            return false;
        }
        #endregion Methods


        // 各接口地址（主机取自 HttpService.sync_host）
        private string GetSyncUrl()
        {
            // HttpService.sync_host is read on every call, so changing it redirects the next
            // request without rebuilding anything here.
            return HttpService.sync_host + "/cgi-bin/mmwebwx-bin/webwxsync?sid=";
        }

        private string GetEditRemarkUrl()
        {
            return HttpService.sync_host + "/cgi-bin/mmwebwx-bin/webwxoplog?lang=zh_CN";
        }

        private string GetVerifyUserUrl()
        {
            return HttpService.sync_host + "/cgi-bin/mmwebwx-bin/webwxverifyuser?lang=zh_CN";
        }

        private string GetDelMemberUrl()
        {
            // The fun=delmember operation is fixed in this URL, so this helper serves only
            // DelRoomMember.
            return HttpService.sync_host + "/cgi-bin/mmwebwx-bin/webwxupdatechatroom?fun=delmember&lang=zh_CN";
        }
    }
}
