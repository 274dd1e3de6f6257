namespace WCClient.Controls.CaptureImage
{
    /// <summary>
    /// 截图上的绘制工具(也是已画图形的种类)
    /// </summary>
    public enum DrawStyle
    {
        None = 0,
        Rectangle,
        Ellipse,
        Arrow,
        Line,
        Text
    }
}
