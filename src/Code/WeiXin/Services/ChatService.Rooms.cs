/*
 * Sends group-chat and account requests to the chat server's web endpoints: adding or inviting
 * members, renaming a room, creating a room, a status notice, setting a contact's OP value and
 * remark name, and logging out. Every method first reads the user-ticket and uin cookies from
 * this.http and gives up before sending anything if either is missing. It then builds a JSON body
 * around a shared BaseRequest block made from those cookies, this.skey and RandomDeviceID, and
 * posts it. The URL comes from HttpService.sync_host plus query parts from Resources, the
 * URL-encoded pass_ticket and Timestamp. Login must already have set the cookies, skey and
 * pass_ticket, since every request depends on them.
 */
using Newtonsoft.Json;
using Newtonsoft.Json.Linq;
using System;
using System.Collections.Generic;
using System.Net;
using System.Web;

namespace WCClient.Code.WeiXin.Services
{
    public partial class ChatService
    {
        /// <summary>
        /// 添加群成员
        /// </summary>
        public JObject AddRoomMember(string memberlist, string room)
        {
            string param = "";
            // Both cookies are required; if either is absent the method returns null and no
            // request is made.
            Cookie cookie = this.http.GetCookie(Resources.wx_user_ticket);
            Cookie cookie2 = this.http.GetCookie(Resources.wx_uin);
            if (cookie == null || cookie2 == null) { return null; }

            // Values are concatenated as they stand, so callers must pass text that is already
            // valid inside a JSON string. memberlist goes in as one string, not an array, and "@@"
            // is prepended to room, so callers pass the room name without that prefix.
            param = "{\"BaseRequest\":{\"Uin\":" + cookie2.Value + ",\"Sid\":\"" + cookie.Value + "\",\"Skey\":\"" + this.skey + "\",\"DeviceID\":\"" + RandomDeviceID + "\"},\"AddMemberList\":\"" + memberlist + "\",\"ChatRoomName\":\"@@" + room + "\"}";
            // Only pass_ticket is URL-encoded; the Resources pieces and Timestamp are appended
            // unchanged.
            string data = this.http.SendJsonPostRequest(GetUpdateChatRoomUrl() + Resources.fun + System.Web.HttpUtility.UrlEncode(this.pass_ticket) + Resources._pass_ticket + Timestamp, param);
            // The raw parsed response is returned for the caller to inspect. The as-cast yields
            // null when the body parses to something other than a JSON object.
            return JsonConvert.DeserializeObject(data) as JObject;
        }

        /// <summary>
        /// 邀请加群
        /// </summary>
        public bool InviteRoomMember(string memberlist, string room)
        {
            // An empty or null member list counts as success and sends nothing.
            if (string.IsNullOrEmpty(memberlist))
            {
                return true;
            }
            string param = "";
            Cookie cookie = this.http.GetCookie(Resources.wx_user_ticket);
            Cookie cookie2 = this.http.GetCookie(Resources.wx_uin);
            if (cookie == null || cookie2 == null) { return false; }

            param = "{\"BaseRequest\":{\"Uin\":" + cookie2.Value + ",\"Sid\":\"" + cookie.Value + "\",\"Skey\":\"" + this.skey + "\",\"DeviceID\":\"" + RandomDeviceID + "\"},\"InviteMemberList\":\"" + memberlist + "\",\"ChatRoomName\":\"@@" + room + "\"}";
            string data = this.http.SendJsonPostRequest(GetUpdateChatRoomUrl() + Resources.fun + System.Web.HttpUtility.UrlEncode(this.pass_ticket) + Resources._pass_ticket_invite + Timestamp, param);
            JObject jsonObject = JsonConvert.DeserializeObject(data) as JObject;
            // A missing body or missing BaseResponse is reported as failure rather than thrown.
            if (jsonObject == null || jsonObject[Resources.BaseResponse] == null)
            {
                return false;
            }
            // Ret is compared as text with Resources.RetSuccess, so any other code, or a
            // differently formatted one, gives false.
            if (string.Compare(jsonObject[Resources.BaseResponse][Resources.Ret].ToString(), Resources.RetSuccess) == 0) // 返回0 即成功，其他情况下要做好异常处理
            {
                return true;
            }
            else
            {
                return false;
            }
        }

