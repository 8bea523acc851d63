using System;
using System.Windows.Forms;

namespace WiseDetector
{
    public partial class LearnAndSetupControl
    {
        private void Learn_Click(object sender, EventArgs e)
        {
            throw new NotImplementedException("issue 7");
        }

        private void requestResultOntime()
        {
            throw new NotImplementedException("issue 7");
        }

        private void LoadLearnJson(string selectDir)
        {
            throw new NotImplementedException("issue 7");
        }
    }
}
