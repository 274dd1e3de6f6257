using System;
using System.Net;

namespace WCClient.Code.WeiXin.Models
{
    /// <summary>
    /// 保存的聊天服务状态（会话票据、接口地址、Cookie）
    /// </summary>
    [Serializable]
    public class WXStateData
    {
        public string _deviceid;
        public string Pass_Ticket;
        public string SKey;
        public string _session_id;
        public string _home_url;
        public string _api_host_url;
        public string _push_url;
        public string _file_url;
        public string _session_id_url;
        public string _qrcode_url;
        public string _login_check_url;
        public CookieContainer CookiesContainer;
        public string username;
        public string nickname;
        public string uin;
    }
}
