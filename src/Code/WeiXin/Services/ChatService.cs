/*
 * Keeps the client-side login session for the WeiXin web service: the endpoint URLs, device id,
 * tickets, session id and the cookies of one shared HttpService instance. The constructor loads
 * the URLs from the resource constants. SaveState and the two RecoverState overloads move that
 * session state to and from a WXStateData object, which is written to an encrypted file or read
 * back from one, so a later run can skip logging in. On a fresh login, InitLogin and then
 * GetQRCode request the home page, fetch a session id, and download the QR image for that id.
 */
using System;
using System.Collections.Generic;
using WCClient.Code.WeiXin.Models;
using System.IO;
using ThoughtWorks.QRCode.Codec;
using System.Drawing.Imaging;
using System.Drawing;
using System.Web;
using System.Data.SQLite;
using System.Data;
using System.Text;
using Newtonsoft.Json;
using WCClient.Code.Common;

namespace WCClient.Code.WeiXin.Services
{
    public partial class ChatService
    {
        /// <summary>
        /// Shared by every request, so its cookie container carries the login session that
        /// SaveState persists and RecoverState replaces.
        /// </summary>
        HttpService http;
        string deviceid;
        string pass_ticket;
        string skey;
        string _home_url;
        string _api_host_url;
        string _session_id;
        string _session_id_url;
        string _file_url;
        string _push_url;
        string _qrcode_url;
        string _login_check_url;
        string sync_key;
        Dictionary<string, string> formatDict;
        string sync_check_key;

        /// <summary>
        /// 初始化聊天服务实例
        /// </summary>
        public ChatService()
        {
            deviceid = string.Empty;
            pass_ticket = "";
            skey = "";
            // Stays null until GetQRCode parses one from the server or RecoverState restores one.
            _session_id = null;
            // Each URL comes from the resource constants, cast to string. A recovered state file
            // may later overwrite these values.
            _home_url = (string)WCClient.Resources.Constants.get("weixin_home_url");
            _api_host_url = (string)WCClient.Resources.Constants.get("weixin_api_host_url");
            _push_url = (string)WCClient.Resources.Constants.get("weixin_push_url");
            _file_url = (string)WCClient.Resources.Constants.get("weixin_file_url");
            _session_id_url = (string)WCClient.Resources.Constants.get("weixin_sessionid_url");
            _qrcode_url = (string)WCClient.Resources.Constants.get("weixin_qrcode_url");
            _login_check_url = (string)WCClient.Resources.Constants.get("weixin_login_check_url");
            sync_key = string.Empty;
            formatDict = new Dictionary<string, string>();
            sync_check_key = string.Empty;
            http = new HttpService();
        }
        /// <summary>
        /// Created lazily and cached: the first read builds it, and later reads return the same
        /// value until deviceid is empty again. NextDouble is in [0,1), so the F15 text starts with
        /// "0" and a separator, and Substring(2, 15) keeps the 15 fraction digits. For example,
        /// 0.123456789012345 gives "e123456789012345".
        /// </summary>
        string RandomDeviceID
        {
            get
            {
                if (string.IsNullOrEmpty(deviceid))
                {
                    deviceid = "e" + new Random().NextDouble().ToString("F15").Substring(2, 15);
                }
                return deviceid;
            }
        }
        /// <summary>
        /// Milliseconds since 1970-01-01 UTC. A moment 1.5 seconds after the epoch gives 1500. It
        /// is appended to the session id URL in GetQRCode.
        /// </summary>
        long Timestamp
        {
            get
            {
                var ts = DateTime.Now.ToUniversalTime() - new DateTime(1970, 1, 1);
                return (long)ts.TotalMilliseconds;
            }
        }

