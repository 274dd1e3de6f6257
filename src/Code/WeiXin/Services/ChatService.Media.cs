/*
 * Sends file messages and uploads files to the chat server's web API, using the session cookies
 * wxsid, wxuin and webwx_data_ticket together with the skey, pass_ticket and RandomDeviceID held
 * by the service. Upload requests are built by setting form fields on the shared http object,
 * attaching the file, and posting to webwxuploadmedia_url. The result is returned as parsed JSON.
 * SendMediaMsg then posts an app message of type 6 that names the file, its length and its
 * attachment id. Any failure is reported as false or null, never as an exception.
 */
using System;
using WCClient.Code.WeiXin.Models;
using System.Net;
using System.IO;
using System.Web;
using WCClient.Code.Common;
using Newtonsoft.Json.Linq;

namespace WCClient.Code.WeiXin.Services
{
    public partial class ChatService
    {
        /// <summary>
        /// Returns true only when the server answers with BaseResponse.Ret equal to "0". In that
        /// case svrmsgid receives the server's MsgID; on any other outcome the caller's svrmsgid is
        /// left as it was.
        /// </summary>
        public bool SendMediaMsg(WXMsg msg, ref string svrmsgid)
        {
            try
            {
                // Without both session cookies there is no Uin or Sid for BaseRequest, so the
                // method returns before building the body.
                var sidCookie = this.http.GetCookie("wxsid");
                var uinCookie = this.http.GetCookie("wxuin");
                if (sidCookie == null || uinCookie == null)
                {
                    return false;
                }

                // The body is assembled by plain concatenation. msg.content is escaped for XML and
                // then for JSON; from and to go into the JSON exactly as given. LocalID is sent
                // both as LocalID and as ClientMsgId.
                var body = "{\"BaseRequest\":{\"Uin\":" + uinCookie.Value
                    + ",\"Sid\":\"" + sidCookie.Value
                    + "\",\"Skey\":\"" + this.skey
                    + "\",\"DeviceID\":\"" + RandomDeviceID
                    + "\"},\"Msg\":{\"Type\":6,\"Content\":\"<appmsg appid='YOUR_APP_ID' sdkver=''><title>" + HttpUtility.JavaScriptStringEncode(System.Security.SecurityElement.Escape(msg.content))
                    + "</title><des></des><action></action><type>6</type><content></content><url></url><lowurl></lowurl><appattach><totallen>" + msg.length
                    + "</totallen><attachid>" + msg.MsgId
                    + "</attachid><fileext>" + HttpUtility.JavaScriptStringEncode(System.Security.SecurityElement.Escape(Path.GetExtension(msg.content).Replace(".", "")))
                    + "</fileext></appattach><extinfo></extinfo></appmsg>\",\"FromUserName\":\"" + msg.from
                    + "\",\"ToUserName\":\"" + msg.to
                    + "\",\"LocalID\":\"" + msg.LocalID
                    + "\",\"ClientMsgId\":\"" + msg.LocalID
                    + "\"},\"Scene\":0}";
                // The host comes from GetSendAppMsgBaseUrl. pass_ticket is URL-encoded because it
                // travels in the query string.
                var url = GetSendAppMsgBaseUrl() + "/webwxsendappmsg?fun=async&f=json&pass_ticket=" + HttpUtility.UrlEncode(this.pass_ticket);

                string resp = this.http.HttpPostBytes(url, body);
                // A reply that parses to an array or a plain value becomes null here and is
                // rejected below. Text that is not JSON throws and ends in the catch.
                var jsonResult = JValue.Parse(resp) as JObject;

                if (jsonResult == null)
                {
                    return false;
                }
                if (jsonResult["BaseResponse"] == null)
                {
                    return false;
                }
                // Ret is compared as text, so a numeric 0 and a string "0" both pass. A missing
                // Ret makes ToString throw, and the catch turns that into false.
                if (jsonResult["BaseResponse"]["Ret"].ToString() != "0")
                {
                    return false;
                }
                svrmsgid = jsonResult["MsgID"].ToString();
                return true;
            }
            catch (Exception ex)
            {
                // Every exception in building, posting or reading becomes false, with no detail
                // kept.
                return false;
            }
        }
        /// <summary>
        /// Uploads the whole file in a single multipart post. Returns the parsed reply, or null
        /// when cookies are missing, the file can't be attached, or anything throws.
        /// </summary>
        public JObject UploadMedia(string filename)
        {
            try
            {
                var ticketCookie = this.http.GetCookie("webwx_data_ticket");
                var sidCookie = this.http.GetCookie("wxsid");
                var uinCookie = this.http.GetCookie("wxuin");
                if (ticketCookie == null || sidCookie == null || uinCookie == null)
                {
                    return null;
                }

                // Doubled braces become literal JSON braces under string.Format. Uin ({2}) and
                // ClientMediaId ({3}) are unquoted, so they must be numeric text.
                var requestFormat = "{{\"UploadType\":2,\"BaseRequest\":{{\"Uin\":{2},\"Sid\":\"{0}\",\"Skey\":\"{1}\",\"DeviceID\":\"" + RandomDeviceID
                    + "\"}},\"ClientMediaId\":{3},\"TotalLen\":{4},\"StartPos\":{5},\"DataLen\":{6},\"MediaType\":4}}";
                FileInfo fileInfo = new FileInfo(filename);

                #region uploadmediarequest
                // Argument order matches the placeholders: sid, skey, uin, client media id, total
                // length, start position "0", then data length equal to the full length.
                var uploadmediarequest = string.Format(requestFormat,
                    sidCookie.Value,
                    this.skey,
                    uinCookie.Value,
                    GetClientMediaId(),
                    fileInfo.Length.ToString(),
                    "0",
                    fileInfo.Length.ToString());
                #endregion

                this.http.SetFieldValue("message", "");
                // The id suffix is the current second, 0–59, so two uploads in the same second
                // share an id.
                this.http.SetFieldValue("id", "WU_FILE_" + DateTime.Now.Second.ToString());
                this.http.SetFieldValue("name", fileInfo.Name);
                this.http.SetFieldValue("type", FileHelper.GetMimeType(filename));
                this.http.SetFieldValue("size", fileInfo.Length.ToString());
                this.http.SetFieldValue("mediatype", GetMediaType(fileInfo.Extension));
                this.http.SetFieldValue("uploadmediarequest", uploadmediarequest);
                this.http.SetFieldValue("webwx_data_ticket", ticketCookie.Value);
                this.http.SetFieldValue("pass_ticket", HttpUtility.UrlEncode(this.pass_ticket));

                // The file is attached only after all the text fields are set on the shared http
                // object, and the post follows directly.
                if (!this.http.SetFieldFile("filename", filename))
                {
                    return null;
                }
                string resp = this.http.HttpPostForm(webwxuploadmedia_url);
                return JValue.Parse(resp) as JObject;
            }
            catch (Exception ex)
            {
                return null;
            }
        }
        /// <summary>
        /// Variant that also sends sender, receiver and the file's MD5. Files over chunkSize are
        /// split and posted chunk by chunk.
        /// </summary>
        public JObject UploadMedia(string filename, string from, string to)
        {
            try
            {
                var ticketCookie = this.http.GetCookie("webwx_data_ticket");
                var sidCookie = this.http.GetCookie("wxsid");
                var uinCookie = this.http.GetCookie("wxuin");
                if (ticketCookie == null || sidCookie == null || uinCookie == null)
                {
                    return null;
                }

                FileInfo fileInfo = new FileInfo(filename);
                // The whole file is read into memory to hash it, even when it will then be sent in
                // chunks.
                string fileMd5 = FileHelper.GetMd5(File.ReadAllBytes(filename));
                var requestFormat = "{{\"UploadType\":2,\"BaseRequest\":{{\"Uin\":{2},\"Sid\":\"{0}\",\"Skey\":\"{1}\",\"DeviceID\":\"" + RandomDeviceID
                    + "\"}},\"ClientMediaId\":{3},\"TotalLen\":{4},\"StartPos\":{5},\"DataLen\":{6},\"MediaType\":4,\"FromUserName\":\"" + from
                    + "\",\"ToUserName\":\"" + to
                    + "\",\"FileMd5\":\"" + fileMd5
                    + "\"}}";
                var uploadmediarequest = string.Format(requestFormat,
                    sidCookie.Value,
                    this.skey,
                    uinCookie.Value,
                    GetClientMediaId(),
                    fileInfo.Length.ToString(),
                    "0",
                    fileInfo.Length.ToString());

                string resp = string.Empty;
                // 524288 bytes is 512 KiB. Because the test is <=, a file of exactly 524288 bytes
                // still goes in one post.
                int chunkSize = 524288;
                if (fileInfo.Length <= chunkSize)
                {
                    this.http.SetFieldValue("message", "");
                    this.http.SetFieldValue("id", "WU_FILE_" + DateTime.Now.Second.ToString());
                    this.http.SetFieldValue("name", fileInfo.Name);
                    this.http.SetFieldValue("type", FileHelper.GetMimeType(filename));
                    this.http.SetFieldValue("size", fileInfo.Length.ToString());
                    this.http.SetFieldValue("mediatype", GetMediaType(fileInfo.Extension));
                    this.http.SetFieldValue("uploadmediarequest", uploadmediarequest);
                    this.http.SetFieldValue("webwx_data_ticket", ticketCookie.Value);
                    this.http.SetFieldValue("pass_ticket", HttpUtility.UrlEncode(this.pass_ticket));

                    #region post
                    if (!this.http.SetFieldFile("filename", filename))
                    {
                        return null;
                    }
                    resp = this.http.HttpPostForm(webwxuploadmedia_url);
                    #endregion
                }
                else
                {
                    // Each pass sets every field again, plus chunks and chunk, and sends one slice
                    // read by FileHelper.ReadChunk. The same uploadmediarequest, with StartPos 0
                    // and the full length, goes with every chunk.
                    int chunks = FileHelper.GetChunkCount(filename, chunkSize);
                    for (var i = 0; i < chunks; i++)
                    {
                        this.http.SetFieldValue("message", "");
                        this.http.SetFieldValue("id", "WU_FILE_" + DateTime.Now.Second.ToString());
                        this.http.SetFieldValue("name", fileInfo.Name);
                        this.http.SetFieldValue("type", FileHelper.GetMimeType(filename));
                        this.http.SetFieldValue("size", fileInfo.Length.ToString());
                        this.http.SetFieldValue("mediatype", GetMediaType(fileInfo.Extension));
                        this.http.SetFieldValue("uploadmediarequest", uploadmediarequest);
                        this.http.SetFieldValue("webwx_data_ticket", ticketCookie.Value);
                        this.http.SetFieldValue("pass_ticket", HttpUtility.UrlEncode(this.pass_ticket));
                        this.http.SetFieldValue("chunks", chunks.ToString());
                        this.http.SetFieldValue("chunk", i.ToString());

                        // The chunk overload takes the display name and the slice's bytes rather
                        // than a path. If any chunk fails to attach, the upload stops with null.
                        if (!this.http.SetFieldFile("filename", fileInfo.Name, FileHelper.ReadChunk(filename, chunkSize, i)))
                        {
                            return null;
                        }
                        // resp is overwritten on each pass, so only the reply to the last chunk is
                        // parsed and returned.
                        resp = this.http.HttpPostForm(webwxuploadmedia_url);
                    }
                }
                return JValue.Parse(resp) as JObject;
            }
            catch (Exception ex)
            {
                return null;
            }
        }
        /// <summary>
        /// Despite the variable name, the result is a coarse media type for the form field: any
        /// listed image extension yields "image/jpeg", and every other extension yields
        /// "application/octet-stream".
        /// </summary>
        private string GetMediaType(string extension)
        {
            var mimetype = "";
            string[] imageExtensions = { "jpg", "png", "bmp", "gif" };
            // The leading dot is trimmed, so ".png" matches "png". A null extension becomes "" and
            // matches nothing. The match is case-sensitive, so ".JPG" and ".jpeg" fall to
            // octet-stream.
            bool isImage = Array.IndexOf(imageExtensions, (extension ?? string.Empty).TrimStart('.')) > -1;
            if (isImage)
            {
                mimetype = "image/jpeg";
            }
            else
            {
                mimetype = "application/octet-stream";
            }

            return mimetype;
        }

        // 发送文件消息的接口地址（主机取自 HttpService.sync_host）
        private string GetSendAppMsgBaseUrl()
        {
            // No trailing slash is returned; SendMediaMsg appends "/webwxsendappmsg" itself.
            return HttpService.sync_host + "/cgi-bin/mmwebwx-bin";
        }

        // 上传文件的客户端编号（毫秒时间戳）
        private string GetClientMediaId()
        {
            // The value goes unquoted into ClientMediaId in the upload JSON, so it must remain
            // plain digits.
            return Timestamp.ToString();
        }
    }
}
