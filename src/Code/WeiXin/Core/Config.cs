namespace WCClient.Code.WeiXin.Core
{
    /// <summary>
    /// 微信联系人设置
    /// </summary>
    internal sealed class Config
    {
        public static readonly Config Default = new Config();

        /// <summary>
        /// 群聊用户名的前缀
        /// </summary>
        public string RoomUserName
        {
            get { return "@@"; }
        }
    }
}
