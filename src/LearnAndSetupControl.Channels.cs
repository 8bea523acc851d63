using System;
using System.Windows.Forms;

namespace WiseDetector
{
    public partial class LearnAndSetupControl
    {
        private void btnCh1_Click(object sender, EventArgs e)
        {
            throw new NotImplementedException("issue 3");
        }

        private void btnCh2_Click(object sender, EventArgs e)
        {
            throw new NotImplementedException("issue 3");
        }

        private void btnCh3_Click(object sender, EventArgs e)
        {
            throw new NotImplementedException("issue 3");
        }

        private void btnCh4_Click(object sender, EventArgs e)
        {
            throw new NotImplementedException("issue 3");
        }
    }
}