        /// <summary>
        /// 修改群名
        /// </summary>
        public bool ModifyRoomName(string newname, string room)
        {
            string param = "";
            Cookie cookie = this.http.GetCookie(Resources.wx_user_ticket);
            Cookie cookie2 = this.http.GetCookie(Resources.wx_uin);
            if (cookie == null || cookie2 == null) { return false; }

            // The new name goes into NewTopic unescaped, with the same "@@" room prefix as the
            // member calls.
            param = "{\"BaseRequest\":{\"Uin\":" + cookie2.Value + ",\"Sid\":\"" + cookie.Value + "\",\"Skey\":\"" + this.skey + "\",\"DeviceID\":\"" + RandomDeviceID + "\"},\"NewTopic\":\"" + newname + "\",\"ChatRoomName\":\"@@" + room + "\"}";
            string data = this.http.SendJsonPostRequest(GetUpdateChatRoomUrl() + Resources.fun + System.Web.HttpUtility.UrlEncode(this.pass_ticket) + Resources._pass_ticket_modtopic + Timestamp, param);
            JObject jsonObject = JsonConvert.DeserializeObject(data) as JObject;
            if (jsonObject == null || jsonObject[Resources.BaseResponse] == null)
            {
                return false;
            }
            if (string.Compare(jsonObject[Resources.BaseResponse][Resources.Ret].ToString(), Resources.RetSuccess) == 0) // 返回0 即成功，其他情况下要做好异常处理
            {
                return true;
            }
            else
            {
                return false;
            }
        }

        /// <summary>
        /// 创建群聊
        /// </summary>
        /// <param name="rname">群名称</param>
        /// <param name="users">群成员</param>
        public JObject CreateRoom(string rname, List<string> users)
        {
            string param = "";
            Cookie cookie = this.http.GetCookie(Resources.wx_user_ticket);
            Cookie cookie2 = this.http.GetCookie(Resources.wx_uin);
            if (cookie == null || cookie2 == null) { return null; }

            string memberlistJson = "";
            // Builds one {"UserName":...} object per user, each followed by a comma. For users
            // ["a","b"] this gives {"UserName":"a"},{"UserName":"b"}, after TrimEnd strips the
            // last comma. An empty list leaves "", which sends an empty array.
            foreach (string _user in users)
            {
                memberlistJson += "{\"UserName\":\"" + _user + "\"},";
            }
            memberlistJson = memberlistJson.TrimEnd(',');

            // MemberCount is users.Count, so duplicate entries are counted and listed twice.
            param = "{\"BaseRequest\":{\"Uin\":" + cookie2.Value + ",\"Sid\":\"" + cookie.Value + "\",\"Skey\":\"" + this.skey + "\",\"DeviceID\":\"" + RandomDeviceID + "\"},\"MemberCount\":" + users.Count.ToString() + ",\"MemberList\":[" + memberlistJson + "],\"Topic\":\"" + rname + "\"}";
            string response = this.http.SendJsonPostRequest(GetCreateChatRoomUrl() + Resources.fun + System.Web.HttpUtility.UrlEncode(this.pass_ticket) + Resources.pass_ticket + Timestamp, param);
            return JsonConvert.DeserializeObject(response) as JObject;
        }

