/*
 * Handles the drawing stage of a screen capture form: it sets up the shared tip font and text,
 * places the color selector next to the drawing tool strip, positions the text input box, and
 * turns a mouse release into a shape in ShapeList based on the selected draw style. Mouse handling
 * depends on mouseDownPos, mouseCurrentPos and SelectImageRect, which are set elsewhere in the
 * class. The cursor can be confined through the native ClipCursor call. Child controls are built
 * from the form's resources, and the component container is disposed with the form.
 */
using System;
using System.Drawing;
using System.Windows.Forms;
using WCClient.Code;

namespace WCClient.Controls.CaptureImage
{
    public partial class CaptureImageTool : Form
    {
        /// <summary>
        /// Runs once before the type is first used, so every instance shares textFont and tipText.
        /// </summary>
        static CaptureImageTool()
        {
            textFont = new Font("微软雅黑", 12f, FontStyle.Bold, GraphicsUnit.Point, (byte)0);
            tipText = "按 Alt 选择窗口";
        }

        private void InputTextLocation()
        {
            int x = 0, y = 0;
            Rectangle rc = this._drawingZone.Bounds;

            DrawToolsDockStyle style = this._drawingZone.ToolsDockStyle;
            // Top and BottomUp both place the selector 2 pixels above the tool strip: with bounds
            // Y 300 and a selector height of 30, y becomes 268. Any other style leaves x and y at
            // 0.
            if (style == DrawToolsDockStyle.Top || style == DrawToolsDockStyle.BottomUp)
            {
                x = rc.X;
                y = rc.Y - this.colorSelector.Height - 2;
            }
            else if (style == DrawToolsDockStyle.Bottom)
            {
                x = rc.X;
                y = rc.Bottom + 2;
            }
            this.colorSelector.Location = new Point(x, y);
            this.colorSelector.Visible = true;
        }

        private void HideColorSelector()
        {
            // Returning early avoids a needless repaint when the selector is already hidden.
            if (!this.colorSelector.Visible)
            {
                return;
            }
            this.colorSelector.Visible = false;
            this.colorSelector.Invalidate();
        }

        private void SetInputPos()
        {
            if (!SelectImageRect.Contains(mouseDownPos))
            {
                return;
            }
            Rectangle bounds = CheckRectangle(UtilsHelper.GetRectangle(mouseDownPos.X, mouseDownPos.Y, mouseCurrentPos.X, mouseCurrentPos.Y));
            // Shrinks the box by one pixel on each side, so a 100x40 drag at (10,10) gives 98x38
            // at (11,11) and the borderless box sits inside the frame.
            bounds.Inflate(-1, -1);
            this.txtInput.Bounds = bounds;
            this.txtInput.Text = "";
            this.txtInput.ForeColor = GetSelectedColor();
            this.txtInput.Font = new Font(this.txtInput.Font.FontFamily, (float)GetFontSize());
            this.txtInput.Visible = true;
            this.txtInput.Focus();
        }

        private void HideInput()
        {
            this.txtInput.Visible = false;
            this.txtInput.Text = string.Empty;
        }

