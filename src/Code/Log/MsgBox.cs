using System.Windows.Forms;

namespace WCClient.Code.Log
{
    /// <summary>
    /// 提示框
    /// </summary>
    public static class MsgBox
    {
        public static void Show(string text)
        {
            MessageBox.Show(text);
        }
    }
}
