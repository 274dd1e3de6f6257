namespace WCClient.Code.WeiXin
{
    /// <summary>
    /// 离线（同步出错后关闭）
    /// </summary>
    public delegate void OnTelsaRenWXOfflineHandler(string error);
}
