// Stand-in for the Cyotek image box, which no package registry here serves: shows its Image
// zoomed to fit and centred, converts between control and image coordinates, and draws
// SelectionRegion in SelectionColor. Only the members the program calls.
using System;
using System.Drawing;
using System.Windows.Forms;

namespace Cyotek.Windows.Forms
{
    public class ImageBox : Control
    {
        private Image image;
        private RectangleF selectionRegion;
        private float zoom = 1;

        public ImageBox()
        {
            SetStyle(ControlStyles.AllPaintingInWmPaint | ControlStyles.UserPaint | ControlStyles.OptimizedDoubleBuffer | ControlStyles.ResizeRedraw | ControlStyles.Selectable, true);
        }

        public Image Image
        {
            get { return image; }
            set { image = value; Invalidate(); }
        }

        public RectangleF SelectionRegion
        {
            get { return selectionRegion; }
            set { selectionRegion = value; Invalidate(); }
        }

        public Color SelectionColor { get; set; } = Color.Green;

        /// <summary>
        /// Control pixels per image pixel.
        /// </summary>
        public double ZoomFactor
        {
            get { return zoom; }
        }

        public void ZoomToFit()
        {
            if (image != null && ClientSize.Width > 0 && ClientSize.Height > 0)
            {
                zoom = Math.Min((float)ClientSize.Width / image.Width, (float)ClientSize.Height / image.Height);
            }
            Invalidate();
        }

        /// <summary>
        /// Where the image lies on the control.
        /// </summary>
        private RectangleF ImageBounds()
        {
            if (image == null)
            {
                return RectangleF.Empty;
            }
            float width = image.Width * zoom, height = image.Height * zoom;
            return new RectangleF((ClientSize.Width - width) / 2, (ClientSize.Height - height) / 2, width, height);
        }

        public bool IsPointInImage(Point point)
        {
            return IsPointInImage(point.X, point.Y);
        }

        public bool IsPointInImage(int x, int y)
        {
            return ImageBounds().Contains(x, y);
        }

        /// <summary>
        /// The image pixel under a control point; a point outside the image gives Point.Empty.
        /// </summary>
        public Point PointToImage(Point point)
        {
            if (!IsPointInImage(point))
            {
                return Point.Empty;
            }
            RectangleF bounds = ImageBounds();
            return new Point((int)((point.X - bounds.X) / zoom), (int)((point.Y - bounds.Y) / zoom));
        }

        /// <summary>
        /// An image rectangle in control coordinates.
        /// </summary>
        public RectangleF GetOffsetRectangle(RectangleF source)
        {
            RectangleF bounds = ImageBounds();
            return new RectangleF(bounds.X + source.X * zoom, bounds.Y + source.Y * zoom, source.Width * zoom, source.Height * zoom);
        }

        protected override void OnPaint(PaintEventArgs e)
        {
            e.Graphics.Clear(BackColor);
            if (image != null)
            {
                e.Graphics.DrawImage(image, ImageBounds());
            }
            if (selectionRegion.Width > 0 && selectionRegion.Height > 0)
            {
                RectangleF region = GetOffsetRectangle(selectionRegion);
                using (Pen pen = new Pen(SelectionColor, 2))
                {
                    e.Graphics.DrawRectangle(pen, region.X, region.Y, region.Width, region.Height);
                }
            }
            base.OnPaint(e);
        }
    }
}
