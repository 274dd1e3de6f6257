/*
 * Sends chat messages (plain text, images and emoticons) and revokes sent ones through web
 * endpoints whose host is HttpService.sync_host, and also refreshes the sync keys kept in
 * formatDict. Each send method reads the wxsid and wxuin cookies from the shared http client,
 * builds a request body, and posts it with the URL-encoded pass_ticket. It then parses the JSON
 * reply. A reply counts as success only when BaseResponse.Ret is "0", and the reply's MsgID is
 * then copied into the svrmsgid ref parameter. Any exception, null reply or unparsable reply ends
 * in false instead of reaching the caller.
 */
using Newtonsoft.Json;
using Newtonsoft.Json.Linq;
using System;
using System.Net;
using WCClient.Code.WeiXin.Models;
using System.Web;
namespace WCClient.Code.WeiXin.Services
{
    public partial class ChatService
    {
        public void InitSyncKey(JObject data)
        {
            // The sync keys are replaced only when their count is not "0" (the count the caller,
            // WeiXinLogin, checks too); on "0" the stored keys stay as they are. Nothing here
            // catches, so a response without a SyncKey node throws to the caller.
            if (data["SyncKey"]["Count"].ToString() != "0")
            {
                // The old keys are dropped before the refill, so after a successful run formatDict
                // holds exactly the keys in this response's List.
                this.formatDict.Clear();
                foreach (JObject entry in data["SyncKey"]["List"])
                {
                    // Each entry's Key becomes a dictionary key and its Val the value. A repeated
                    // Key makes Add throw after Clear has already run, which leaves formatDict
                    // partly filled.
                    this.formatDict.Add(entry["Key"].ToString(), entry["Val"].ToString());
                }
            }
        }

        /// <summary>  
        /// 发送文本消息 
        /// </summary>  
        /// <param name="msg">消息内容</param>  
        /// <param name="from">发送者</param>  
        /// <param name="to">接受者</param>  
        public bool SendMsg(string msg, string from, string to, int type, string msgid, ref string svrmsgid)
        {
            try
            {
                // Neither cookie is checked for null here. If one is missing, the .Value reads
                // below throw and the outer catch returns false.
                Cookie sid = this.http.GetCookie("wxsid");
                Cookie skey = this.http.GetCookie("wxuin");
                JObject json;
                string content;
                // This overload always sends Scene 0 and URL-decodes the content, so callers pass
                // URL-encoded text. For example, "a%20b" is sent as "a b", and a literal '+'
                // becomes a space.
                WXRequestMsg wxMsg = new WXRequestMsg();
                wxMsg.Scene = 0;
                RequestParam request = new RequestParam();
                request.Version = RandomDeviceID;
                request.Uin = sid.Value;
                request.DeviceID = this.skey;
                request.Sid = skey.Value;
                wxMsg.BaseRequest = request;
                RequestMsg reqmsg = new RequestMsg();
                // The caller's msgid is sent as both ClientMsgId and LocalID.
                reqmsg.ClientMsgId = msgid;
                reqmsg.FromUserName = from;
                reqmsg.LocalID = msgid;
                reqmsg.ToUserName = to;
                reqmsg.Type = type;
                wxMsg.Msg = reqmsg;
                wxMsg.Msg.Content = HttpUtility.UrlDecode(msg);
                string postdata = wxMsg.ToJson(Formatting.None);
                // The sid cookie value goes directly after the "sid=" that GetSendMsgUrl ends
                // with. Only pass_ticket is URL-encoded.
                string url = GetSendMsgUrl() + sid.Value + "&lang=zh_CN&pass_ticket=" + HttpUtility.UrlEncode(this.pass_ticket);
                // A null reply from Post is treated as a failed send.
                if ((content = this.http.Post(url, postdata)) == null)
                {
                    return false;
                }
                else
                {
                    try
                    {

                        // The "as JObject" cast yields null when the reply is valid JSON but not
                        // an object, such as an array, and the null check below turns that into
                        // false.
                        json = JsonConvert.DeserializeObject(content) as JObject;

                    }
                    catch
                    {
                        content = string.Empty;
                        return false;
                    }

                    if (json != null && json["BaseResponse"] != null)
                    {
                        // Ret is compared as text. A BaseResponse without Ret throws on ToString,
                        // and the outer catch returns false.
                        if (json["BaseResponse"]["Ret"].ToString() == "0")
                        {
                            // If the reply lacks MsgID, svrmsgid becomes null but the call still
                            // reports success.
                            svrmsgid = (string)json["MsgID"];
                            return true;
                        }
                        else return false;
                    }
                    else return false;
                }
            }
            catch { return false; }
        }

