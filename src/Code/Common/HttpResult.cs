using System.Net;

namespace WCClient.Code.Common
{
    /// <summary>
    /// AdvHttpHelper 的请求结果
    /// </summary>
    public class HttpResult
    {
        /// <summary>
        /// 响应文本
        /// </summary>
        public string Html { get; set; }

        public HttpStatusCode StatusCode { get; set; }
    }
}
