using System;
using System.Collections.Generic;
using System.IO;
using System.Net;
using System.Text;
using System.Web;
using WCClient.Code.Common;

namespace WCClient.Code
{
    /// <summary>
    /// HTTP请求：AddPostKey/AddPostFile 加入的字段随下一次 GetUrl 以 POST 发送(发送后清空)，没有字段时为 GET。
    /// PostMode 1:表单编码(application/x-www-form-urlencoded) 2:多部分表单(multipart/form-data)。
    /// 出错时 Error 为 true，ErrorMsg 为错误信息，GetUrl 返回空字符串
    /// </summary>
    public class HttpHelper
    {
        private const string MultiPartBoundary = "-----------------------------7cf2a327f01ae";

        private MemoryStream postStream;
        private Dictionary<string, string> headers = new Dictionary<string, string>();
        private CookieContainer cookies;

        /// <summary>
        /// 1:表单编码 2:多部分表单
        /// </summary>
        public int PostMode = 1;
        /// <summary>
        /// 超时时间(秒)
        /// </summary>
        public int Timeout = 30;
        public bool KeepAlive = false;
        /// <summary>
        /// 在同一个对象的多次请求之间保留Cookie
        /// </summary>
        public bool HandleCookies = false;
        public bool Error = false;
        public string ErrorMsg = string.Empty;
        /// <summary>
        /// 最近一次响应的头信息
        /// </summary>
        public string HTTPHeader = string.Empty;
        public HttpWebRequest WebRequest;
        public HttpWebResponse WebResponse;

        public void AddPostKey(string key, string value)
        {
            if (value == null)
            {
                value = string.Empty;
            }
            if (PostMode == 2)
            {
                Write("--" + MultiPartBoundary + "\r\nContent-Disposition: form-data; name=\"" + key + "\"\r\n\r\n" + value + "\r\n");
            }
            else
            {
                if (postStream != null && postStream.Length > 0)
                {
                    Write("&");
                }
                Write(HttpUtility.UrlEncode(key) + "=" + HttpUtility.UrlEncode(value));
            }
        }

        /// <summary>
        /// 加入文件(多部分表单)，文件不能读取时返回false
        /// </summary>
        public bool AddPostFile(string key, string fileName)
        {
            try
            {
                return AddPostFile(key, File.ReadAllBytes(fileName), fileName);
            }
            catch (Exception ex)
            {
                ErrorMsg = ex.Message;
                return false;
            }
        }

        public bool AddPostFile(string key, byte[] data, string fileName)
        {
            if (data == null)
            {
                ErrorMsg = "no file data";
                return false;
            }
            AddPostFileChunk(key, Path.GetFileName(fileName), data);
            return true;
        }

        /// <summary>
        /// 加入文件的一段数据(多部分表单)
        /// </summary>
        public void AddPostFileChunk(string key, string fileName, byte[] data)
        {
            Write("--" + MultiPartBoundary + "\r\nContent-Disposition: form-data; name=\"" + key + "\"; filename=\"" + fileName + "\"\r\nContent-Type: application/octet-stream\r\n\r\n");
            postStream.Write(data, 0, data.Length);
            Write("\r\n");
        }

        /// <summary>
        /// 请求地址，返回响应文本(按响应的字符集解码，默认UTF-8)
        /// </summary>
        public string GetUrl(string url)
        {
            try
            {
                using (StreamReader reader = GetUrlStream(url))
                {
                    if (reader == null)
                    {
                        return string.Empty;
                    }
                    return reader.ReadToEnd();
                }
            }
            catch (Exception ex)
            {
                Error = true;
                ErrorMsg = ex.Message;
                return string.Empty;
            }
        }

        /// <summary>
        /// 请求地址，返回读取响应的 StreamReader(按响应的字符集解码，默认UTF-8)，出错时返回null
        /// </summary>
        public StreamReader GetUrlStream(string url)
        {
            Stream stream = GetResponseStream(url);
            if (stream == null)
            {
                return null;
            }
            Encoding encoding = Encoding.UTF8;
            string contentType = WebResponse.ContentType ?? string.Empty;
            int index = contentType.IndexOf("charset=", StringComparison.OrdinalIgnoreCase);
            if (index != -1)
            {
                try
                {
                    encoding = Encoding.GetEncoding(contentType.Substring(index + 8).Trim(' ', '"', ';'));
                }
                catch (ArgumentException)
                {
                }
            }
            return new StreamReader(stream, encoding);
        }

        private Stream GetResponseStream(string url)
        {
            Error = false;
            ErrorMsg = string.Empty;
            try
            {
                WebRequest = (HttpWebRequest)System.Net.WebRequest.Create(url);
                WebRequest.Timeout = Timeout * 1000;
                WebRequest.ReadWriteTimeout = Timeout * 1000;
                WebRequest.KeepAlive = KeepAlive;
                WebRequest.UserAgent = "WCClient";
                foreach (KeyValuePair<string, string> kvp in headers)
                {
                    // Headers that HttpWebRequest keeps as properties are set through them.
                    switch (kvp.Key.ToLower())
                    {
                        case "connection":
                            WebRequest.KeepAlive = kvp.Value.IndexOf("keep-alive", StringComparison.OrdinalIgnoreCase) != -1;
                            break;
                        case "accept":
                            WebRequest.Accept = kvp.Value;
                            break;
                        case "user-agent":
                            WebRequest.UserAgent = kvp.Value;
                            break;
                        case "referer":
                            WebRequest.Referer = kvp.Value;
                            break;
                        default:
                            WebRequest.Headers[kvp.Key] = kvp.Value;
                            break;
                    }
                }
                if (HandleCookies)
                {
                    if (cookies == null)
                    {
                        cookies = new CookieContainer();
                    }
                    WebRequest.CookieContainer = cookies;
                }
                if (postStream != null)
                {
                    if (PostMode == 2)
                    {
                        Write("--" + MultiPartBoundary + "--\r\n");
                        WebRequest.ContentType = "multipart/form-data; boundary=" + MultiPartBoundary;
                    }
                    else
                    {
                        WebRequest.ContentType = "application/x-www-form-urlencoded";
                    }
                    WebRequest.Method = "POST";
                    byte[] data = postStream.ToArray();
                    postStream = null;
                    WebRequest.ContentLength = data.Length;
                    using (Stream rs = WebRequest.GetRequestStream())
                    {
                        rs.Write(data, 0, data.Length);
                    }
                }
                WebResponse = (HttpWebResponse)WebRequest.GetResponse();
                HTTPHeader = WebResponse.Headers.ToString();
                return WebResponse.GetResponseStream();
            }
            catch (Exception ex)
            {
                postStream = null;
                Error = true;
                ErrorMsg = ex.Message;
                return null;
            }
        }

        private void Write(string text)
        {
            if (postStream == null)
            {
                postStream = new MemoryStream();
            }
            byte[] data = Encoding.UTF8.GetBytes(text);
            postStream.Write(data, 0, data.Length);
        }
    }
}
