using System;
using System.Drawing;
using System.Windows.Forms;
using WCClient.Code;

namespace WCClient.Controls.CaptureImage
{
    public partial class CaptureImageTool : Form
    {
        static CaptureImageTool()
        {
            tIlVCUB664 = new Font("微软雅黑", 12f, FontStyle.Bold, GraphicsUnit.Point, (byte)0);
            PBHV1LIYtS = "按 Alt 选择窗口";
        }

        private void InputTextLocation()
        {
            int x = 0, y = 0;
            Rectangle rc = this._drawingZone.Bounds;

            DrawToolsDockStyle style = this._drawingZone.ToolsDockStyle;
            // Top and BottomUp both place the selector above the tool bar, with a 2-pixel gap.
            if (style == DrawToolsDockStyle.Top || style == DrawToolsDockStyle.BottomUp)
            {
                x = rc.X;
                y = rc.Y - this.KAVVPq3XVk.Height - 2;
            }
            else if (style == DrawToolsDockStyle.Bottom)
            {
                x = rc.X;
                y = rc.Bottom + 2;
            }
            // Any other dock style leaves the selector at the form's origin.
            this.KAVVPq3XVk.Location = new Point(x, y);
            this.KAVVPq3XVk.Visible = true;
        }

        private void HideColorSelector()
        {
            // Skips the repaint when the selector is already hidden.
            if (!this.KAVVPq3XVk.Visible)
            {
                return;
            }
            this.KAVVPq3XVk.Visible = false;
            this.KAVVPq3XVk.Invalidate();
        }

        private void SetInputPos()
        {
            Rectangle rect = SelectImageRect;
            if (!rect.Contains(mouseDownPos))
            {
                return;
            }
            Rectangle bounds = CheckRectangle(UtilsHelper.GetRectangle(mouseDownPos.X, mouseDownPos.Y, kZTVF9EvUW.X, kZTVF9EvUW.Y));
            // Shrinks the box by one pixel on each side, so a 100×40 area at (10,10) becomes 98×38
            // at (11,11).
            bounds.Inflate(-1, -1);
            this.txtXY.Bounds = bounds;
            this.txtXY.Text = "";
            this.txtXY.ForeColor = qvCVDa6bey();
            this.txtXY.Font = new Font(this.txtXY.Font.FontFamily, (float)dExV56Rh8T());
            this.txtXY.Visible = true;
            this.txtXY.Focus();
        }

        private void HideInput()
        {
            this.txtXY.Visible = false;
            this.txtXY.Text = string.Empty;
        }

        private void OnMouseUp(Point end)
        {
            Color color;
            Rectangle rect;
            Point[] pointArray;
            TextShape item;
            DrawStyle style;

            rect = SelectImageRect;
            // Releases are ignored when the press point lies outside the area from SelectImageRect.
            if (!rect.Contains(mouseDownPos))
            {
                return;
            }
            color = qvCVDa6bey();
            style = QuyVG5Vf5A();
            switch (style)
            {
                case DrawStyle.Text:
                    // Shows the text box before the shape is added. The shape starts with empty
                    // text and the form's own Font.
                    this.SetInputPos();
                    rect = CheckRectangle(UtilsHelper.GetRectangle(mouseDownPos.X, mouseDownPos.Y, end.X, end.Y));
                    item = new TextShape(string.Empty, this.Font, rect);
                    ShapeList.AddShape(DrawStyle.Text, color, item);
                    return;

                case DrawStyle.Line:
                    // A line needs at least two collected points. With fewer, nothing is added and
                    // the points are kept for the next release.
                    if (ouCVKoe2y0().Count < 2)
                    {
                        return;
                    }
                    ShapeList.AddShape(DrawStyle.Line, color, ouCVKoe2y0().ToArray());
                    // Clearing after adding makes the next line start from an empty point list.
                    ouCVKoe2y0().Clear();
                    return;

                case DrawStyle.Ellipse:
                    ShapeList.AddShape(DrawStyle.Ellipse, color, (object)CheckRectangle(UtilsHelper.GetRectangle(mouseDownPos.X, mouseDownPos.Y, end.X, end.Y)));
                    return;

                case DrawStyle.Rectangle:
                    ShapeList.AddShape(DrawStyle.Rectangle, color, (object)CheckRectangle(UtilsHelper.GetRectangle(mouseDownPos.X, mouseDownPos.Y, end.X, end.Y)));
                    return;

                case DrawStyle.Arrow:
                    // The arrow runs from the press point to the release point.
                    pointArray = new Point[] { mouseDownPos, end };
                    ShapeList.AddShape(DrawStyle.Arrow, color, pointArray);
                    return;

                default:
                    return;
            }
        }

