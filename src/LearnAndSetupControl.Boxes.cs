using System.Drawing;
using System.Linq;

namespace WiseDetector
{
    public partial class LearnAndSetupControl
    {
        /// <summary>
        /// Stores the pending selection as a box: positive for the positive colour, negative
        /// otherwise, labelled with the selected object. An empty selection, or one that already
        /// is a stored box, adds nothing.
        /// </summary>
        private void AddSelectionObjectToAOList()
        {
            RectangleF region = pictureBox1.SelectionRegion;
            Rectangle rect = new Rectangle((int)region.X, (int)region.Y, (int)region.Width, (int)region.Height);
            if (rect.Width <= 0 || rect.Height <= 0 || AOIList.Any(o => o.reg == rect))
            {
                return;
            }

            AOIObject ao = new AOIObject(rect, false, ShapeType.RECTANGLE, pictureBox1.SelectionColor == positiveColor ? 1 : -1, -1, -1);
            ao.folderLabel = lvObj.SelectedItems.Count > 0 ? lvObj.SelectedItems[0].SubItems[2].Text : "New Object";
            labelLastObj = ao.folderLabel;
            AOIList.Add(ao);
        }

        /// <summary>
        /// The smallest box side is a tenth of the image width and the largest a fifth, both
        /// rounded up to a multiple of 4: a 640 wide image gives 64 and 128.
        /// </summary>
        private void determineObjectSize(int imageWidth, ref int minSize, ref int maxSize)
        {
            minSize = (imageWidth / 10 + 3) / 4 * 4;
            maxSize = (imageWidth / 5 + 3) / 4 * 4;
        }

        /// <summary>
        /// The size of the first box: the selected object's saved crop, else, after its boxes
        /// were all deleted, the size they left in defaultSizeX/Y, else the smallest size.
        /// </summary>
        private void ResetGetObjectCrop()
        {
            if (HasObjectCrop() || isDeleteAllObject)
            {
                return;
            }
            defaultSizeX = minSizeX;
            defaultSizeY = minSizeX;
        }
    }
}