        private void OnMouseUp(Point end)
        {
            Color color;
            Rectangle rect;

            rect = SelectImageRect;
            // Releases are ignored when the press point lies outside the area from SelectImageRect.
            if (!rect.Contains(mouseDownPos))
            {
                return;
            }
            color = GetSelectedColor();
            switch (GetDrawStyle())
            {
                case DrawStyle.Text:
                    this.SetInputPos();
                    // The stored rectangle uses the release point, while the input box uses
                    // mouseCurrentPos.
                    rect = CheckRectangle(UtilsHelper.GetRectangle(mouseDownPos.X, mouseDownPos.Y, end.X, end.Y));
                    ShapeList.AddShape(DrawStyle.Text, color, new TextShape(string.Empty, this.Font, rect));
                    return;

                case DrawStyle.Line:
                    // A line needs at least two collected points. The array is taken before the
                    // shared point list is cleared, so the next line starts empty.
                    if (GetLinePoints().Count < 2)
                    {
                        return;
                    }
                    ShapeList.AddShape(DrawStyle.Line, color, GetLinePoints().ToArray());
                    GetLinePoints().Clear();
                    return;

                case DrawStyle.Ellipse:
                    ShapeList.AddShape(DrawStyle.Ellipse, color, CheckRectangle(UtilsHelper.GetRectangle(mouseDownPos.X, mouseDownPos.Y, end.X, end.Y)));
                    return;

                case DrawStyle.Rectangle:
                    ShapeList.AddShape(DrawStyle.Rectangle, color, CheckRectangle(UtilsHelper.GetRectangle(mouseDownPos.X, mouseDownPos.Y, end.X, end.Y)));
                    return;

                case DrawStyle.Arrow:
                    // Arrows keep their raw endpoints and skip CheckRectangle.
                    ShapeList.AddShape(DrawStyle.Arrow, color, new Point[] { mouseDownPos, end });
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
            // The rectangle is converted to the native RECT type and passed by reference to
            // ClipCursor.
            Code.Common.WinAPI.RECT clip = new Code.Common.WinAPI.RECT(rect);
            Code.Common.WinAPI.ClipCursor(ref clip);
        }

        private void CaptureImageTool_Load(object sender, EventArgs e)
        {
        }

        private void InitializeComponent()
        {
            this.components = new System.ComponentModel.Container();
            System.ComponentModel.ComponentResourceManager resources = new System.ComponentModel.ComponentResourceManager(typeof(CaptureImageTool));
            this.toolTip = new ToolTip(this.components);
            this.txtInput = new TextBox();
            this.contextMenuStrip = new ContextMenuStrip(this.components);
            this.exitToolStripMenuItem = new ToolStripMenuItem();
            this.saveToolStripMenuItem = new ToolStripMenuItem();
            this.toolStripSeparator1 = new ToolStripSeparator();
            this.optionsToolStripMenuItem = new ToolStripMenuItem();
            this.copyToolStripMenuItem = new ToolStripMenuItem();
            this.toolStripSeparator2 = new ToolStripSeparator();
            this.customToolStripMenuItem = new ToolStripMenuItem();
            this.sfdMain = new SaveFileDialog();
            this.colorSelector = new ColorSelector();
            this._drawingZone = new DrawToolsControl();
            this.contextMenuStrip.SuspendLayout();
            base.SuspendLayout();
            this.txtInput.BorderStyle = BorderStyle.None;
            resources.ApplyResources(this.txtInput, "txtInput");
            this.txtInput.Name = "txtInput";
            this.contextMenuStrip.ImageScalingSize = new Size(20, 20);
            this.contextMenuStrip.Items.AddRange(new ToolStripItem[] { this.exitToolStripMenuItem, this.saveToolStripMenuItem, this.toolStripSeparator1, this.optionsToolStripMenuItem, this.copyToolStripMenuItem, this.toolStripSeparator2, this.customToolStripMenuItem });
            this.contextMenuStrip.Name = "contextMenuStrip1";
            resources.ApplyResources(this.contextMenuStrip, "contextMenuStrip1");
            resources.ApplyResources(this.exitToolStripMenuItem, "退出ToolStripMenuItem");
            this.exitToolStripMenuItem.Name = "退出ToolStripMenuItem";
            this.saveToolStripMenuItem.Name = "保存ToolStripMenuItem";
            resources.ApplyResources(this.saveToolStripMenuItem, "保存ToolStripMenuItem");
            this.toolStripSeparator1.Name = "toolStripSeparator1";
            resources.ApplyResources(this.toolStripSeparator1, "toolStripSeparator1");
            resources.ApplyResources(this.optionsToolStripMenuItem, "选项ToolStripMenuItem");
            this.optionsToolStripMenuItem.Name = "选项ToolStripMenuItem";
            resources.ApplyResources(this.copyToolStripMenuItem, "复制ToolStripMenuItem");
            this.copyToolStripMenuItem.Name = "复制ToolStripMenuItem";
            this.toolStripSeparator2.Name = "toolStripSeparator2";
            resources.ApplyResources(this.toolStripSeparator2, "toolStripSeparator2");
            resources.ApplyResources(this.customToolStripMenuItem, "自定义ToolStripMenuItem");
            this.customToolStripMenuItem.Name = "自定义ToolStripMenuItem";
            this.sfdMain.DefaultExt = "png";
            resources.ApplyResources(this.sfdMain, "sfdMain");
            this.colorSelector.BorderStyle = BorderStyle.FixedSingle;
            resources.ApplyResources(this.colorSelector, "csColorSelector");
            this.colorSelector.Name = "csColorSelector";
            this._drawingZone.BorderStyle = BorderStyle.FixedSingle;
            resources.ApplyResources(this._drawingZone, "dtcTools");
            this._drawingZone.TabStop = false;
            this._drawingZone.Name = "dtcTools";
            base.AutoScaleMode = AutoScaleMode.None;
            resources.ApplyResources(this, "$this");
            base.Controls.Add(this.txtInput);
            base.Controls.Add(this.colorSelector);
            base.Controls.Add(this._drawingZone);
            base.Name = "CaptureImageTool";
            base.Load += new EventHandler(this.CaptureImageTool_Load);
            this.contextMenuStrip.ResumeLayout(false);
            base.ResumeLayout(false);
            base.PerformLayout();
        }

        /// <summary>
        /// The container disposed here owns the tooltip and the context menu, because both were
        /// created with it.
        /// </summary>
        protected override void Dispose(bool disposing)
        {
            if (disposing && (this.components != null))
            {
                this.components.Dispose();
            }
            base.Dispose(disposing);
        }
    }
}
