namespace WCClient.Code.Common
{
    /// <summary>
    /// AdvHttpHelper 返回结果的类型
    /// </summary>
    public enum ResultType
    {
        /// <summary>
        /// 以文本返回(HttpResult.Html)
        /// </summary>
        String
    }
}
