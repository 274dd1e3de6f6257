namespace WCClient.Code.Models
{
    /// <summary>
    /// 字典类别（设置缓存中字典项的 kind）
    /// </summary>
    public enum DictionaryType
    {
        Source,
        WorkOrderType,
        Phrases1,
        Phrases2
    }
}
