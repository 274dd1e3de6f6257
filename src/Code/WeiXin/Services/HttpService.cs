using System;
using System.Collections.Generic;
using System.IO;
using System.Net;
using System.Text;

namespace WCClient.Code.WeiXin.Services
{
    /// <summary>
    /// 微信网页接口的HTTP访问（保存会话Cookie）
    /// </summary>
    public class HttpService
    {
        /// <summary>
        /// 微信网页接口的主机地址；所有由它拼出的接口地址都从这里取主机部分
        /// </summary>
        public static string sync_host = "https://wx.qq.com";

        /// <summary>
        /// 微信网页接口的文件上传主机地址
        /// </summary>
        public static string fileup_host = "https://file.wx.qq.com";

        /// <summary>
        /// 微信网页扫码登录的主机地址
        /// </summary>
        public static string login_host = "https://login.wx.qq.com";

        /// <summary>
        /// 微信网页消息检查的主机地址
        /// </summary>
        public static string push_host = "https://webpush.wx.qq.com";

        /// <summary>
        /// 各主机是否由设置指定(UseHost)：指定时扫码登录后不再换成按跳转地址选出的地区主机(ChatService.LoginCheck)
        /// </summary>
        public static bool HostSet { get; private set; }

        /// <summary>
        /// 程序目录下设置文件的 WeiXinHost 不为空时，微信网页平台的各主机都是它
        /// </summary>
        static HttpService()
        {
            string host = WCClient.Properties.Settings.Default.WeiXinHost;
            if (!string.IsNullOrEmpty(host))
            {
                UseHost(host);
            }
        }

        /// <summary>
        /// 微信网页平台的各主机(接口、文件上传、扫码登录、消息检查)都用同一地址
        /// </summary>
        public static void UseHost(string host)
        {
            sync_host = fileup_host = login_host = push_host = host.Trim().TrimEnd('/');
            HostSet = true;
        }

        public static string icon_url
        {
            get { return sync_host + "/cgi-bin/mmwebwx-bin/webwxgeticon"; }
        }

        public static string headimg_url
        {
            get { return sync_host + "/cgi-bin/mmwebwx-bin/webwxgetheadimg"; }
        }

        private Dictionary<string, Cookie> _cookies = new Dictionary<string, Cookie>();

        // 表单上传的字段和文件，发送后清空
        private List<KeyValuePair<string, string>> _fields = new List<KeyValuePair<string, string>>();
        private string _fileField;
        private string _fileName;
        private byte[] _fileData;

        public CookieContainer CookiesContainer { get; set; }

        public HttpService()
        {
            CookiesContainer = new CookieContainer();
        }

        /// <summary>
        /// 按名称取得会话Cookie，没有时返回null
        /// </summary>
        public Cookie GetCookie(string name)
        {
            lock (_cookies)
            {
                Cookie cookie;
                if (_cookies.TryGetValue(name, out cookie))
                {
                    return cookie;
                }
            }
            return null;
        }

        /// <summary>
        /// 把已收到的Cookie放回Cookie容器
        /// </summary>
        public void StoreCookies()
        {
            lock (_cookies)
            {
                foreach (Cookie cookie in _cookies.Values)
                {
                    CookiesContainer.Add(cookie);
                }
            }
        }

        /// <summary>
        /// 丢掉已过期的Cookie
        /// </summary>
        public void ReFreshCookie()
        {
            lock (_cookies)
            {
                List<string> expired = new List<string>();
                foreach (KeyValuePair<string, Cookie> pair in _cookies)
                {
                    if (pair.Value.Expired)
                    {
                        expired.Add(pair.Key);
                    }
                }
                foreach (string name in expired)
                {
                    _cookies.Remove(name);
                }
            }
        }

        public object GetResponse(string url)
        {
            return GetBytes(url);
        }

        public string GetHTTPString(string url)
        {
            return Encoding.UTF8.GetString(GetBytes(url));
        }

        public byte[] GetBytes(string url)
        {
            return Request(url, null, null, 0);
        }

        public string SendGetRequest(string url)
        {
            return Encoding.UTF8.GetString(Request(url, null, null, 0));
        }

        public object SendGETRequest(string url)
        {
            return Request(url, null, null, 0);
        }

        public object SendGETRequest(string url, int timeout)
        {
            return Encoding.UTF8.GetString(Request(url, null, null, timeout));
        }

