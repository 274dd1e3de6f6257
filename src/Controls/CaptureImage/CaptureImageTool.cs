/*
 * A full-window form that lets the user drag out a rectangle over a snapshot, resize it by its
 * grips, annotate it with shapes or text, and then produce a bitmap of just that region. Mouse-up
 * either finishes the selection, finishes a shape, or commits a grip resize. The right button
 * clears the selection first and cancels on a second click. OnPaint redraws the selection from
 * SelectImageRect, its grips and every shape on each Invalidate. A left double-click on a
 * selection renders capturedImage and closes with OK, and OnClosing then releases the snapshot and
 * helper collections.
 */
using System;
using System.ComponentModel;
using System.Drawing;
using System.Drawing.Drawing2D;
using System.Drawing.Imaging;
using System.Windows.Forms;

namespace WCClient.Controls.CaptureImage
{
    public partial class CaptureImageTool : Form
    {
        protected override void OnMouseUp(MouseEventArgs e)
        {
            base.OnMouseUp(e);
            if (e.Button == MouseButtons.Left)
            {
                if (this.IsImageSelected())
                {
                    // The release point is stored and a repaint queued before either branch runs,
                    // so the paint preview and the shape drawn from this point agree.
                    this.mouseCurrentPos = e.Location;
                    this.Invalidate();
                    if (this.GetDrawStyle() != DrawStyle.None)
                    {
                        this.ClipCursor(true);
                        // This resolves to an overload taking a Point, not a recursive call into
                        // this override.
                        this.OnMouseUp(e.Location);
                    }
                    else if (this.CursorArcDirection != AnchorPointType.None)
                    {
                        // A grip drag has been reshaping SelectImageRect, so it is copied into
                        // selectRectangle before FinishSelection, and the anchor is cleared so
                        // later moves stop resizing.
                        this.selectRectangle = this.SelectImageRect;
                        this.FinishSelection();
                        this.CursorArcDirection = AnchorPointType.None;
                    }
                }
                else
                {
                    // If the computed rectangle is empty, the form stays in the not-selected state
                    // and the next drag starts over.
                    this.SelectImageRect = this.getSelectedRectangle(e.Location);
                    if (!this.SelectImageRect.IsEmpty)
                    {
                        this.SetImageSelected(true);
                        this.FinishSelection();
                    }
                }
                // Both left-button paths reset the drag state, which also stops OnPaint from
                // drawing the translucent fill and size label.
                this.leftButtonDown = false;
                this.mouseDownPos = Point.Empty;
            }
            else if (e.Button == MouseButtons.Right)
            {
                if (this.IsImageSelected())
                {
                    // With a selection, the right button discards everything drawn: the drawing
                    // zone, any open text box, all shapes and the rectangle itself.
                    this.CursorArcDirection = AnchorPointType.None;
                    this.HideDrawingZone();
                    if (this.txtInput.Visible)
                    {
                        this.HideInput();
                    }
                    this.ShapeList.Clear();
                    // The selected flag is not cleared here. OnPaint clears it when it finds
                    // SelectImageRect equal to Rectangle.Empty after the Invalidate below.
                    this.SelectImageRect = Rectangle.Empty;
                    this.Invalidate();
                    this.Cursor = this.SelectCursor;
                }
                else
                {
                    // With nothing selected, a right click cancels, which closes the form when it
                    // is shown modally.
                    this.DialogResult = DialogResult.Cancel;
                }
            }
        }

        protected override void OnMouseDoubleClick(MouseEventArgs e)
        {
            base.OnMouseDoubleClick(e);
            if (e.Button == MouseButtons.Left)
            {
                if (this.IsImageSelected())
                {
                    // capturedImage must be filled before DialogResult is set, since setting it
                    // closes a modal form.
                    this.RenderCaptureImage();
                    this.DialogResult = DialogResult.OK;
                }
                else
                {
                    // A double-click with no selection only resets the tool.
                    this.InitCaptureImageTool();
                }
            }
            else if (e.Button == MouseButtons.Right)
            {
                this.DialogResult = DialogResult.Cancel;
            }
        }

