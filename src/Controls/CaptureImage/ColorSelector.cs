using System;
using System.Drawing;
using System.Windows.Forms;

namespace WCClient.Controls.CaptureImage
{
    /// <summary>
    /// 截图绘制的颜色与大小(图形显示线宽，文字显示字号)
    /// </summary>
    public class ColorSelector : UserControl
    {
        public event EventHandler TextSettingChanged;

        private static readonly Color[] colors = new Color[] { Color.Red, Color.Yellow, Color.Green, Color.Blue, Color.Black, Color.White };
        private static readonly int[] lineWidths = new int[] { 1, 2, 4 };
        private static readonly int[] fontSizes = new int[] { 9, 12, 16, 20 };

        private readonly ComboBox cboSize = new ComboBox();
        private Color selectedColor = Color.Red;

        public ColorSelector()
        {
            this.cboSize.DropDownStyle = ComboBoxStyle.DropDownList;
            this.cboSize.Bounds = new Rectangle(2, 2, 50, 22);
            this.cboSize.SelectedIndexChanged += new EventHandler(this.OnSettingChanged);
            this.Controls.Add(this.cboSize);
            int x = 56;
            foreach (Color color in colors)
            {
                Panel panel = new Panel();
                panel.BackColor = color;
                panel.Bounds = new Rectangle(x, 4, 18, 18);
                panel.Click += new EventHandler(this.OnColorClick);
                this.Controls.Add(panel);
                x += 20;
            }
            this.Size = new Size(x + 2, 28);
            this.ShowLineWidths();
        }

        public Color SelectedColor
        {
            get { return this.selectedColor; }
        }

        /// <summary>
        /// 选中的字号(显示字号时)
        /// </summary>
        public int FontSize
        {
            get { return Convert.ToInt32(this.cboSize.SelectedItem); }
        }

        public void ShowLineWidths()
        {
            this.ShowSizes(lineWidths, 1);
        }

        public void ShowFontSizes()
        {
            this.ShowSizes(fontSizes, 1);
        }

        private void ShowSizes(int[] sizes, int selected)
        {
            this.cboSize.Items.Clear();
            foreach (int size in sizes)
            {
                this.cboSize.Items.Add(size);
            }
            this.cboSize.SelectedIndex = selected;
        }

        private void OnColorClick(object sender, EventArgs e)
        {
            this.selectedColor = ((Panel)sender).BackColor;
            this.OnSettingChanged(sender, e);
        }

        private void OnSettingChanged(object sender, EventArgs e)
        {
            if (this.TextSettingChanged != null)
            {
                this.TextSettingChanged(this, EventArgs.Empty);
            }
        }
    }
}
