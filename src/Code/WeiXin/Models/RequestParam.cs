namespace WCClient.Code.WeiXin.Models
{
    /// <summary>
    /// 请求的基本参数
    /// </summary>
    public class RequestParam
    {
        public string Uin;
        public string Sid;
        public string DeviceID;
        public string Version;
    }
}
