using System;
using System.Collections.Generic;
using System.ComponentModel;
using System.Drawing;
using System.Windows.Forms;

namespace WCClient.Controls.CaptureImage
{
    /// <summary>
    /// 截图窗体：全屏显示桌面截图，拖动选择区域(可移动、调整大小)，在区域上画图形、文字，
    /// 双击区域完成(DialogResult.OK，截图在 Image)，右键取消
    /// </summary>
    public partial class CaptureImageTool : Form
    {
        private static Font textFont;
        private static string tipText;

        private IContainer components;
        private ToolTip toolTip;
        private TextBox txtInput;
        private ContextMenuStrip contextMenuStrip;
        private ToolStripMenuItem exitToolStripMenuItem;
        private ToolStripMenuItem saveToolStripMenuItem;
        private ToolStripSeparator toolStripSeparator1;
        private ToolStripMenuItem optionsToolStripMenuItem;
        private ToolStripMenuItem copyToolStripMenuItem;
        private ToolStripSeparator toolStripSeparator2;
        private ToolStripMenuItem customToolStripMenuItem;
        private SaveFileDialog sfdMain;
        private ColorSelector colorSelector;
        private DrawToolsControl _drawingZone;

        /// <summary>
        /// 拖动时的原始矩形(可能宽高为负)
        /// </summary>
        private Rectangle selectRectangle;
        /// <summary>
        /// 鼠标按下点(移动选择区域时随鼠标更新)
        /// </summary>
        private Point mouseDownPos;
        /// <summary>
        /// 鼠标当前点/抬起点(画图形的终点)
        /// </summary>
        private Point mouseCurrentPos;
        /// <summary>
        /// 左键按下中
        /// </summary>
        private bool leftButtonDown;
        /// <summary>
        /// 已选好区域
        /// </summary>
        private bool selectedImage;
        /// <summary>
        /// 桌面截图(窗体背景)
        /// </summary>
        private Bitmap desktopImage;
        /// <summary>
        /// 完成时截下的图片
        /// </summary>
        private Bitmap capturedImage;
        private Dictionary<AnchorPointType, Rectangle> _selectHelpRectList = new Dictionary<AnchorPointType, Rectangle>();
        private List<Point> linePoints = new List<Point>();
        private ShapeList _shapeList = new ShapeList();
        private CaptureImageToolColorTable _colorTable = new CaptureImageToolColorTable();

        public CaptureImageTool()
        {
            this.InitializeComponent();
            this.desktopImage = GetDestopImage2();
            this.BackgroundImage = this.desktopImage;
            this.FormBorderStyle = FormBorderStyle.None;
            this.StartPosition = FormStartPosition.Manual;
            this.Bounds = Screen.PrimaryScreen.Bounds;
            this.ShowInTaskbar = false;
            this.TopMost = true;
            this.DoubleBuffered = true;
            this.Cursor = this.SelectCursor;
            this.txtInput.Visible = false;
            this.colorSelector.Visible = false;
            this._drawingZone.Visible = false;
            this._drawingZone.DrawStyleChanged += new EventHandler(this.OnDrawStyleChanged);
            this._drawingZone.Undo += new EventHandler(this.OnUndo);
            this.colorSelector.TextSettingChanged += new EventHandler(this.OnTextSettingChanged);
        }

        /// <summary>
        /// 截下的图片(双击完成后)
        /// </summary>
        public Image Image
        {
            get { return this.capturedImage; }
        }

        private Rectangle SelectImageRect { get; set; }

        private AnchorPointType CursorArcDirection { get; set; }

        private Dictionary<AnchorPointType, Rectangle> SelectHelpRectList
        {
            get { return this._selectHelpRectList; }
        }

        private ShapeList ShapeList
        {
            get { return this._shapeList; }
        }

        private CaptureImageToolColorTable ColorTable
        {
            get { return this._colorTable; }
        }

        private Cursor SelectCursor
        {
            get { return Cursors.Cross; }
        }

        private bool IsImageSelected()
        {
            return this.selectedImage;
        }

        private void SetImageSelected(bool selected)
        {
            this.selectedImage = selected;
        }

