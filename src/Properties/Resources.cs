using System.Drawing;

namespace WiseDetector.Properties
{
    internal static class Resources
    {
        /// <summary>
        /// The close icon of an object row: a plain drawn cross.
        /// </summary>
        internal static Bitmap close
        {
            get
            {
                Bitmap bitmap = new Bitmap(16, 16);
                using (Graphics graphics = Graphics.FromImage(bitmap))
                using (Pen pen = new Pen(Color.DimGray, 2))
                {
                    graphics.DrawLine(pen, 4, 4, 11, 11);
                    graphics.DrawLine(pen, 11, 4, 4, 11);
                }
                return bitmap;
            }
        }
    }
}
