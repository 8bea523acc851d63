using System;
using System.Drawing;
using System.Linq;
using System.Windows.Forms;
using Cyotek.Windows.Forms;

namespace WiseDetector.CustomUI
{
    /// <summary>
    /// The image box with the box editor's state: the selection can be moved and resized by its
    /// handles, or only moved while isFixedSizeRec is set.
    /// </summary>
    public class ImageBoxEx : ImageBox
    {
        /// <summary>
        /// How near an edge of the selection, in control pixels, a press takes that edge.
        /// </summary>
        private const int Grip = 6;

        public bool isChangeSizeOrMove;
        public bool isFixedSizeRec;
        public bool isMouseHoldMove;

        // The edges the current drag moves (left, top, right, bottom); all four for a move.
        private bool[] dragEdges;
        private Point dragStart;
        private RectangleF dragRegion;

        public bool isCtrlKeyPress
        {
            get { return (Control.ModifierKeys & Keys.Control) == Keys.Control; }
        }

        /// <summary>
        /// The size of the shown image, in image pixels.
        /// </summary>
        public Size ViewSizePictureBox
        {
            get { return Image == null ? Size.Empty : Image.Size; }
        }

        /// <summary>
        /// The edges of the selection that a press at this control point takes: null outside the
        /// selection, all four inside it (a move), else those within Grip of the point.
        /// </summary>
        private bool[] EdgesAt(Point point)
        {
            RectangleF r = GetOffsetRectangle(SelectionRegion);
            if (SelectionRegion.Width <= 0 || SelectionRegion.Height <= 0 || point.X < r.Left || point.X > r.Right || point.Y < r.Top || point.Y > r.Bottom)
            {
                return null;
            }
            bool[] edges = { point.X - r.Left < Grip, point.Y - r.Top < Grip, r.Right - point.X < Grip, r.Bottom - point.Y < Grip };
            if (isFixedSizeRec || !edges.Contains(true))
            {
                return new[] { true, true, true, true };
            }
            return edges;
        }

        /// <summary>
        /// The image pixel under a control point, also beyond the image's edges.
        /// </summary>
        private Point ImagePixel(Point point)
        {
            PointF origin = GetOffsetRectangle(RectangleF.Empty).Location;
            return new Point((int)Math.Floor((point.X - origin.X) / ZoomFactor), (int)Math.Floor((point.Y - origin.Y) / ZoomFactor));
        }

        private static Cursor CursorFor(bool[] edges)
        {
            if (edges == null)
            {
                return Cursors.Default;
            }
            if (edges.All(edge => edge))
            {
                return Cursors.SizeAll;
            }
            bool side = edges[0] || edges[2], end = edges[1] || edges[3];
            if (side && end)
            {
                return edges[0] == edges[1] ? Cursors.SizeNWSE : Cursors.SizeNESW;
            }
            return side ? Cursors.SizeWE : Cursors.SizeNS;
        }

        /// <summary>
        /// A left press on the selection (without Ctrl, which selects) starts a move or resize
        /// before the control's own MouseDown sees isChangeSizeOrMove.
        /// </summary>
        protected override void OnMouseDown(MouseEventArgs e)
        {
            if (e.Button == MouseButtons.Left && !isCtrlKeyPress)
            {
                dragEdges = EdgesAt(e.Location);
                if (dragEdges != null)
                {
                    isChangeSizeOrMove = true;
                    dragStart = e.Location;
                    dragRegion = SelectionRegion;
                    Cursor.Current = Cursor = CursorFor(dragEdges);
                }
            }
            base.OnMouseDown(e);
        }

        /// <summary>
        /// Drags the taken edges, keeping the selection inside the image and at least one pixel
        /// wide and high; with no button, shows the cursor of the handle under the pointer.
        /// </summary>
        protected override void OnMouseMove(MouseEventArgs e)
        {
            if (e.Button == MouseButtons.Left && isChangeSizeOrMove && dragEdges != null && Image != null)
            {
                Point from = ImagePixel(dragStart), to = ImagePixel(e.Location);
                int dx = to.X - from.X, dy = to.Y - from.Y;
                float left = dragRegion.Left, top = dragRegion.Top, right = dragRegion.Right, bottom = dragRegion.Bottom;
                if (dragEdges.All(edge => edge))
                {
                    dx = (int)Math.Max(-left, Math.Min(dx, Image.Width - right));
                    dy = (int)Math.Max(-top, Math.Min(dy, Image.Height - bottom));
                    left += dx;
                    right += dx;
                    top += dy;
                    bottom += dy;
                }
                else
                {
                    if (dragEdges[0])
                    {
                        left = Math.Max(0, Math.Min(left + dx, right - 1));
                    }
                    if (dragEdges[1])
                    {
                        top = Math.Max(0, Math.Min(top + dy, bottom - 1));
                    }
                    if (dragEdges[2])
                    {
                        right = Math.Min(Image.Width, Math.Max(right + dx, left + 1));
                    }
                    if (dragEdges[3])
                    {
                        bottom = Math.Min(Image.Height, Math.Max(bottom + dy, top + 1));
                    }
                }
                SelectionRegion = RectangleF.FromLTRB(left, top, right, bottom);
            }
            else if (e.Button == MouseButtons.None)
            {
                Cursor.Current = Cursor = CursorFor(EdgesAt(e.Location));
            }
            base.OnMouseMove(e);
        }

        protected override void OnMouseUp(MouseEventArgs e)
        {
            base.OnMouseUp(e);
            dragEdges = null;
        }
    }
}
