using System.Collections.Generic;
using Chromium.WebBrowser;
using Newtonsoft.Json.Linq;
using WCClient.Code.Common;

namespace WCClient.Code.JSObjects
{
    public partial class JsInterTurntableObject : JSObject
    {
        /// <summary>
        /// 请求互动平台接口(经窗体的 Inter_Token_HttpRequest)，出错返回 "-1"
        /// </summary>
        /// <param name="api">接口名</param>
        /// <param name="dic">参数</param>
        /// <param name="file">上传文件</param>
        private string DoHttpRequest(string api, Dictionary<string, string> dic, string file)
        {
            string s = this.frm.Inter_Token_HttpRequest(api, api, JObject.FromObject(dic), file);
            // 无令牌时为空，网络或附件错误时为 "-3"/"-32"
            if (string.IsNullOrEmpty(s) || s.StartsWith("-")) return "-1";
            return s;
        }

        private void LogError(string msg)
        {
            LogHelper.Log(msg);
        }
    }
}
