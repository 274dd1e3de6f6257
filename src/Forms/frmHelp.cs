namespace WCClient.Forms
{
    /// <summary>
    /// 主窗口菜单打开的窗口
    /// </summary>
    public class frmHelp : frmMenuWindow
    {
    }
}
