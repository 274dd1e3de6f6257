namespace WCClient.Code.Models
{
    /// <summary>
    /// 字典类别（按名称作缓存键）
    /// </summary>
    public enum EnumDictionaryType
    {
        message
    }
}
