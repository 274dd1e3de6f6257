namespace WCClient.Code.Common
{
    /// <summary>
    /// AdvHttpHelper 提交数据的类型
    /// </summary>
    public enum PostDataType
    {
        /// <summary>
        /// 提交文本(HttpItem.Postdata)
        /// </summary>
        String
    }
}
