namespace WCClient.Controls.CaptureImage
{
    /// <summary>
    /// 绘制工具栏相对选择区域的位置：下方、上方、区域内底部
    /// </summary>
    public enum DrawToolsDockStyle
    {
        None = 0,
        Top,
        Bottom,
        BottomUp
    }
}
