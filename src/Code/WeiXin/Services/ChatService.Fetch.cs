/*
 * Builds and sends the requests for a web chat session: the init call, the contact list, batch
 * lookups of group contacts, and downloads of avatars, message images, voice and video. Session
 * values come from cookies read through this.http (wxsid, webwx_uin, webwx_data_ticket) and from
 * the skey and pass_ticket fields. Methods that need those cookies return null before sending
 * anything when either is missing. Binary responses are cast to byte arrays and decoded with
 * Image.FromStream. Among the methods shown, only ReWxInit fills formatDict, mapping each
 * contact's UserName to its RemarkName, so that map is empty or stale until init has run.
 */
using System;
using System.Collections.Generic;
using System.IO;
using Newtonsoft.Json;
using WCClient.Code.Common;
using Newtonsoft.Json.Linq;
using System.Drawing;
using System.Net;
using System.IO.Compression;

using System.Web;


namespace WCClient.Code.WeiXin.Services
{
    /// <summary>
    /// 消息服务接口
    /// </summary>
    public partial class ChatService
    {
        /// <summary>
        /// 初始化信息
        /// </summary>
        /// <returns></returns>
        public JObject ReWxInit()
        {
            // Doubled braces survive string.Format as literal braces, while {0} and {1} receive
            // uin and sid at the Format call below. RandomDeviceID is concatenated in before
            // formatting, so any brace in it would be read as a format item.
            string postdata = "{{\"BaseRequest\":{{\"Uin\":\"{0}\",\"Sid\":\"{1}\",\"Skey\":\"\",\"DeviceID\":\"" + RandomDeviceID + "\"}}}}";

            System.Net.Cookie sidcookie = this.http.GetCookie("wxsid");
            System.Net.Cookie uincookie = this.http.GetCookie("webwx_uin");
            // Both cookies are required, so the method returns null without making the init
            // request.
            if (sidcookie == null || uincookie == null)
            {
                return null;
            }
            postdata = string.Format(postdata, uincookie.Value, sidcookie.Value);

            string url = HttpService.sync_host + "/cgi-bin/mmwebwx-bin/webwxinit?r=" + Timestamp + "&lang=en_US";
            string initstr = this.http.SendJsonPostRequest(url, postdata);
            // If the body parses to something other than a JSON object, the "as" cast yields null
            // and formatDict is left as it was.
            JObject initobj = JsonConvert.DeserializeObject(initstr) as JObject;

            if (initobj != null)
            {
                // Clearing first makes the map hold only the latest init's contacts. Add throws if
                // two contacts share a UserName.
                this.formatDict.Clear();
                // AsJArray turns a missing or non-array ContactList into an empty array, so the
                // loop runs zero times instead of failing.
                foreach (JObject item in AsJArray(initobj["ContactList"]))
                {
                    this.formatDict.Add(item["UserName"].ToString(), item["RemarkName"].ToString());
                }
            }
            return initobj;
        }

        /// <summary>
        /// 刷新Cookie
        /// </summary>
        public void ReFreshCookie()
        {
            // Any exception from the refresh is swallowed, so the caller gets no signal of
            // failure.
            try
            {
                this.http.ReFreshCookie();
            }
            catch { }
        }

        /// <summary>
        /// 获取头像
        /// </summary>
        /// <param name="username"></param>
        /// <returns></returns>
        public Image GetIcon(string username)
        {
            try
            {
                // If the response is not a byte array, the cast throws and the catch returns null,
                // the same result as a failed image decode.
                byte[] data = (byte[])this.http.SendGETRequest(HttpService.icon_url + "?username=" + username);
                if (data == null)
                    return null;
                else
                    return Image.FromStream(new MemoryStream(data));
            }
            catch { return null; }
        }

        /// <summary>
        /// 获取头像
        /// </summary>
        /// <param name="usename"></param>
        /// <returns></returns>
        public Image GetHeadImg(string usename)
        {
            try
            {
                byte[] data = (byte[])this.http.SendGETRequest(HttpService.headimg_url + "?username=" + usename);
                if (data == null)
                    return null;
                else
                    return Image.FromStream(new MemoryStream(data));
            }
            catch { return null; }
        }

        /// <summary>
        /// 获取图片文件
        /// </summary>
        /// <param name="msgid"></param>
        /// <returns></returns>
        public Image GetLocationImage(string msgid)
        {
            // The API host is concatenated before formatting, and msgid fills {0}. msgid is
            // inserted without encoding.
            string url = String.Format(this._api_host_url + "/webwxgetpubliclinkimg?url=xxx&msgid={0}&pictype=location", msgid);
            try
            {
                byte[] data = (byte[])this.http.SendGETRequest(url);
                if (data == null)
                    return null;
                else
                    return Image.FromStream(new MemoryStream(data));
            }
            catch { return null; }
        }

