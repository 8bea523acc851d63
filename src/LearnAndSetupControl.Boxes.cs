using System;
using System.Windows.Forms;

namespace WiseDetector
{
    public partial class LearnAndSetupControl
    {
        private void AddSelectionObjectToAOList()
        {
            throw new NotImplementedException("issue 6");
        }

        private void determineObjectSize(int imageWidth, ref int minSize, ref int maxSize)
        {
            throw new NotImplementedException("issue 6");
        }

        private void ResetGetObjectCrop()
        {
            throw new NotImplementedException("issue 6");
        }
    }
}
