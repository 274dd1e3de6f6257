namespace WCClient.Code.Models
{
    /// <summary>
    /// 客户标签（服务器同步的 CRM 标签行，本地只按列表传递）
    /// </summary>
    public class CustomTagItem
    {
    }
}
