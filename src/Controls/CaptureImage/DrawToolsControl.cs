using System;
using System.Drawing;
using System.Windows.Forms;

namespace WCClient.Controls.CaptureImage
{
    /// <summary>
    /// 截图的绘制工具栏：选择绘制工具(再点一次取消)、撤销
    /// </summary>
    public class DrawToolsControl : UserControl
    {
        public event EventHandler DrawStyleChanged;
        public event EventHandler Undo;

        private DrawStyle drawStyle = DrawStyle.None;
        private DrawToolsDockStyle toolsDockStyle = DrawToolsDockStyle.None;

        public DrawToolsControl()
        {
            DrawStyle[] styles = new DrawStyle[] { DrawStyle.Rectangle, DrawStyle.Ellipse, DrawStyle.Arrow, DrawStyle.Line, DrawStyle.Text };
            int x = 0;
            foreach (DrawStyle style in styles)
            {
                Button button = new Button();
                button.Name = style.ToString();
                button.Text = style.ToString();
                button.Tag = style;
                button.Bounds = new Rectangle(x, 0, 70, 26);
                button.Click += new EventHandler(this.OnStyleClick);
                this.Controls.Add(button);
                x += 70;
            }
            Button undo = new Button();
            undo.Name = "Undo";
            undo.Text = "Undo";
            undo.Bounds = new Rectangle(x, 0, 70, 26);
            undo.Click += new EventHandler(this.OnUndoClick);
            this.Controls.Add(undo);
            this.Size = new Size(x + 72, 28);
        }

        public DrawStyle DrawStyle
        {
            get { return this.drawStyle; }
        }

        public DrawToolsDockStyle ToolsDockStyle
        {
            get { return this.toolsDockStyle; }
        }

        public void SetDockStyle(DrawToolsDockStyle dockStyle)
        {
            this.toolsDockStyle = dockStyle;
        }

        public void Reset()
        {
            this.drawStyle = DrawStyle.None;
        }

        private void OnStyleClick(object sender, EventArgs e)
        {
            DrawStyle style = (DrawStyle)((Button)sender).Tag;
            this.drawStyle = (this.drawStyle == style) ? DrawStyle.None : style;
            if (this.DrawStyleChanged != null)
            {
                this.DrawStyleChanged(this, EventArgs.Empty);
            }
        }

        private void OnUndoClick(object sender, EventArgs e)
        {
            if (this.Undo != null)
            {
                this.Undo(this, EventArgs.Empty);
            }
        }
    }
}
