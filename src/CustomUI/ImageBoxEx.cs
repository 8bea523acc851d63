using System.Drawing;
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
        public bool isChangeSizeOrMove;
        public bool isFixedSizeRec;
        public bool isMouseHoldMove;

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
    }
}
