namespace WCClient.Code.JSObjects
{
    /// <summary>
    /// 页面回调的结果 Json
    /// </summary>
    public static class ResultJson
    {
        /// <summary>
        /// 失败结果(页面按 success 区分成败，同接口的返回)
        /// </summary>
        public static string Fail()
        {
            return "{\"success\":false}";
        }
    }
}
