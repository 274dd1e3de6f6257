/*
 * Captures screen pixels into bitmaps and manages the rectangle the user selects on the capture
 * form. Mouse handlers keep the raw selection in selectRectangle, with edges that may be reversed,
 * and the normalized copy in SelectImageRect. The normalized copy drives the eight 5x5 resize
 * handles built by BuildPointSelectHelpRect. SetCursor hit-tests those handles to choose
 * CursorArcDirection, and MoveCursorDirection reads that choice to resize or move the selection.
 * SetDrawingZoneLocation places the toolbar next to the result.
 */
using System;
using System.Collections.Generic;
using System.Windows.Forms;
using System.Drawing;

namespace WCClient.Controls.CaptureImage
{
    public partial class CaptureImageTool : Form
    {
        public static Bitmap captureScreen(int x, int y, int width, int height)
        {
            // The caller owns the returned bitmap; a zero or negative width or height makes the
            // Bitmap constructor throw before any copy happens.
            Bitmap img = new Bitmap(width, height);//构造一个与截图区域同样大小的Bitmap对象
            Graphics bitMapGraphics = Graphics.FromImage(img);
            //调用方法拷贝屏幕
            try
            {
                bitMapGraphics.CopyFromScreen(new Point(x, y), new Point(0, 0), img.Size);
            }
            finally
            {
                // Disposing in finally releases the Graphics even when CopyFromScreen throws,
                // while the bitmap itself is still returned to the caller.
                if (bitMapGraphics != null) bitMapGraphics.Dispose();
            }
            return img;
        }

        /// <summary>
        /// 获取当前桌面截图
        /// </summary>
        /// <returns></returns>
        public static Bitmap GetDestopImage2()
        {
            Rectangle ScreenArea = Screen.PrimaryScreen.Bounds;       //屏幕的范围
            Size size = ScreenArea.Size;
            // Captures only the primary screen, starting at its origin, so other monitors are not
            // included.
            return captureScreen(0, 0, size.Width, size.Height);
        }

        private Rectangle getSelectedRectangle(Point mousePos)
        {
            // The raw rectangle is stored unnormalized so later drags keep working from the real
            // anchor; only the returned copy is normalized.
            selectRectangle = UtilsHelper.GetRectangle(mouseDownPos.X, mouseDownPos.Y, mousePos.X, mousePos.Y);
            return CheckRectangle(selectRectangle);
        }

        /// <summary>
        /// 建立选择边角点辅助矩形
        /// </summary>
        private void BuildPointSelectHelpRect()
        {
            // Each handle is a 5x5 square offset by 2, so the anchor point is its centre pixel;
            // for X=10, Y=20, W=100, H=50 the left-top square covers 8..12 by 18..22 and midX is
            // 60.
            int leftX, topY, midX, rightX, midY;
            Rectangle rect = SelectImageRect;
            leftX = rect.X;
            rightX = rect.Right;
            topY = rect.Y;
            midX = leftX + rect.Width / 2;
            midY = topY + rect.Height / 2;

            Dictionary<AnchorPointType, Rectangle> rects = SelectHelpRectList;
            // Clearing first is required because Add throws on a key that is already present.
            rects.Clear();
            rects.Add(AnchorPointType.LeftTop, new Rectangle(leftX - 2, topY - 2, 5, 5));
            rects.Add(AnchorPointType.RightTop, new Rectangle(rightX - 2, topY - 2, 5, 5));
            rects.Add(AnchorPointType.LeftButton, new Rectangle(leftX - 2, rect.Bottom - 2, 5, 5));
            rects.Add(AnchorPointType.RightButton, new Rectangle(rightX - 2, rect.Bottom - 2, 5, 5));
            rects.Add(AnchorPointType.MiddleTop, new Rectangle(midX - 2, topY - 2, 5, 5));
            rects.Add(AnchorPointType.MiddleButton, new Rectangle(midX - 2, rect.Bottom - 2, 5, 5));
            rects.Add(AnchorPointType.LeftMiddle, new Rectangle(leftX - 2, midY - 2, 5, 5));
            rects.Add(AnchorPointType.RightMiddle, new Rectangle(rightX - 2, midY - 2, 5, 5));
        }

        private void SetCursor(Point mousePos)
        {
            //判断光标移动方向
            CursorArcDirection = AnchorPointType.None;
            // The first handle containing the point wins; on a very small selection the handles
            // overlap, so dictionary order decides.
            foreach (AnchorPointType item in SelectHelpRectList.Keys)
            {
                if (SelectHelpRectList[item].Contains(mousePos))
                {
                    CursorArcDirection = item;
                    break;
                }
            }

            if (CursorArcDirection == AnchorPointType.None)
            {
                // The body counts as a move area only after no handle matched, because handles
                // near the edges lie partly inside the rectangle.
                if (SelectImageRect.Contains(mousePos))
                {
                    CursorArcDirection = AnchorPointType.Move;
                }
            }

            switch (CursorArcDirection)
            {
                case AnchorPointType.MiddleTop:
                case AnchorPointType.MiddleButton:
                    this.Cursor = Cursors.SizeNS;
                    break;
                case AnchorPointType.LeftMiddle:
                case AnchorPointType.RightMiddle:
                    this.Cursor = Cursors.SizeWE;
                    break;
                case AnchorPointType.LeftTop:
                case AnchorPointType.RightButton:
                    this.Cursor = Cursors.SizeNWSE;
                    break;
                case AnchorPointType.RightTop:
                case AnchorPointType.LeftButton:
                    this.Cursor = Cursors.SizeNESW;
                    break;
                case AnchorPointType.Move:
                    this.Cursor = Cursors.SizeAll;
                    break;
                default:
                    // Outside the selection the form's own selection cursor is restored.
                    this.Cursor = SelectCursor;
                    break;
            }
        }

