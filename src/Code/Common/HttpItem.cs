using System.Net;
using System.Text;

namespace WCClient.Code.Common
{
    /// <summary>
    /// AdvHttpHelper 的请求参数
    /// </summary>
    public class HttpItem
    {
        public string URL { get; set; }
        public string Method { get; set; } = "GET";
        public string Accept { get; set; }
        public string ContentType { get; set; }
        /// <summary>
        /// 响应文本的编码，为null时用UTF-8
        /// </summary>
        public Encoding Encoding { get; set; }
        public WebHeaderCollection Header { get; set; }
        public PostDataType PostDataType { get; set; }
        /// <summary>
        /// 提交的文本
        /// </summary>
        public string Postdata { get; set; }
        /// <summary>
        /// 提交文本的编码，为null时用UTF-8
        /// </summary>
        public Encoding PostEncoding { get; set; }
        /// <summary>
        /// 超时时间(毫秒)
        /// </summary>
        public int Timeout { get; set; } = 100000;
        public int ReadWriteTimeout { get; set; } = 30000;
        /// <summary>
        /// 是否跟随重定向
        /// </summary>
        public bool Allowautoredirect { get; set; }
        public bool Expect100Continue { get; set; } = true;
        public ResultType ResultType { get; set; }
    }
}
