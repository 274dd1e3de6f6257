using System.Windows.Forms;

namespace WCClient.Code.Common
{
    /// <summary>
    /// 错误提示框
    /// </summary>
    public static class Dialog
    {
        public static void Error(string text)
        {
            MessageBox.Show(text, string.Empty, MessageBoxButtons.OK, MessageBoxIcon.Error);
        }
    }
}