        private DrawStyle GetDrawStyle()
        {
            return this._drawingZone.DrawStyle;
        }

        private Color GetSelectedColor()
        {
            return this.colorSelector.SelectedColor;
        }

        private int GetFontSize()
        {
            return this.colorSelector.FontSize;
        }

        /// <summary>
        /// 画线条时经过的点
        /// </summary>
        private List<Point> GetLinePoints()
        {
            return this.linePoints;
        }

        /// <summary>
        /// 区域选好(或移动、调整完)后：建立边角点，显示绘制工具栏
        /// </summary>
        private void FinishSelection()
        {
            this.BuildPointSelectHelpRect();
            this.SetDrawingZoneLocation();
        }

        /// <summary>
        /// 画已画的图形
        /// </summary>
        private void DrawShapes(Graphics g)
        {
            this.ShapeList.Draw(g);
        }

        /// <summary>
        /// 画正在画的图形(按下点到 end)，与 OnMouseUp(Point) 抬起时添加的相同
        /// </summary>
        private void DrawCurrentShape(Graphics g, Point end)
        {
            if (!this.leftButtonDown || !this.SelectImageRect.Contains(this.mouseDownPos))
            {
                return;
            }
            Color color = this.GetSelectedColor();
            Rectangle rect = this.CheckRectangle(UtilsHelper.GetRectangle(this.mouseDownPos.X, this.mouseDownPos.Y, end.X, end.Y));
            switch (this.GetDrawStyle())
            {
                case DrawStyle.Rectangle:
                case DrawStyle.Text:
                    ShapeList.DrawShape(g, DrawStyle.Rectangle, color, rect);
                    break;
                case DrawStyle.Ellipse:
                    ShapeList.DrawShape(g, DrawStyle.Ellipse, color, rect);
                    break;
                case DrawStyle.Arrow:
                    ShapeList.DrawShape(g, DrawStyle.Arrow, color, new Point[] { this.mouseDownPos, end });
                    break;
                case DrawStyle.Line:
                    if (this.GetLinePoints().Count > 1)
                    {
                        ShapeList.DrawShape(g, DrawStyle.Line, color, this.GetLinePoints().ToArray());
                    }
                    break;
            }
        }

        protected override void OnMouseDown(MouseEventArgs e)
        {
            base.OnMouseDown(e);
            if (e.Button != MouseButtons.Left)
            {
                return;
            }
            this.leftButtonDown = true;
            this.mouseDownPos = e.Location;
            this.mouseCurrentPos = e.Location;
            if (!this.IsImageSelected())
            {
                return;
            }
            if (this.GetDrawStyle() != DrawStyle.None)
            {
                // 画图形时光标限制在选择区域内
                if (this.SelectImageRect.Contains(e.Location))
                {
                    this.ClipCursor(false);
                    if (this.GetDrawStyle() == DrawStyle.Line)
                    {
                        this.GetLinePoints().Add(e.Location);
                    }
                }
            }
            else
            {
                this.SetCursor(e.Location);
            }
        }

        protected override void OnMouseMove(MouseEventArgs e)
        {
            base.OnMouseMove(e);
            if (!this.leftButtonDown)
            {
                if (this.IsImageSelected() && this.GetDrawStyle() == DrawStyle.None)
                {
                    this.SetCursor(e.Location);
                }
                return;
            }
            if (!this.IsImageSelected())
            {
                this.SelectImageRect = this.getSelectedRectangle(e.Location);
                this.BuildPointSelectHelpRect();
            }
            else if (this.GetDrawStyle() != DrawStyle.None)
            {
                this.mouseCurrentPos = e.Location;
                if (this.GetDrawStyle() == DrawStyle.Line && this.SelectImageRect.Contains(this.mouseDownPos))
                {
                    this.GetLinePoints().Add(e.Location);
                }
            }
            else if (this.CursorArcDirection != AnchorPointType.None)
            {
                this.MoveCursorDirection(e.Location);
                this.BuildPointSelectHelpRect();
            }
            this.Invalidate();
        }
    }
}
