using System.Drawing;

namespace WCClient.Controls.CaptureImage
{
    /// <summary>
    /// 截图窗体的颜色：选择区域填充、边框、边角点
    /// </summary>
    public class CaptureImageToolColorTable
    {
        public Color FillColor
        {
            get { return Color.FromArgb(0, 174, 255); }
        }

        public Color BorderColor
        {
            get { return Color.FromArgb(0, 174, 255); }
        }

        public Color GripColor
        {
            get { return Color.FromArgb(0, 174, 255); }
        }
    }
}