        /// <summary>
        /// 获取消息图片
        /// </summary>
        /// <param name="msgid"></param>
        public Image GetMsgImg(string msgid, bool slave)
        {
            // Unlike the avatar getters, this method has no try/catch, so a failed cast or decode
            // reaches the caller. When slave is false, no type parameter is sent.
            byte[] data = (byte[])this.http.SendGETRequest(webwxgetmsgimg_url + "?MsgID=" + msgid + "&skey=" + HttpUtility.UrlEncode(this.skey) + (slave ? "&type=slave" : ""));
            if (data == null)
                return null;
            else
                return Image.FromStream(new MemoryStream(data));
        }

        /// <summary>
        /// Passes type through unencoded as the type parameter, and like the overload above it lets
        /// exceptions propagate.
        /// </summary>
        public Image GetMsgImg(string msgid, string type)
        {
            byte[] data = (byte[])this.http.SendGETRequest(webwxgetmsgimg_url + "?MsgID=" + msgid + "&skey=" + HttpUtility.UrlEncode(this.skey) + "&type=" + type);
            if (data == null)
                return null;
            else
                return Image.FromStream(new MemoryStream(data));
        }

        /// <summary>
        /// 下载视频
        /// </summary>
        /// <param name="msgid"></param>
        /// <returns></returns>
        public bool DownLoadVideoFile(string msgid, string filename, int length = 0)
        {
            try
            {
                // Sends a request to the voice endpoint URL with MsgID and skey, and hands length
                // (default 0) and filename to SendVideoRequest. Any exception becomes false.
                return this.http.SendVideoRequest(webwxgetvoice_url + "?MsgID=" + msgid + "&skey=" + HttpUtility.UrlEncode(this.skey), length, filename);
            }
            catch { return false; }
        }

        /// <summary>
        /// Only builds and returns an upload URL and sends no request. It returns null when either
        /// cookie is missing. The media type is fixed to pic, and only pass_ticket is URL-encoded.
        /// </summary>
        public string GetMediaURL(string sender, string mediaid, string filename)
        {
            Cookie pscookie = this.http.GetCookie("webwx_data_ticket");
            Cookie uincookie = this.http.GetCookie("webwx_uin");
            if (pscookie == null || uincookie == null) return null;
            string temp = HttpService.fileup_host + "/cgi-bin/mmwebwx-bin/webwxuploadmedia?f=json" +
                "&fromuser=" + sender +
                "&mediaid=" + mediaid +
                "&filename=" + filename +
                "&mediatype=pic&uin=" + uincookie.Value +
                "&pass_ticket=" + HttpUtility.UrlEncode(this.pass_ticket) +
                "&webwx_data_ticket=" + pscookie.Value;
            return temp;
        }

        /// <summary>
        /// 获取语音文件
        /// </summary>
        /// <param name="msgid"></param>
        /// <returns></returns>
        public byte[] GetVoiceBytes(string msgid)
        {
            // This is a direct cast with no catch, so a null response yields null and a non-byte
            // response throws.
            return (byte[])this.http.SendGETRequest(webwxgetvoice_url + "?MsgID=" + msgid + "&skey=" + HttpUtility.UrlEncode(this.skey));
        }

        /// <summary>
        /// 获取联系人信息
        /// </summary>
        /// <param name="seq"></param>
        /// <returns></returns>
        public JObject GetContact(int seq)
        {
            string str = null;
            try
            {
                // Passed to SendGETRequest as its timeout argument for this one call.
                int timeout = 40000;

                str = (string)this.http.SendGETRequest(HttpService.sync_host + "/cgi-bin/mmwebwx-bin/webwxgetcontact?lang=en_US&pass_ticket="
                        + HttpUtility.UrlEncode(this.pass_ticket) + "&r=" + Timestamp + "&seq=" + seq + "&skey=" + this.skey, timeout);

                // A non-object response yields null. Any exception, including a failed string
                // cast, is logged and also yields null.
                return JsonConvert.DeserializeObject(str) as JObject;
            }
            catch (Exception e)
            {
                LogHelper.Log("获取通讯录失败:" + e.ToString());
                return null;
            }
        }

