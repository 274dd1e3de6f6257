namespace WCClient.Code.WeiXin
{
    /// <summary>
    /// 同步数据成功
    /// </summary>
    public delegate void OnTelsaRenSynchDataSuccessHandler(object sender, TelsaRenSynchDataSuccessEventArgs e);
}
