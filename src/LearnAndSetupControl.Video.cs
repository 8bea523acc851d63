using System;
using System.Windows.Forms;

namespace WiseDetector
{
    public partial class LearnAndSetupControl
    {
        private void checkVideoData(object state)
        {
            throw new NotImplementedException("issue 4");
        }

        private void btnReconnect_Click(object sender, EventArgs e)
        {
            throw new NotImplementedException("issue 4");
        }
    }
}
