using System.Drawing;

namespace WCClient.Controls.CaptureImage
{
    public static class UtilsHelper
    {
        /// <summary>
        /// 两点(按下点、当前点)构成的矩形，不做规范化：向左/上拖动时宽高为负，由 CheckRectangle 规范化
        /// </summary>
        public static Rectangle GetRectangle(int x1, int y1, int x2, int y2)
        {
            return new Rectangle(x1, y1, x2 - x1, y2 - y1);
        }
    }
}
