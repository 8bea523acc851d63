/*
 * Defines the nested data types the learn-and-setup control uses for pixel samples, per-region
 * measurements and rectangular regions of interest. It also adds three small helpers that hide the
 * information panel, show the sample count and repaint the picture box. AOIObject keeps its region
 * as one Rectangle and derives the four corners from it, going clockwise from the top-left. Each
 * corner getter returns the origin when the rectangle is empty.
 */
using Cyotek.Windows.Forms;
using OpenCvSharp;
using OpenCvSharp.Extensions;
using System;
using System.Collections.Generic;
using System.Drawing;
using System.Drawing.Drawing2D;
using System.Drawing.Imaging;
using System.IO.Compression;
using System.Linq;
using System.Net.Security;
using System.Net.Sockets;
using System.Security;
using System.Security.Cryptography;
using System.Security.Principal;
using System.Web;
using System.Windows.Forms;
using System.Xml.Linq;
using WiseDetector.Common;
using Point = System.Drawing.Point;

namespace WiseDetector
{
    public partial class LearnAndSetupControl : UserControl
    {
        public class pixelData
        {
            public float X;
            public float Y;
            public float value;
            /// <summary>
            /// Euclidean distance of (X, Y) from the origin, recomputed on every read: for X = 3
            /// and Y = 4 it returns 5.
            /// </summary>
            public double distance => Math.Sqrt((double)((X * X) + (Y * Y)));
        }
        public class AoiData
        {
            public double Value;
            public double Area;
            public double dMin;
            public double dMax;
            /// <summary>
            /// These are OpenCvSharp points, distinct from the System.Drawing Point alias used by
            /// AOIObject below.
            /// </summary>
            public OpenCvSharp.Point minLoc;
            public OpenCvSharp.Point maxLoc;
            public double RVal;
            public double GVal;
            public double BVal;
        }
        public enum ShapeType
        {
            RECTANGLE,
        }

        public class AOIObject
        {
            public string name = string.Empty;
            public string folderLabel;
            public int label;
            public float conf;
            public Rectangle reg;
            public int statusObject;
            public int indexObject;
            public int color1;
            public int color2;
            public bool IsSelected;
            /// <summary>
            /// Created up front so callers can add points without a null check.
            /// </summary>
            public List<Point> lineTrip = new List<Point>();
            public ShapeType shtype;
            /// <summary>
            /// Leaves reg empty, so every corner getter returns (0, 0) until a region is assigned.
            /// </summary>
            public AOIObject()
            {

            }
          
            public AOIObject(Rectangle r, bool isSelected, ShapeType shtype, int status, int color1, int color2)
            {
                this.reg = r;
                this.IsSelected = isSelected;
                this.shtype = shtype;
                this.statusObject = status;
                this.color1 = color1;
                this.color2 = color2;
               
            }

            /// <summary>
            /// Rectangle.IsEmpty is true only when X, Y, Width and Height are all zero, so a
            /// zero-size rectangle at a nonzero position still returns its own location here.
            /// </summary>
            public Point AOIGetFirstPoint()
            {
                if(!this.reg.IsEmpty)
                {
                    return new Point(this.reg.X, this.reg.Y);
                }
                return new Point(0, 0);
            }
            /// <summary>
            /// Top-right corner: for reg (10, 20, 30, 40) this returns (40, 20).
            /// </summary>
            public Point AOIGetSecondPoint()
            {
                if(!this.reg.IsEmpty)
                {
                    return new Point(this.reg.X+this.reg.Width, this.reg.Y);
                }
                return new Point(0, 0);
            }
            /// <summary>
            /// Bottom-right corner: the same rectangle (10, 20, 30, 40) gives (40, 60).
            /// </summary>
            public Point AOIGetThirdPoint()
            {
                if (!this.reg.IsEmpty)
                {
                    return new Point(this.reg.X + this.reg.Width, this.reg.Y + this.reg.Height);
                }
                return new Point(0, 0);
            }
            /// <summary>
            /// Bottom-left corner: (10, 60) for that rectangle, which completes the clockwise order
            /// started by AOIGetFirstPoint.
            /// </summary>
            public Point AOIGetFourthPoint()
            {
                if (!this.reg.IsEmpty)
                {
                    return new Point(this.reg.X, this.reg.Y + this.reg.Height);
                }
                return new Point(0, 0);
            }
        }

        private void HideInformPanel()
        {
            this.panel_inform.Visible = false;
        }

        private void ShowSampleCount()
        {
            // The text is a snapshot of the positive list's item count, so this must be called
            // again after items are added or removed.
            this.label_pos_count.Text = string.Format("{0} : {1}", MultilingualOperation.GetTransText("Samples"), this.lvPositive.Items.Count);
        }

        private void RefreshPictureBox()
        {
            // Refresh invalidates the control and repaints it at once instead of waiting for the
            // next paint message.
            this.pictureBox1.Refresh();
        }
    }
}
