using System;
using System.Windows.Forms;

namespace WiseDetector
{
    public partial class LearnAndSetupControl
    {
        private void MakeObjectJson()
        {
            throw new NotImplementedException("issue 5");
        }

        private void ReadJsonData(string selectDir)
        {
            throw new NotImplementedException("issue 5");
        }

        private void SaveJsonData()
        {
            throw new NotImplementedException("issue 5");
        }

        private void button_new_Click(object sender, EventArgs e)
        {
            throw new NotImplementedException("issue 5");
        }

        private void btnObjDel_Click(object sender, EventArgs e)
        {
            throw new NotImplementedException("issue 5");
        }

        private void ObjDelete(Button button)
        {
            throw new NotImplementedException("issue 5");
        }
    }
}