        private void ClipCursor(bool fullScreen)
        {
            Rectangle rect;
            // True confines the cursor to the whole client area. False confines it to the area
            // from SelectImageRect.
            if (fullScreen)
            {
                rect = base.ClientRectangle;
            }
            else
            {
                rect = SelectImageRect;
            }
            Code.Common.WinAPI.RECT clip = new Code.Common.WinAPI.RECT(rect);
            Code.Common.WinAPI.ClipCursor(ref clip);
        }

        private void CaptureImageTool_Load(object sender, EventArgs e)
        {
        }

        private void InitializeComponent()
        {
            this.a4lVpwcgrp = new System.ComponentModel.Container();
            System.ComponentModel.ComponentResourceManager resources = new System.ComponentModel.ComponentResourceManager(typeof(CaptureImageTool));
            this.dNRV7xKbL5 = new ToolTip(this.a4lVpwcgrp);
            this.txtXY = new TextBox();
            this.ExMVskk7p9 = new ContextMenuStrip(this.a4lVpwcgrp);
            this.INMVaxveWB = new ToolStripMenuItem();
            this.vamVcSUqp7 = new ToolStripMenuItem();
            this.YotVIngX7X = new ToolStripSeparator();
            this.h4bVzO2Brt = new ToolStripMenuItem();
            this.RNaDossGJr = new ToolStripMenuItem();
            this.luvDmenZK5 = new ToolStripSeparator();
            this.UyrD9rS5BP = new ToolStripMenuItem();
            this.HPQVufyNTA = new SaveFileDialog();
            this.KAVVPq3XVk = new ColorSelector();
            this._drawingZone = new DrawToolsControl();
            this.ExMVskk7p9.SuspendLayout();
            base.SuspendLayout();
            this.txtXY.BorderStyle = BorderStyle.None;
            resources.ApplyResources(this.txtXY, "txtInput");
            this.txtXY.Name = "txtInput";
            this.ExMVskk7p9.ImageScalingSize = new Size(20, 20);
            this.ExMVskk7p9.Items.AddRange(new ToolStripItem[] { this.INMVaxveWB, this.vamVcSUqp7, this.YotVIngX7X, this.h4bVzO2Brt, this.RNaDossGJr, this.luvDmenZK5, this.UyrD9rS5BP });
            this.ExMVskk7p9.Name = "contextMenuStrip1";
            resources.ApplyResources(this.ExMVskk7p9, "contextMenuStrip1");
            resources.ApplyResources(this.INMVaxveWB, "退出ToolStripMenuItem");
            this.INMVaxveWB.Name = "退出ToolStripMenuItem";
            this.vamVcSUqp7.Name = "保存ToolStripMenuItem";
            resources.ApplyResources(this.vamVcSUqp7, "保存ToolStripMenuItem");
            this.YotVIngX7X.Name = "toolStripSeparator1";
            resources.ApplyResources(this.YotVIngX7X, "toolStripSeparator1");
            resources.ApplyResources(this.h4bVzO2Brt, "选项ToolStripMenuItem");
            this.h4bVzO2Brt.Name = "选项ToolStripMenuItem";
            resources.ApplyResources(this.RNaDossGJr, "复制ToolStripMenuItem");
            this.RNaDossGJr.Name = "复制ToolStripMenuItem";
            this.luvDmenZK5.Name = "toolStripSeparator2";
            resources.ApplyResources(this.luvDmenZK5, "toolStripSeparator2");
            resources.ApplyResources(this.UyrD9rS5BP, "自定义ToolStripMenuItem");
            this.UyrD9rS5BP.Name = "自定义ToolStripMenuItem";
            this.HPQVufyNTA.DefaultExt = "png";
            resources.ApplyResources(this.HPQVufyNTA, "sfdMain");
            this.KAVVPq3XVk.BorderStyle = BorderStyle.FixedSingle;
            resources.ApplyResources(this.KAVVPq3XVk, "csColorSelector");
            this.KAVVPq3XVk.Name = "csColorSelector";
            this._drawingZone.BorderStyle = BorderStyle.FixedSingle;
            resources.ApplyResources(this._drawingZone, "dtcTools");
            this._drawingZone.TabStop = false;
            this._drawingZone.Name = "dtcTools";
            base.AutoScaleMode = AutoScaleMode.None;
            resources.ApplyResources(this, "$this");
            base.Controls.Add(this.txtXY);
            base.Controls.Add(this.KAVVPq3XVk);
            base.Controls.Add(this._drawingZone);
            base.Name = "CaptureImageTool";
            base.Load += new EventHandler(this.CaptureImageTool_Load);
            this.ExMVskk7p9.ResumeLayout(false);
            base.ResumeLayout(false);
            base.PerformLayout();
        }

        protected override void Dispose(bool disposing)
        {
            // The container owns the tooltip and context menu, so disposing it releases both.
            if (disposing && (this.a4lVpwcgrp != null))
            {
                this.a4lVpwcgrp.Dispose();
            }
            base.Dispose(disposing);
        }
    }
}
