namespace eGKGIohuK8adWFBgua2
{
    /// <summary>
    /// 隐藏字符串表的替身：按编号返回中性标记("s"+编号)，不含原文，也不解码
    /// </summary>
    internal static class FOQOSLhbqvC0NQ6NWND
    {
        public static string U9fJSWxMdrP(int id)
        {
            return "s" + id;
        }
    }
}