        /// <summary>
        /// 获取群联系人
        /// </summary>
        /// <param name="groups"></param>
        /// <returns></returns>
        public JObject GetGroupContact(List<string> groups)
        {
            Cookie sidcookie = this.http.GetCookie("wxsid");
            Cookie ucookie = this.http.GetCookie("webwx_uin");
            if (sidcookie == null || ucookie == null) return null;
            // The body is assembled by concatenation with values inserted raw. This part closes
            // only the BaseRequest object, and the outer object is closed after the list.
            string argvstr = "{" +
                "\"BaseRequest\":" +
                "{\"Uin\":\"" + ucookie.Value + "\"," +
                 "\"Sid\":\"" + sidcookie.Value + "\"," +
                 "\"Skey\":\"" + this.skey + "\"," +
                 "\"DeviceID\":\"" + RandomDeviceID + "\"}";
            // Count is the number of names sent, so it always matches the List entries built
            // below.
            argvstr = argvstr + ",\"Count\":" + groups.Count.ToString() + "";
            argvstr += ",\"List\":[";
            string temp = string.Empty;

            foreach (string item in groups)
            {
                // Every entry gets a trailing comma, and the TrimEnd below removes the last one.
                // For example, ["a","b"] becomes {"UserName":"a",...},{"UserName":"b",...}. An
                // empty list gives "Count":0,"List":[].
                temp = temp + "{\"UserName\":\"" + item + "\",\"EncryChatRoomId\":\"\"},";
            }
            temp = temp.TrimEnd(new char[] { ',' });
            argvstr += temp;

            argvstr += "]}";
            // Unlike GetContact, this method has no catch, so request or parse exceptions reach
            // the caller.
            string str = this.http.SendJsonPostRequest(HttpService.sync_host + "/cgi-bin/mmwebwx-bin/webwxbatchgetcontact?type=ex&r=" + Timestamp.ToString() + "&skey=" + this.skey + "&pass_ticket=" + HttpUtility.UrlEncode(this.pass_ticket), argvstr);
            return JsonConvert.DeserializeObject(str) as JObject;
        }

        /// <summary>
        /// Builds the same body from an array, but only JsonReaderException is caught. Other
        /// exceptions, such as a failed request, propagate.
        /// </summary>
        public JObject GetGroupContact(string[] groups)
        {
            string str = string.Empty;
            try
            {
                Cookie sidcookie = this.http.GetCookie("wxsid");
                Cookie ucookie = this.http.GetCookie("webwx_uin");
                if (sidcookie == null || ucookie == null) return null;
                string argvstr = "{" +
                    "\"BaseRequest\":" +
                    "{\"Uin\":\"" + ucookie.Value + "\"," +
                     "\"Sid\":\"" + sidcookie.Value + "\"," +
                     "\"Skey\":\"" + this.skey + "\"," +
                     "\"DeviceID\":\"" + RandomDeviceID + "\"}";
                argvstr = argvstr + ",\"Count\":" + groups.Length + "";
                argvstr += ",\"List\":[";
                string temp = string.Empty;
                int count;
                string groupName;
                for (count = 0; count < groups.Length; count++)
                {
                    groupName = groups[count];
                    temp = temp + "{\"UserName\":\"" + groupName + "\",\"EncryChatRoomId\":\"\"},";
                }

                temp = temp.TrimEnd(new char[] { ',' });
                argvstr += temp;
                argvstr += "]}";

                string postApi = HttpService.sync_host + "/cgi-bin/mmwebwx-bin/webwxbatchgetcontact?type=ex&r=" + Timestamp.ToString() + "&skey=" + this.skey + "&pass_ticket=" + HttpUtility.UrlEncode(this.pass_ticket);
                str = this.http.SendJsonPostRequest(postApi, argvstr);

                return JsonConvert.DeserializeObject(str) as JObject;
            }
            catch (JsonReaderException e)
            {
                // str still holds the raw response text here, or is empty if parsing never got a
                // response.
                LogHelper.Log("process inint json data error : " + str);
                return null;
            }
        }

        /// <summary>
        /// 获取群联系人
        /// </summary>
        /// <param name="groups"></param>
        /// <returns></returns>
        public JObject GetGroupContact(List<string> groups, string encrychatroomid)
        {
            Cookie sidcookie = this.http.GetCookie("wxsid");
            Cookie ucookie = this.http.GetCookie("webwx_uin");
            if (sidcookie == null || ucookie == null) return null;
            string argvstr = "{" +
                "\"BaseRequest\":" +
                "{\"Uin\":\"" + ucookie.Value + "\"," +
                 "\"Sid\":\"" + sidcookie.Value + "\"," +
                 "\"Skey\":\"" + this.skey + "\"," +
                 "\"DeviceID\":\"" + RandomDeviceID + "\"}";
            argvstr = argvstr + ",\"Count\":" + groups.Count.ToString() + "";
            argvstr += ",\"List\":[";
            string temp = string.Empty;

            foreach (string item in groups)
            {
                temp = temp + "{\"UserName\":\"" + item + "\",\"EncryChatRoomId\":\"" + encrychatroomid + "\"},";
            }
            temp = temp.TrimEnd(new char[] { ',' });
            argvstr += temp;

            argvstr += "]}";
            string str = this.http.SendJsonPostRequest(HttpService.sync_host + "/cgi-bin/mmwebwx-bin/webwxbatchgetcontact?type=ex&r=" + Timestamp.ToString() + "&skey=" + this.skey + "&pass_ticket=" + HttpUtility.UrlEncode(this.pass_ticket), argvstr);
            return JsonConvert.DeserializeObject(str) as JObject;
        }

        /// <summary>
        /// Returns the token itself when it is an array, or a fresh empty array for null or any
        /// other token type.
        /// </summary>
        private static JArray AsJArray(JToken token)
        {
            return token as JArray ?? new JArray();
        }
    }
}