        #region 保存状态/恢复状态
        /// <summary>
        /// 保存当前聊天服务状态
        /// </summary>
        /// <param name="path">文件路径</param>
        /// <param name="username">用户名</param>
        /// <param name="nickname">昵称</param>
        /// <param name="uin">UIN</param>
        /// <returns>如果保存完成返回 true</returns>
        public bool SaveState(string path, string username, string nickname, string uin)
        {
            bool r = false;
            WXStateData data = null;
            try
            {
                // Nothing is written, and any existing file is kept, while the instance's uin is
                // empty.
                if (string.IsNullOrEmpty(this.uin))
                {
                    return r;
                }
                // The old file is deleted before the new one is encrypted. If SaveEncrypted then
                // throws, the exception is logged, the method returns false, and no state file
                // remains.
                if (File.Exists(path)) File.Delete(path);
                data = new WXStateData();
                data._deviceid = this.deviceid;
                data.Pass_Ticket = this.pass_ticket;
                data.SKey = this.skey;
                data._session_id = this._session_id;
                data._home_url = this._home_url;
                data._api_host_url = this._api_host_url;
                data._push_url = this._push_url;
                data._file_url = this._file_url;
                data._session_id_url = this._session_id_url;
                data._qrcode_url = this._qrcode_url;
                data._login_check_url = this._login_check_url;
                // The cookie container is saved with the URLs and tickets because the session
                // depends on both.
                data.CookiesContainer = http.CookiesContainer;
                data.username = username;
                data.nickname = nickname;
                data.uin = uin;
                RSACrypto.SaveEncrypted(path, data);
                r = true;
            }
            catch (Exception ex)
            {
                LogHelper.Log("WDGkc54SyMBNSrFRm2La Failed! \r\n" + ex.ToString());
            }
            return r;
        }
        /// <summary>
        /// 恢复前一个聊天状态到当前聊天服务器
        /// </summary>
        /// <param name="path">文件路径</param>
        /// <returns>如果恢复成功返回 true</returns>
        public bool RecoverState(string path)
        {
            bool r = false;
            try
            {
                if (File.Exists(path))
                {
                    // A missing file, or a null result from decryption, returns false without
                    // touching the current state.
                    var obj = RSACrypto.ReadDecrypted(path);
                    if (obj != null)
                    {
                        // If the decrypted object is not a WXStateData, data is null, the next
                        // line throws, and the catch logs it and returns false. The username,
                        // nickname and uin saved in the file are not copied back here.
                        var data = obj as WXStateData;
                        this.deviceid = data._deviceid;
                        this.pass_ticket = data.Pass_Ticket;
                        this.skey = data.SKey;
                        this._session_id = data._session_id;
                        this._home_url = data._home_url;
                        this._api_host_url = data._api_host_url;
                        this._push_url = data._push_url;
                        this._file_url = data._file_url;
                        this._session_id_url = data._session_id_url;
                        this._qrcode_url = data._qrcode_url;
                        this._login_check_url = data._login_check_url;
                        http.CookiesContainer = data.CookiesContainer;
                        r = true;
                    }
                }
            }
            catch (Exception ex)
            {
                LogHelper.Log("IpBMx6MJVfiFXXcm8Djc Failed! \r\n" + ex.ToString());
            }
            return r;
        }
        /// <summary>
        /// 恢复前一个聊天状态到当前聊天服务器
        /// </summary>
        /// <param name="data">状态数据</param>
        /// <returns>如果复原聊天状态成功返回 true</returns>
        public bool RecoverState(WXStateData data)
        {
            bool r = false;
            try
            {
                // A null argument returns false and leaves every field unchanged.
                if (data != null)
                {
                    this.deviceid = data._deviceid;
                    this.pass_ticket = data.Pass_Ticket;
                    this.skey = data.SKey;
                    this._session_id = data._session_id;
                    this._home_url = data._home_url;
                    this._api_host_url = data._api_host_url;
                    this._push_url = data._push_url;
                    this._file_url = data._file_url;
                    this._session_id_url = data._session_id_url;
                    this._qrcode_url = data._qrcode_url;
                    this._login_check_url = data._login_check_url;
                    http.CookiesContainer = data.CookiesContainer;
                    r = true;
                }
            }
            catch (Exception ex)
            {
                LogHelper.Log("IpBMx6MJVfiFXXcm8Djc Failed! \r\n" + ex.ToString());
            }
            return r;
        }
        #endregion

        #region 初始化
        /// <summary>
        /// 初始化以登录到微信
        /// </summary>
        public void InitLogin()
        {
            // Issues a GET to the home URL through the shared http instance and ignores the
            // returned value.
            http.GetResponse(this._home_url);
        }
        #endregion

        #region 获取二维码
        /// <summary>
        /// 获取微信登录二维码
        /// </summary>
        /// <returns>二维码图像</returns>
        public Image GetQRCode()
        {
            string url = null;
            byte[] imageBytes = null;
            string respString = null;
            Image r = null;
            try
            {
                // Requests the home URL taken from the constants, not the _home_url field, so a
                // recovered URL is not used for this call.
                http.GetHTTPString((string)WCClient.Resources.Constants.get("weixin_home_url"));
                url = this._session_id_url + Timestamp.ToString();
                imageBytes = (byte[])http.GetResponse(url);
                if (imageBytes == null)
                {
                    r = null;
                }
                else
                {
                    respString = Encoding.UTF8.GetString(imageBytes);
                    // Takes the text between the first and second double quote. A response of x =
                    // "abc"; splits into "x = ", "abc", ";", so the session id is "abc". A
                    // response with no quote makes index 1 out of range, which the catch turns
                    // into a null image.
                    this._session_id = respString.Split(new string[] { "\"" }, StringSplitOptions.None)[1];
                    imageBytes = (byte[])http.GetResponse(this._qrcode_url + _session_id);
                    // The MemoryStream is left open because GDI+ requires the stream behind
                    // Image.FromStream to stay open while the image is used.
                    r = Image.FromStream(new MemoryStream(imageBytes));
                }
            }
            catch (Exception ex)
            {
                // Any failure in the sequence, such as a network, parse or image error, is logged
                // and the method returns null.
                LogHelper.Log("bpDKzInoVb11r5OhOLSu Failed! \r\n" + ex.ToString());
                r = null;
            }
            return r;
        }
        #endregion
    }
}
