using System.Drawing;

namespace WCClient.Controls.CaptureImage
{
    /// <summary>
    /// 截图上的文字
    /// </summary>
    public class TextShape
    {
        public string Text;
        public Font Font;
        public Rectangle Rectangle;

        public TextShape(string text, Font font, Rectangle rect)
        {
            this.Text = text;
            this.Font = font;
            this.Rectangle = rect;
        }
    }
}
