namespace WCClient.Code.Net
{
    /// <summary>
    /// 通用接口的地址与方法名(frmMain.CommonApi.cs 的邀请、离线消息、批量结束会话)：地址后接账号编号，再接 "&amp;t=" 时间戳
    /// </summary>
    public static class APIServerURLConfig
    {
        public const string APPAPI_CommonAPI_URL = "/api/common?accountid=";

        public const string APPAPI_CommonAPI_Method_BatchInviteToChat = "BatchInviteToChat";

        public const string APPAPI_CommonAPI_Method_OfflineSendMessage = "OfflineSendMessage";

        public const string APPAPI_CommonAPI_Method_BatchExitChat = "BatchExitChat";
    }
}