        protected override void OnPaint(PaintEventArgs e)
        {
            base.OnPaint(e);
            if (this.SelectImageRect == Rectangle.Empty)
            {
                this.SetImageSelected(false);
            }
            Graphics graphics = e.Graphics;
            graphics.SmoothingMode = SmoothingMode.AntiAlias;
            Rectangle canvs = this.SelectImageRect;
            // Nothing more is painted for a zero-sized rectangle, not even the border, grips or
            // what DrawShapes draws.
            if (canvs.Width == 0 || canvs.Height == 0)
            {
                return;
            }
            CaptureImageToolColorTable colorTable = this.ColorTable;
            // The fill, at alpha 90 of 255, and the size label appear only while the left button
            // is held and either no selection is finished yet or a grip resize is under way.
            if (this.leftButtonDown && (!this.IsImageSelected() || this.CursorArcDirection != AnchorPointType.None))
            {
                using (SolidBrush solidBrush = new SolidBrush(Color.FromArgb(90, colorTable.FillColor)))
                {
                    graphics.FillRectangle(solidBrush, canvs);
                }
                this.DrawName(graphics, canvs);
            }
            using (Pen pen = new Pen(colorTable.BorderColor))
            {
                graphics.DrawRectangle(pen, canvs);
                using (SolidBrush solidBrush2 = new SolidBrush(colorTable.GripColor))
                {
                    // Each grip rectangle in SelectHelpRectList is filled with the grip colour on
                    // top of the border.
                    foreach (Rectangle current in this.SelectHelpRectList.Values)
                    {
                        graphics.FillRectangle(solidBrush2, current);
                    }
                }
            }
            // Shapes are drawn after the border and grips so they paint over them. The in-progress
            // shape is previewed last, at the latest mouse position.
            this.DrawShapes(graphics);
            if (this.GetDrawStyle() != DrawStyle.None)
            {
                this.DrawCurrentShape(graphics, this.mouseCurrentPos);
            }
        }

        protected override void OnClosing(CancelEventArgs e)
        {
            // The snapshot bitmap is disposed and the collections dropped after the base handler
            // runs.
            base.OnClosing(e);
            if (this._selectHelpRectList != null)
            {
                this._selectHelpRectList.Clear();
                this._selectHelpRectList = null;
            }
            if (this.desktopImage != null)
            {
                this.desktopImage.Dispose();
                this.desktopImage = null;
            }
            if (this.linePoints != null)
            {
                this.linePoints.Clear();
                this.linePoints = null;
            }
            this._shapeList = null;
            this._colorTable = null;
        }

        private void DrawName(Graphics g, Rectangle canvs)
        {
            // The label reads width by height, for example 200x100.
            string s = string.Format("{0}x{1}", canvs.Width, canvs.Height);
            Size size = TextRenderer.MeasureText(s, CaptureImageTool.textFont);
            Rectangle parentFormRectangle = this.ClientRectangle;
            int x;
            // If the label would pass within 3 pixels of the client's right edge, it is
            // right-aligned 3 pixels in from that edge; otherwise it sits 2 pixels inside the
            // rectangle's left side.
            if (canvs.X + size.Width > parentFormRectangle.Right - 3)
            {
                x = parentFormRectangle.Right - size.Width - 3;
            }
            else
            {
                x = canvs.X + 2;
            }
            int y;
            // The label goes 2 pixels above the rectangle unless that lands within 3 pixels of the
            // top. For example, with canvs.Y at 5 and a 15-pixel-high label, 5 − 15 is less than
            // 3, so y becomes 7, inside the rectangle.
            if (canvs.Y - size.Height < parentFormRectangle.Y + 3)
            {
                y = canvs.Y + 2;
            }
            else
            {
                y = canvs.Y - size.Height - 2;
            }
            Rectangle rectangle = new Rectangle(x, y, size.Width, size.Height);
            g.FillRectangle(Brushes.Black, rectangle);
            TextRenderer.DrawText(g, s, CaptureImageTool.textFont, rectangle, Color.White);
        }

