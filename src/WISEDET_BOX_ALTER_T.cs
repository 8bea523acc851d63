using System.Runtime.InteropServices;

namespace WiseDetector
{
    /// <summary>
    /// A box as wisedet_alg takes and returns it: label 1 positive, -1 negative; color1 and color2
    /// index the nine palette colours; conf is the detector's confidence.
    /// </summary>
    [StructLayout(LayoutKind.Sequential)]
    public struct WISEDET_BOX_ALTER_T
    {
        public int x;
        public int y;
        public int width;
        public int height;
        public int label;
        public int color1;
        public int color2;
        public float conf;
    }
}
