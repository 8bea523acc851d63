using System.Drawing;

namespace WiseDetector.Properties
{
    internal static class Resources
    {
        /// <summary>
        /// A blank placeholder for the close icon of an object row.
        /// </summary>
        internal static Bitmap close
        {
            get { return new Bitmap(16, 16); }
        }
    }
}