        /// <summary>
        /// Same flow as the overload above, but the caller chooses Scene, and that choice also
        /// controls decoding.
        /// </summary>
        public bool SendMsg(int scene, string msg, string from, string to, int type, string msgid, ref string svrmsgid)
        {
            try
            {
                Cookie sid = this.http.GetCookie("wxsid");
                Cookie skey = this.http.GetCookie("wxuin");
                string content;
                JObject json;
                string postdata;
                WXRequestMsg wxMsg = new WXRequestMsg();
                wxMsg.Scene = scene;
                RequestParam reqparam = new RequestParam();
                reqparam.Version = RandomDeviceID;
                reqparam.Uin = sid.Value;
                reqparam.DeviceID = this.skey;
                reqparam.Sid = skey.Value;
                wxMsg.BaseRequest = reqparam;
                wxMsg.Msg = new RequestMsg();
                wxMsg.Msg.ClientMsgId = msgid;
                wxMsg.Msg.FromUserName = from;
                wxMsg.Msg.LocalID = msgid;
                wxMsg.Msg.ToUserName = to;
                wxMsg.Msg.Type = type;
                // Content is URL-decoded only for scene 0. With scene 1, "a%20b" is sent
                // unchanged.
                wxMsg.Msg.Content = scene != 0 ? msg : HttpUtility.UrlDecode(msg);
                postdata = wxMsg.ToJson(Newtonsoft.Json.Formatting.None);
                string url = GetSendMsgUrl() + sid.Value + "&lang=zh_CN&pass_ticket=" + HttpUtility.UrlEncode(this.pass_ticket);
                // The URL, the reply parsing and the success rule match the first overload.
                if ((content = this.http.Post(url, postdata)) == null)
                {
                    return false;
                }
                else
                {
                    try
                    {
                        json = JsonConvert.DeserializeObject(content) as JObject;
                    }
                    catch
                    {
                        content = string.Empty;
                        return false;
                    }
                    if (json != null && json["BaseResponse"] != null)
                    {
                        if (json["BaseResponse"]["Ret"].ToString() == "0")
                        {
                            svrmsgid = (string)json["MsgID"];
                            return true;
                        }
                        else return false;
                    }
                    else return false;
                }
            }
            catch
            {
                return false;
            }
        }


        #region 撤回消息
        /// <summary>
        /// 撤回消息
        /// </summary>
        public bool RevokeMsg(string msgid, string svrmsgid, string to)
        {

            string url;

            try
            {
                // A missing cookie throws at the .Value reads below and ends in false.
                Cookie sid = this.http.GetCookie("wxsid");
                Cookie skey = this.http.GetCookie("wxuin");
                string content;
                JObject json;
                // The body is a single string: a BaseRequest JSON fragment followed by form
                // fields. The values are concatenated as they are, with no quoting or encoding,
                // and Uin and Sid sit unquoted in the JSON. svrmsgid is meant to be the value a
                // successful send returned, and msgid is that send's client id.
                string postdata = "BaseRequest={\"Uin\":" + skey.Value + ",\"Sid\":" + sid.Value + ",\"Skey\":" + this.skey + ",\"DeviceID\":\"" + RandomDeviceID + "\"}&SvrMsgId=" + svrmsgid + "&ToUserName=" + to + "&ClientMsgId=" + msgid;
                url = GetRevokeMsgBaseUrl() + "/webwxrevokemsg?pass_ticket=" + HttpUtility.UrlEncode(this.pass_ticket);
                // The reply goes straight to DeserializeObject, so a null reply throws there and
                // the catch returns false.
                content = this.http.PostOneGB(url, postdata, true);
                json = JsonConvert.DeserializeObject(content) as JObject;
                if (json != null && json["BaseResponse"] != null)
                {
                    // Unlike the send methods, this reads nothing beyond Ret, and Ret "0" is the
                    // only success.
                    if (json["BaseResponse"]["Ret"].ToString() == "0")

                        return true;
                    return false;
                }
                else return false;
            }
            catch
            {
                return false;
            }
        }

        #endregion

