using System.Collections.Generic;
using System.Drawing;
using System.Drawing.Drawing2D;

namespace WCClient.Controls.CaptureImage
{
    /// <summary>
    /// 截图上已画的图形，按画的顺序保存，撤销时去掉最后一个
    /// </summary>
    public class ShapeList
    {
        private class Shape
        {
            public DrawStyle Kind;
            public Color Color;
            public object Data;
        }

        private readonly List<Shape> shapes = new List<Shape>();

        public int Count
        {
            get { return shapes.Count; }
        }

        /// <summary>
        /// 矩形、椭圆的数据是 Rectangle，箭头、线条是 Point[]，文字是 TextShape
        /// </summary>
        public void AddShape(DrawStyle kind, Color color, object data)
        {
            shapes.Add(new Shape { Kind = kind, Color = color, Data = data });
        }

        public void Pop()
        {
            shapes.RemoveAt(shapes.Count - 1);
        }

        public void Clear()
        {
            shapes.Clear();
        }

        public void Draw(Graphics g)
        {
            foreach (Shape shape in shapes)
            {
                DrawShape(g, shape.Kind, shape.Color, shape.Data);
            }
        }

        public static void DrawShape(Graphics g, DrawStyle kind, Color color, object data)
        {
            using (Pen pen = new Pen(color, 2f))
            {
                switch (kind)
                {
                    case DrawStyle.Rectangle:
                        g.DrawRectangle(pen, (Rectangle)data);
                        break;
                    case DrawStyle.Ellipse:
                        g.DrawEllipse(pen, (Rectangle)data);
                        break;
                    case DrawStyle.Arrow:
                        pen.EndCap = LineCap.ArrowAnchor;
                        Point[] arrow = (Point[])data;
                        g.DrawLine(pen, arrow[0], arrow[1]);
                        break;
                    case DrawStyle.Line:
                        g.DrawLines(pen, (Point[])data);
                        break;
                    case DrawStyle.Text:
                        TextShape text = (TextShape)data;
                        using (SolidBrush brush = new SolidBrush(color))
                        {
                            g.DrawString(text.Text, text.Font, brush, text.Rectangle);
                        }
                        break;
                }
            }
        }
    }
}
