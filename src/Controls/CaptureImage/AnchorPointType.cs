namespace WCClient.Controls.CaptureImage
{
    /// <summary>
    /// 选择区域的边角点(调整大小的方向)，Move 为整体移动
    /// </summary>
    public enum AnchorPointType
    {
        None = 0,
        LeftTop,
        RightTop,
        LeftButton,
        RightButton,
        MiddleTop,
        MiddleButton,
        LeftMiddle,
        RightMiddle,
        Move
    }
}