        /// <summary>
        /// 移动选择方向
        /// </summary>
        /// <param name="mousePos"></param>
        private void MoveCursorDirection(Point mousePos)
        {
            // Works on the raw rectangle, so dragging an edge past the opposite one gives a
            // negative size that CheckRectangle flips for display.
            Rectangle rectangle = selectRectangle;
            int x = rectangle.Left, y = rectangle.Top, rightX = rectangle.Right, bottomY = rectangle.Bottom;

            bool cursorChanged = false;
            switch (CursorArcDirection)
            {
                case AnchorPointType.MiddleTop:
                    y = mousePos.Y;
                    break;
                case AnchorPointType.MiddleButton:
                    bottomY = mousePos.Y;
                    break;
                case AnchorPointType.LeftMiddle:
                    x = mousePos.X;
                    break;
                case AnchorPointType.RightMiddle:
                    rightX = mousePos.X;
                    break;
                case AnchorPointType.LeftTop:
                    x = mousePos.X;
                    y = mousePos.Y;
                    break;
                case AnchorPointType.RightTop:
                    rightX = mousePos.X;
                    y = mousePos.Y;
                    break;
                case AnchorPointType.LeftButton:
                    x = mousePos.X;
                    bottomY = mousePos.Y;
                    break;
                case AnchorPointType.RightButton:
                    rightX = mousePos.X;
                    bottomY = mousePos.Y;
                    break;
                case AnchorPointType.Move:
                    // The offset is the change since the last mouse event, not since the first
                    // press, because mouseDownPos is advanced below on every call.
                    rectangle.Offset(mousePos.X - mouseDownPos.X, mousePos.Y - mouseDownPos.Y);
                    cursorChanged = true;
                    break;
            }

            // Resizes rebuild the rectangle from its four edges; with None all edges are unchanged
            // and the rectangle stays the same.
            if (!cursorChanged)
            {
                rectangle.X = x;
                rectangle.Y = y;
                rectangle.Width = rightX - x;
                rectangle.Height = bottomY - y;
            }
            // Updating the anchor makes each Move delta incremental; for example, dragging from
            // 100 to 105 and then to 108 offsets by 5 and then by 3.
            mouseDownPos = mousePos;
            selectRectangle = rectangle;
            // For example, Left=150 and Right=110 gives Width -40, which is normalized to X=110,
            // Width=40.
            SelectImageRect = CheckRectangle(rectangle);
        }

        private void InitCaptureImageTool()
        {
            selectRectangle = Rectangle.Empty;
            SelectImageRect = Rectangle.Empty;
            CursorArcDirection = AnchorPointType.None;
            HideDrawingZone();
            if (txtInput.Visible)
            {
                HideInput();
            }
            ShapeList.Clear();
            // Invalidate forces a repaint so the cleared selection and shapes disappear from the
            // screen.
            this.Invalidate();
        }

        private void SetDrawingZoneLocation()
        {
            Rectangle rect = SelectImageRect;
            Rectangle captureImageBounds = this.ClientRectangle;
            int x, y;
            // Right-aligns the toolbar with the selection's right edge, leaving a 2-pixel gap.
            x = rect.Right - _drawingZone.Width - 2;
            y = 0;

            DrawToolsDockStyle dockStyle = DrawToolsDockStyle.None;
            // Below is preferred, then above, then inside the selection's bottom edge; with client
            // height 768, Bottom 700 and toolbar height 80, 782 exceeds 768, so a Y of 300 gives
            // Top at 218.
            bool isBottom = (rect.Bottom + _drawingZone.Height + 2 <= captureImageBounds.Bottom);
            if (isBottom)
            {
                y = rect.Bottom + 2;
                dockStyle     = DrawToolsDockStyle.Bottom;
            }
            else if (rect.Y - _drawingZone.Height - 2 >= captureImageBounds.Top)
            {
                y = rect.Y - _drawingZone.Height - 2;
                dockStyle     = DrawToolsDockStyle.Top;
            }
            else
            {
                y = rect.Bottom - _drawingZone.Height - 2;
                dockStyle     = DrawToolsDockStyle.BottomUp;
            }

            _drawingZone.SetDockStyle(dockStyle);
            _drawingZone.Location = new Point(x, y);
            _drawingZone.Visible = true;
        }

        private void HideDrawingZone()
        {
            _drawingZone.Visible = false;
            // The toolbar's tool state is reset as well as hidden, and its colour picker is
            // closed.
            _drawingZone.Reset();
            HideColorSelector();
        }

        private Rectangle CheckRectangle(Rectangle rectangle)
        {
            // With a negative width, Right is left of X, so the minimum is always the true left
            // edge.
            int x = Math.Min(rectangle.X, rectangle.Right);
            int y = Math.Min(rectangle.Y, rectangle.Bottom);
            rectangle.X = x;
            rectangle.Y = y;
            rectangle.Width = Math.Max(1, Math.Abs(rectangle.Width));
            // Sizes are clamped to at least 1, so a click without a drag still yields a 1x1
            // rectangle.
            rectangle.Height = Math.Max(1, Math.Abs(rectangle.Height));
            return rectangle;
        }
    }
}
