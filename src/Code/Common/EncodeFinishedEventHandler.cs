namespace WCClient.Code.Common
{
    /// <summary>
    /// 转码完成事件
    /// </summary>
    public delegate void EncodeFinishedEventHandler(object sender, EncodeFinishedEventArgs e);
}
