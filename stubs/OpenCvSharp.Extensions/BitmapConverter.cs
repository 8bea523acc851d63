// Stand-in for OpenCvSharp.Extensions, which no package registry here serves: copies an 8-bit
// Mat with 1, 3 or 4 channels into a Bitmap.
using System;
using System.Drawing;
using System.Drawing.Imaging;
using System.Runtime.InteropServices;

namespace OpenCvSharp.Extensions
{
    public static class BitmapConverter
    {
        public static Bitmap ToBitmap(Mat src)
        {
            int channels = src.Channels();
            PixelFormat format = channels == 1 ? PixelFormat.Format8bppIndexed : channels == 3 ? PixelFormat.Format24bppRgb : PixelFormat.Format32bppArgb;
            if (src.Depth() != MatType.CV_8U || (channels != 1 && channels != 3 && channels != 4))
            {
                throw new ArgumentException("Only 8-bit images with 1, 3 or 4 channels are supported.");
            }
            Bitmap bitmap = new Bitmap(src.Width, src.Height, format);
            if (channels == 1)
            {
                ColorPalette palette = bitmap.Palette;
                for (int i = 0; i < 256; i++)
                {
                    palette.Entries[i] = Color.FromArgb(i, i, i);
                }
                bitmap.Palette = palette;
            }
            BitmapData data = bitmap.LockBits(new Rectangle(0, 0, src.Width, src.Height), ImageLockMode.WriteOnly, format);
            try
            {
                int rowBytes = src.Width * channels;
                byte[] row = new byte[rowBytes];
                for (int y = 0; y < src.Height; y++)
                {
                    Marshal.Copy(src.Ptr(y), row, 0, rowBytes);
                    Marshal.Copy(row, 0, data.Scan0 + y * data.Stride, rowBytes);
                }
            }
            finally
            {
                bitmap.UnlockBits(data);
            }
            return bitmap;
        }
    }
}