        /// <summary>
        /// 下载到文件；给出长度时，收到的字节数不足即失败
        /// </summary>
        public bool SendVideoRequest(string url, int length, string filename)
        {
            byte[] data = Request(url, null, null, 0);
            if (length > 0 && data.Length < length)
            {
                return false;
            }
            File.WriteAllBytes(filename, data);
            return true;
        }

        public string SendPostRequest(string url, string body)
        {
            return Encoding.UTF8.GetString(Request(url, Encoding.UTF8.GetBytes(body), "application/x-www-form-urlencoded", 0));
        }

        public string SendJsonPostRequest(string url, string body)
        {
            return Encoding.UTF8.GetString(Request(url, Encoding.UTF8.GetBytes(body), "application/json;charset=UTF-8", 0));
        }

        public string Post(string url, string data)
        {
            return Encoding.UTF8.GetString(Request(url, Encoding.UTF8.GetBytes(data), "application/json;charset=UTF-8", 0));
        }

        public string PostOneGB(string url, string data, bool form)
        {
            return Encoding.UTF8.GetString(Request(url, Encoding.UTF8.GetBytes(data), form ? "application/x-www-form-urlencoded" : "application/json;charset=UTF-8", 0));
        }

        public void SetFieldValue(string name, string value)
        {
            _fields.Add(new KeyValuePair<string, string>(name, value));
        }

        /// <summary>
        /// 设置要上传的文件，文件不存在时返回false
        /// </summary>
        public bool SetFieldFile(string name, string path)
        {
            if (!File.Exists(path))
            {
                return false;
            }
            return SetFieldFile(name, Path.GetFileName(path), File.ReadAllBytes(path));
        }

        public bool SetFieldFile(string name, string fileName, byte[] data)
        {
            if (data == null)
            {
                return false;
            }
            _fileField = name;
            _fileName = fileName;
            _fileData = data;
            return true;
        }

        /// <summary>
        /// 以 multipart/form-data 发送已设置的字段和文件
        /// </summary>
        public string HttpPostForm(string url)
        {
            string boundary = "----WebKitFormBoundary" + DateTime.Now.Ticks.ToString("x");
            using (MemoryStream ms = new MemoryStream())
            {
                foreach (KeyValuePair<string, string> field in _fields)
                {
                    byte[] part = Encoding.UTF8.GetBytes("--" + boundary + "\r\nContent-Disposition: form-data; name=\"" + field.Key + "\"\r\n\r\n" + field.Value + "\r\n");
                    ms.Write(part, 0, part.Length);
                }
                if (_fileData != null)
                {
                    byte[] head = Encoding.UTF8.GetBytes("--" + boundary + "\r\nContent-Disposition: form-data; name=\"" + _fileField + "\"; filename=\"" + _fileName + "\"\r\nContent-Type: application/octet-stream\r\n\r\n");
                    ms.Write(head, 0, head.Length);
                    ms.Write(_fileData, 0, _fileData.Length);
                    ms.Write(Encoding.UTF8.GetBytes("\r\n"), 0, 2);
                }
                byte[] tail = Encoding.UTF8.GetBytes("--" + boundary + "--\r\n");
                ms.Write(tail, 0, tail.Length);
                _fields.Clear();
                _fileField = null;
                _fileName = null;
                _fileData = null;
                return Encoding.UTF8.GetString(Request(url, ms.ToArray(), "multipart/form-data; boundary=" + boundary, 0));
            }
        }

        public string HttpPostBytes(string url, string body)
        {
            return Encoding.UTF8.GetString(Request(url, Encoding.UTF8.GetBytes(body), "application/json;charset=UTF-8", 0));
        }

        private byte[] Request(string url, byte[] body, string contentType, int timeout)
        {
            HttpWebRequest request = (HttpWebRequest)WebRequest.Create(url);
            request.CookieContainer = CookiesContainer;
            if (timeout > 0)
            {
                request.Timeout = timeout;
            }
            if (body != null)
            {
                request.Method = "POST";
                request.ContentType = contentType;
                request.ContentLength = body.Length;
                using (Stream stream = request.GetRequestStream())
                {
                    stream.Write(body, 0, body.Length);
                }
            }
            using (HttpWebResponse response = (HttpWebResponse)request.GetResponse())
            using (Stream stream = response.GetResponseStream())
            using (MemoryStream ms = new MemoryStream())
            {
                lock (_cookies)
                {
                    foreach (Cookie cookie in response.Cookies)
                    {
                        _cookies[cookie.Name] = cookie;
                    }
                }
                stream.CopyTo(ms);
                return ms.ToArray();
            }
        }
    }
}
