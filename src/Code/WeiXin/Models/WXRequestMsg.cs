using Newtonsoft.Json;

namespace WCClient.Code.WeiXin.Models
{
    /// <summary>
    /// 发送消息请求
    /// </summary>
    public class WXRequestMsg
    {
        public RequestParam BaseRequest;
        public RequestMsg Msg;
        public int Scene;

        public string ToJson(Formatting formatting)
        {
            return JsonConvert.SerializeObject(this, formatting);
        }
    }
}
