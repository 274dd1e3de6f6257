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
        private static Font tIlVCUB664;
        private static string PBHV1LIYtS;

        private IContainer a4lVpwcgrp;
        private ToolTip dNRV7xKbL5;
        private TextBox txtXY;
        private ContextMenuStrip ExMVskk7p9;
        private ToolStripMenuItem INMVaxveWB;
        private ToolStripMenuItem vamVcSUqp7;
        private ToolStripSeparator YotVIngX7X;
        private ToolStripMenuItem h4bVzO2Brt;
        private ToolStripMenuItem RNaDossGJr;
        private ToolStripSeparator luvDmenZK5;
        private ToolStripMenuItem UyrD9rS5BP;
        private SaveFileDialog HPQVufyNTA;
        private ColorSelector KAVVPq3XVk;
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
        private Point kZTVF9EvUW;
        /// <summary>
        /// 左键按下中
        /// </summary>
        private bool VECVixcWlQ;
        /// <summary>
        /// 已选好区域
        /// </summary>
        private bool selectedImage;
        /// <summary>
        /// 桌面截图(窗体背景)
        /// </summary>
        private Bitmap LVtVtsPOKc;
        /// <summary>
        /// 完成时截下的图片
        /// </summary>
        private Bitmap r8YVN2GQy8;
        private Dictionary<AnchorPointType, Rectangle> B8LVyZDQm8 = new Dictionary<AnchorPointType, Rectangle>();
        private List<Point> BDvVWdgv5Y = new List<Point>();
        private ShapeList lGmVLN1wec = new ShapeList();
        private CaptureImageToolColorTable esxVdXawYF = new CaptureImageToolColorTable();

        public CaptureImageTool()
        {
            this.InitializeComponent();
            this.LVtVtsPOKc = GetDestopImage2();
            this.BackgroundImage = this.LVtVtsPOKc;
            this.FormBorderStyle = FormBorderStyle.None;
            this.StartPosition = FormStartPosition.Manual;
            this.Bounds = Screen.PrimaryScreen.Bounds;
            this.ShowInTaskbar = false;
            this.TopMost = true;
            this.DoubleBuffered = true;
            this.Cursor = this.SelectCursor;
            this.txtXY.Visible = false;
            this.KAVVPq3XVk.Visible = false;
            this._drawingZone.Visible = false;
            this._drawingZone.DrawStyleChanged += new EventHandler(this.OnDrawStyleChanged);
            this._drawingZone.Undo += new EventHandler(this.OnUndo);
            this.KAVVPq3XVk.TextSettingChanged += new EventHandler(this.OnTextSettingChanged);
        }

        /// <summary>
        /// 截下的图片(双击完成后)
        /// </summary>
        public Image Image
        {
            get { return this.r8YVN2GQy8; }
        }

        private Rectangle SelectImageRect { get; set; }

        private AnchorPointType CursorArcDirection { get; set; }

        private Dictionary<AnchorPointType, Rectangle> SelectHelpRectList
        {
            get { return this.B8LVyZDQm8; }
        }

        private ShapeList ShapeList
        {
            get { return this.lGmVLN1wec; }
        }

        private CaptureImageToolColorTable ColorTable
        {
            get { return this.esxVdXawYF; }
        }

        private Cursor SelectCursor
        {
            get { return Cursors.Cross; }
        }

        private bool sYaVSLC7xQ()
        {
            return this.selectedImage;
        }

        private void QgcVMdEFOU(bool selected)
        {
            this.selectedImage = selected;
        }

        private DrawStyle QuyVG5Vf5A()
        {
            return this._drawingZone.DrawStyle;
        }

        private Color qvCVDa6bey()
        {
            return this.KAVVPq3XVk.SelectedColor;
        }

        private int dExV56Rh8T()
        {
            return this.KAVVPq3XVk.FontSize;
        }

        /// <summary>
        /// 画线条时经过的点
        /// </summary>
        private List<Point> ouCVKoe2y0()
        {
            return this.BDvVWdgv5Y;
        }

        /// <summary>
        /// 区域选好(或移动、调整完)后：建立边角点，显示绘制工具栏
        /// </summary>
        private void dpMVkNQihw()
        {
            this.BuildPointSelectHelpRect();
            this.SetDrawingZoneLocation();
        }

        /// <summary>
        /// 画已画的图形
        /// </summary>
        private void dQtGRvED1t(Graphics g)
        {
            this.ShapeList.Draw(g);
        }

        /// <summary>
        /// 画正在画的图形(按下点到 end)，与 OnMouseUp(Point) 抬起时添加的相同
        /// </summary>
        private void ib7Gev06ih(Graphics g, Point end)
        {
            if (!this.VECVixcWlQ || !this.SelectImageRect.Contains(this.mouseDownPos))
            {
                return;
            }
            Color color = this.qvCVDa6bey();
            Rectangle rect = this.CheckRectangle(UtilsHelper.GetRectangle(this.mouseDownPos.X, this.mouseDownPos.Y, end.X, end.Y));
            switch (this.QuyVG5Vf5A())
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
                    if (this.ouCVKoe2y0().Count > 1)
                    {
                        ShapeList.DrawShape(g, DrawStyle.Line, color, this.ouCVKoe2y0().ToArray());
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
            this.VECVixcWlQ = true;
            this.mouseDownPos = e.Location;
            this.kZTVF9EvUW = e.Location;
            if (!this.sYaVSLC7xQ())
            {
                return;
            }
            if (this.QuyVG5Vf5A() != DrawStyle.None)
            {
                // 画图形时光标限制在选择区域内
                if (this.SelectImageRect.Contains(e.Location))
                {
                    this.ClipCursor(false);
                    if (this.QuyVG5Vf5A() == DrawStyle.Line)
                    {
                        this.ouCVKoe2y0().Add(e.Location);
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
            if (!this.VECVixcWlQ)
            {
                if (this.sYaVSLC7xQ() && this.QuyVG5Vf5A() == DrawStyle.None)
                {
                    this.SetCursor(e.Location);
                }
                return;
            }
            if (!this.sYaVSLC7xQ())
            {
                this.SelectImageRect = this.getSelectedRectangle(e.Location);
                this.BuildPointSelectHelpRect();
            }
            else if (this.QuyVG5Vf5A() != DrawStyle.None)
            {
                this.kZTVF9EvUW = e.Location;
                if (this.QuyVG5Vf5A() == DrawStyle.Line && this.SelectImageRect.Contains(this.mouseDownPos))
                {
                    this.ouCVKoe2y0().Add(e.Location);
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