        /// <summary>
        /// 微信状态提示
        /// </summary>
        public JObject WxStatusNotify(string from, string to)
        {
            string param = "";
            Cookie cookie = this.http.GetCookie(Resources.wx_user_ticket);
            Cookie cookie2 = this.http.GetCookie(Resources.wx_uin);
            if (cookie == null || cookie2 == null) { return null; }

            // Code is "3" when from and to compare equal, else "10". For example, from "x" and to
            // "x" gives 3, while from "x" and to "y" gives 10.
            string ty = string.Compare(from, to) == 0 ? "3" : "10";

            // Code and ClientMsgId are written unquoted, so they appear as JSON numbers.
            param = "{\"BaseRequest\":{\"Uin\":" + cookie2.Value + ",\"Sid\":\"" + cookie.Value + "\",\"Skey\":\"" + this.skey + "\",\"DeviceID\":\"" + RandomDeviceID + "\"},\"Code\":" + ty + ",\"FromUserName\":\"" + from + "\",\"ToUserName\":\"" + to + "\",\"ClientMsgId\":" + Timestamp + "}";
            // The query order differs from the other calls: statusnotify_pass_ticket comes before
            // the encoded ticket, then lang and Timestamp.
            string response = this.http.SendJsonPostRequest(GetStatusNotifyUrl() + Resources.statusnotify_pass_ticket + System.Web.HttpUtility.UrlEncode(this.pass_ticket) + Resources.lang + Timestamp, param);

            return JsonConvert.DeserializeObject(response) as JObject;
        }

        /// <summary>
        /// 微信退出
        /// </summary>
        public void WxLogout()
        {
            // Any exception is swallowed, so callers get no signal whether the logout reached the
            // server.
            try
            {
                Cookie pass_ticketCookies = this.http.GetCookie(Resources.wx_user_ticket);
                Cookie uinCookies = this.http.GetCookie(Resources.wx_uin);
                if (pass_ticketCookies == null || uinCookies == null) { return; }

                // Unlike the other calls, this sends a form-style body through SendPostRequest.
                // skey is appended to the URL without encoding.
                this.http.SendPostRequest(GetLogoutUrl() + Resources.logout_skey + this.skey, Resources.logout_sid + pass_ticketCookies.Value + Resources.logout_uin + uinCookies.Value);
            }
            catch (Exception) { }
        }

        /// <summary>
        /// 置顶联系人
        /// </summary>
        public bool WxTopContact(string username, string op, string remarkname)
        {
            string param = "";
            Cookie cookie = this.http.GetCookie(Resources.wx_user_ticket);
            Cookie cookie2 = this.http.GetCookie(Resources.wx_uin);
            if (cookie == null || cookie2 == null) { return false; }

            // op is inserted without quotes, so it must be numeric text or the body is not valid
            // JSON.
            param = "{\"BaseRequest\":{\"Uin\":" + cookie2.Value + ",\"Sid\":\"" + cookie.Value + "\",\"Skey\":\"" + this.skey + "\",\"DeviceID\":\"" + RandomDeviceID + "\"},\"UserName\":\"" + username + "\",\"OP\":" + op + ",\"RemarkName\":\"" + remarkname + "\"}";
            string data = this.http.SendJsonPostRequest(GetOpLogUrl() + Resources.fun + System.Web.HttpUtility.UrlEncode(this.pass_ticket) + Resources.lang + Timestamp, param);
            JObject jsonObject = JsonConvert.DeserializeObject(data) as JObject;
            if (jsonObject == null || jsonObject[Resources.BaseResponse] == null)
            {
                return false;
            }
            if (string.Compare(jsonObject[Resources.BaseResponse][Resources.Ret].ToString(), Resources.RetSuccess) == 0) // 返回0 即成功，其他情况下要做好异常处理
            {
                return true;
            }
            else
            {
                return false;
            }
        }

        // 各接口地址（主机取自 HttpService.sync_host）
        private string GetUpdateChatRoomUrl()
        {
            // Read from HttpService.sync_host on every call, so a changed host applies to the next
            // request of each kind.
            return HttpService.sync_host + "/cgi-bin/mmwebwx-bin/webwxupdatechatroom";
        }

        private string GetCreateChatRoomUrl()
        {
            return HttpService.sync_host + "/cgi-bin/mmwebwx-bin/webwxcreatechatroom";
        }

        private string GetStatusNotifyUrl()
        {
            return HttpService.sync_host + "/cgi-bin/mmwebwx-bin/webwxstatusnotify";
        }

        private string GetLogoutUrl()
        {
            return HttpService.sync_host + "/cgi-bin/mmwebwx-bin/webwxlogout";
        }

        private string GetOpLogUrl()
        {
            return HttpService.sync_host + "/cgi-bin/mmwebwx-bin/webwxoplog";
        }
    }
}
