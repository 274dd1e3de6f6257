namespace WCClient.Code.WeiXin
{
    /// <summary>
    /// 同步数据出错
    /// </summary>
    public delegate void OnTelsaRenSynchDataErrorHandler(object sender, TelsaRenSynchDataErrorEventArgs e);
}
