namespace WCClient.Code.Common
{
    /// <summary>
    /// 搜索引擎（none 为不限）
    /// </summary>
    public enum SearchEngine
    {
        none,
        baidu,
        google,
        so360,
        sogou,
        sm,
        soso,
        bing,
        yahoo,
        youdao,
        woso,
        haosou,
        toutiao,
        easou
    }
}
