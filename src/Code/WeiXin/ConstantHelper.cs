namespace WCClient.Code.WeiXin
{
    /// <summary>
    /// 微信联系人列表用的常量
    /// </summary>
    public static class ConstantHelper
    {
        /// <summary>
        /// "最近"分组的名称
        /// </summary>
        public const string RecentCategory = "RecentCategory";
    }
}