        /// <summary>  
        /// 发送图片 
        /// </summary>  
        /// <param name="mediaId">从上传接口获取到的media_id</param>  
        /// <param name="from">发送者</param>  
        /// <param name="to">接受者</param>  
        public bool SendMsgImg(string mediaId, string from, string to, string msgid, ref string svrmsgid)
        {
            try
            {
                // The assembled template is passed to string.Format below. It needs placeholders
                // {0} to {8}, and any literal brace in it, including one from RandomDeviceID, must
                // be doubled. Otherwise Format throws and the call returns false.
                string postdata = "MSG_BODY_HEAD" + RandomDeviceID + "IMG_BODY_TAIL";
                // Unlike the text overloads, this method checks for missing cookies explicitly
                // before using them.
                Cookie sid = this.http.GetCookie("wxsid");
                Cookie skey = this.http.GetCookie("wxuin");
                string content;
                JObject json;
                if (sid == null || skey == null)
                    return false;
                // Argument mapping: {0} is wxsid, {1} is wxuin, {2} is mediaId, {3} is the sender,
                // {4} is the receiver, {5} is the fixed type 3, {6} is this.skey, and {7} and {8}
                // both hold msgid.
                postdata = string.Format(postdata, sid.Value, skey.Value, mediaId, from, to, 3, this.skey, msgid, msgid);
                // The image endpoint is called with fun=async and f=json, under the same base path
                // as the other endpoints.
                string url = GetSendMsgImgBaseUrl() + "/webwxsendmsgimg?fun=async&f=json&pass_ticket=" + HttpUtility.UrlEncode(this.pass_ticket);
                if ((content = this.http.Post(url, postdata)) == null)
                {
                    return false;
                }
                else
                {
                    try
                    {
                        json = JsonConvert.DeserializeObject(content) as JObject;
                    }
                    catch
                    {
                        content = string.Empty;
                        return false;
                    }
                    // Success handling matches the text send: Ret "0" returns true and stores
                    // MsgID in svrmsgid.
                    if (json != null && json["BaseResponse"] != null)
                    {
                        if (json["BaseResponse"]["Ret"].ToString() == "0")
                        {
                            svrmsgid = (string)json["MsgID"];
                            return true;
                        }
                        else return false;
                    }
                    else return false;
                }
            }
            catch
            {
                return false;
            }
        }

        /// <summary>  
        /// 发送表情包
        /// </summary>  
        /// <param name="mediaId">从上传接口获取到的media_id</param>  
        /// <param name="from">发送者</param>  
        /// <param name="to">接受者</param>  
        public bool SendEmoticon(string mediaId, string from, string to, string msgid, ref string svrmsgid)
        {
            try
            {
                // This uses the same head as the image body with a different tail, so the brace
                // rules stated for SendMsgImg apply here as well.
                string postdata = "MSG_BODY_HEAD" + RandomDeviceID + "EMOTICON_BODY_TAIL";
                string content;
                Cookie sid = this.http.GetCookie("wxsid");
                Cookie skey = this.http.GetCookie("wxuin");
                JObject json;
                if (sid == null || skey == null)
                    return false;
                // The argument order is the same as in SendMsgImg, with type 47 in place of 3.
                postdata = string.Format(postdata, sid.Value, skey.Value, mediaId, from, to, 47, this.skey, msgid, msgid);
                // The emoticon endpoint is called with fun=sys and f=json.
                string url = GetSendEmoticonBaseUrl() + "/webwxsendemoticon?fun=sys&f=json&pass_ticket=" + HttpUtility.UrlEncode(this.pass_ticket);
                if ((content = this.http.Post(url, postdata)) == null)
                {
                    return false;
                }
                else
                {
                    try
                    {
                        json = JsonConvert.DeserializeObject(content) as JObject;
                    }
                    catch
                    {
                        content = string.Empty;
                        return false;
                    }
                    // A null or non-object reply, or a Ret other than "0", returns false and
                    // leaves svrmsgid unchanged.
                    if (json != null && json["BaseResponse"] != null)
                    {
                        if (json["BaseResponse"]["Ret"].ToString() == "0")
                        {
                            svrmsgid = (string)json["MsgID"];
                            return true;
                        }
                        else return false;
                    }
                    else return false;
                }
            }
            catch
            {
                return false;
            }
        }

        // 各接口地址（主机取自 HttpService.sync_host）
        private string GetSendMsgUrl()
        {
            // The URL ends in "sid=" so that the caller can append the sid cookie value.
            return HttpService.sync_host + "/cgi-bin/mmwebwx-bin/webwxsendmsg?sid=";
        }

        /// <summary>
        /// Returns only the base path. RevokeMsg appends "/webwxrevokemsg" and the query string
        /// itself.
        /// </summary>
        private string GetRevokeMsgBaseUrl()
        {
            return HttpService.sync_host + "/cgi-bin/mmwebwx-bin";
        }

        /// <summary>
        /// Returns the same base path as the revoke URL. SendMsgImg appends its own endpoint name.
        /// </summary>
        private string GetSendMsgImgBaseUrl()
        {
            return HttpService.sync_host + "/cgi-bin/mmwebwx-bin";
        }

        /// <summary>
        /// Returns the same base path again, and SendEmoticon appends "/webwxsendemoticon". Because
        /// sync_host is read on every call, a host change takes effect on the next send.
        /// </summary>
        private string GetSendEmoticonBaseUrl()
        {
            return HttpService.sync_host + "/cgi-bin/mmwebwx-bin";
        }
    }
}
