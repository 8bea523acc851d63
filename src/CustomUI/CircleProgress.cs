/*
 * Draws a busy spinner: CircleNumber dots set evenly around the control's centre, with alpha
 * rising from dot to dot, while a timer turns the whole ring one slot per tick. Property setters
 * and the tick call Invalidate, and OnPaint rebuilds the picture from the current fields, Width,
 * Height and aniCount.
 */
using System;
using System.Drawing;
using System.Windows.Forms;
using System.ComponentModel;

namespace WiseDetector.CustomUI
{
    public class CircleProgress : Control
    {
        private int circleNumber = 8;
        [Browsable(true), Description("원 개수 설정")]
        public int CircleNumber
        {
            get { return this.circleNumber; }
            set
            {
                if (value <= 0)
                    throw new ArgumentOutOfRangeException();

                this.circleNumber = value;
                this.Invalidate();
            }
        }

        private int circleVisibleNumber = 8;
        [Browsable(true), Description("보여지는 원 개수 설정")]
        public int CircleVisibleNumber
        {
            get { return this.circleVisibleNumber; }
            set
            {
                // The upper bound is checked against circleNumber only here. Lowering CircleNumber
                // later is not rejected, and then no dot reaches full alpha.
                if (value <= 0 || value > circleNumber)
                    throw new ArgumentOutOfRangeException();

                this.circleVisibleNumber = value;
                this.Invalidate();
            }
        }

        private Color circleColor = Color.FromArgb(20, 20, 20);
        [Browsable(true), Description("원 색 설정")]
        public Color CircleColor
        {
            get { return this.circleColor; }
            set
            {
                this.circleColor = value;
                this.Invalidate();
            }
        }

        private float circleSize = 1F;
        [Browsable(true), Description("원 크기 설정")]
        public float CircleSize
        {
            get { return this.circleSize; }
            set
            {
                // Values are clamped to the range 0.1 to 1 instead of throwing, e.g. 0 becomes 0.1
                // and 3 becomes 1.
                if (value <= 0)
                {
                    this.circleSize = 0.1F;
                }
                else
                {
                    this.circleSize = (value > 1) ? 1F : value;
                }



                this.Invalidate();
            }
        }

        private System.ComponentModel.IContainer components;
        private System.Windows.Forms.Timer timer1;

        /// <summary>
        /// Current rotation step, cycling from 1 to CircleNumber. Step CircleNumber turns the ring
        /// by 360 degrees, which looks the same as no turn.
        /// </summary>
        private int aniCount = 1;

        protected override void OnPaint(PaintEventArgs e)
        {
            base.OnPaint(e);

            float rotateAngle = 360F / this.circleNumber;


            if (e.Graphics != null)
            {
                // Saving and restoring the graphics state keeps the translate and rotations from
                // leaking into later painting on the same Graphics.
                var graphState = e.Graphics.Save();

                e.Graphics.TranslateTransform(this.Width / 2f, this.Height / 2f);
                e.Graphics.RotateTransform(rotateAngle * aniCount);
                e.Graphics.InterpolationMode = System.Drawing.Drawing2D.InterpolationMode.NearestNeighbor;
                e.Graphics.SmoothingMode = System.Drawing.Drawing2D.SmoothingMode.HighSpeed;
                for (int i = 1; i <= this.circleNumber; i++)
                {
                    // Alpha is 255 * i / CircleVisibleNumber, or 0 once that passes 255. With 8
                    // dots and 4 visible this gives 63, 127, 191 and 255, then four transparent
                    // dots.
                    Color tempColor = Color.FromArgb((255F * ((float)i / (float)this.circleVisibleNumber)>255) ? 0 : (int)(255F * ((float)i / (float)this.circleVisibleNumber)), this.circleColor);
                    using (SolidBrush br = new SolidBrush(tempColor))
                    {
                        e.Graphics.FillEllipse(br, GetInsideLeftUpperCorner(this.circleSize, this.Width)
                            , GetInsideLeftUpperCorner(this.circleSize, this.Height), GetCircleSize(this.circleSize)
                            , GetCircleSize(this.circleSize));

                        // Each dot is drawn at the same local spot, so rotating after it moves the
                        // next dot one slot round the ring.
                        e.Graphics.RotateTransform(rotateAngle);
                    }
                }

                e.Graphics.Restore(graphState);
            }
        }

        /// <summary>
        /// The diameter is Width * circleSize / 4.5, e.g. Width 90 and size 1 give 20.
        /// </summary>
        private float GetCircleSize(float circleSize)
        {
            float ret = 0f;

            float n = 4.5f / circleSize;

            ret = this.Width / n;

            return ret;
        }

        /// <summary>
        /// This is the offset of the dot's corner from the centre along one axis: Width / 4.5 -
        /// diameter + length / 9. For a 90 by 90 control, size 1 gives 20 - 20 + 10 = 10 and size
        /// 0.5 gives 20 - 10 + 10 = 20, so the dot's far edge stays 30 out as it shrinks.
        /// </summary>
        private float GetInsideLeftUpperCorner(float circleSize, int length)
        {
            float ret = 0f;

            ret = (this.Width / 4.5f) - GetCircleSize(circleSize);


            ret = length / 9f + ret;
            return ret;
        }

        public CircleProgress() : base()
        {
            this.InitializeComponent();

            SetStyle(ControlStyles.UserPaint | ControlStyles.AllPaintingInWmPaint
                | ControlStyles.OptimizedDoubleBuffer, true);
            SetStyle(ControlStyles.ResizeRedraw, true);
            SetStyle(ControlStyles.SupportsTransparentBackColor, true);

            // LicenseManager is used because DesignMode is not yet set while the constructor runs.
            // The timer keeps its default 100 ms interval.
            if (LicenseManager.UsageMode != LicenseUsageMode.Designtime)
            {
                timer1.Start();
            }
        }

        private void IncreaseValue()
        {
            if (this.aniCount + 1 <= this.CircleNumber)
            {
                this.aniCount++;
            }
            else
            {
                this.aniCount = 1;
            }
        }

        private void timer1_Tick(object sender, EventArgs e)
        {
            if (this.DesignMode == false)
            {
                IncreaseValue();

                this.Invalidate();
            }
        }

        public void Timer_Stop()
        {
            this.timer1.Stop();
        }

        /// <summary>
        /// timer1 was created inside components, so disposing components also disposes the timer.
        /// </summary>
        protected override void Dispose(bool disposing)
        {
            if (disposing && (components != null))
            {
                components.Dispose();
            }
            base.Dispose(disposing);
        }

        private void InitializeComponent()
        {
            this.components = new System.ComponentModel.Container();
            this.timer1 = new System.Windows.Forms.Timer(this.components);
            this.SuspendLayout();
            // 
            // timer1
            // 
            this.timer1.Tick += new System.EventHandler(this.timer1_Tick);
            this.ResumeLayout(false);

        }
    }
}
