namespace WCClient.Code.Models
{
    /// <summary>
    /// 设置的语言（none 为不分语言）
    /// </summary>
    public enum EnumLng
    {
        none
    }
}
