namespace WCClient.Code.Models
{
    /// <summary>
    /// 互动平台账户(取令牌时服务器返回的 dt)
    /// </summary>
    public class IPAccountItem
    {
    }
}