        /// <summary>
        /// Builds a form-sized composite of the background snapshot plus everything DrawShapes
        /// paints, then copies only the selected rectangle out of it. The finished bitmap is kept
        /// in capturedImage and is not disposed here; only the intermediate form-sized bitmap is.
        /// </summary>
        private void RenderCaptureImage()
        {
            using (Bitmap bitmap = new Bitmap(this.Width, this.Height, PixelFormat.Format32bppArgb))
            {
                using (Graphics graphics = Graphics.FromImage(bitmap))
                {
                    graphics.InterpolationMode = InterpolationMode.HighQualityBicubic;
                    graphics.SmoothingMode = SmoothingMode.AntiAlias;
                    graphics.DrawImageUnscaled(this.BackgroundImage, Point.Empty);
                    this.DrawShapes(graphics);
                    graphics.Flush();
                    Rectangle selection = this.SelectImageRect;
                    // The output is sized to the selection, and the source rectangle is copied to
                    // its origin. A selection at (100,50) of 300x200 gives a 300x200 bitmap whose
                    // (0,0) is composite pixel (100,50).
                    Bitmap captured = new Bitmap(selection.Width, selection.Height, PixelFormat.Format32bppArgb);
                    Graphics graphics2 = Graphics.FromImage(captured);
                    graphics2.DrawImage(bitmap, 0, 0, this.SelectImageRect, GraphicsUnit.Pixel);
                    graphics2.Flush();
                    graphics2.Dispose();
                    this.capturedImage = captured;
                }
            }
        }

        private void OnTextSettingChanged(object _, EventArgs __)
        {
            // Only a visible text box in Text mode follows the size setting; it gets a new font of
            // the same family at GetFontSize.
            if (this.GetDrawStyle() == DrawStyle.Text && this.txtInput.Visible)
            {
                this.txtInput.Font = new Font(this.txtInput.Font.FontFamily, (float)this.GetFontSize());
            }
        }

        private void OnDrawStyleChanged(object _, EventArgs __)
        {
            switch (this.GetDrawStyle())
            {
                // Leaving drawing mode hides the colour selector.
                case DrawStyle.None:
                    this.HideColorSelector();
                    break;
                case DrawStyle.Rectangle:
                case DrawStyle.Ellipse:
                case DrawStyle.Arrow:
                case DrawStyle.Line:
                    // Shape styles show line widths in the selector. Like Text, they reposition
                    // the input and drop any grip-resize mode so the next drag draws instead of
                    // resizing.
                    this.colorSelector.ShowLineWidths();
                    this.InputTextLocation();
                    if (this.CursorArcDirection != AnchorPointType.None)
                    {
                        this.CursorArcDirection = AnchorPointType.None;
                    }
                    break;
                case DrawStyle.Text:
                    // Text shows font sizes instead of line widths.
                    this.colorSelector.ShowFontSizes();
                    this.InputTextLocation();
                    if (this.CursorArcDirection != AnchorPointType.None)
                    {
                        this.CursorArcDirection = AnchorPointType.None;
                    }
                    break;
            }
        }

        /// <summary>
        /// Undo removes the most recent item first and falls back to InitCaptureImageTool only once no items
        /// are left.
        /// </summary>
        private void OnUndo(object _, EventArgs __)
        {
            if (this.ShapeList.Count > 0)
            {
                // ShapeList is popped, so the most recently pushed shape is the one removed.
                this.ShapeList.Pop();
                this.Invalidate();
            }
            else if (this.IsImageSelected())
            {
                // With no shapes left but a selection still present, the whole tool is reset. With
                // neither, undo does nothing.
                this.InitCaptureImageTool();
                this.Invalidate();
            }
        }
    }
}
