using System.Drawing;
using System.Windows.Forms;
using WiseDetector.Common;

namespace WiseDetector
{
    /// <summary>
    /// The main window: hosts the learning screen and switches it between its Learn and Setup
    /// views once the first camera has answered.
    /// </summary>
    public class WiseDetectorForm : Form
    {
        public FensafenDevice selectDevice;
        public int selectChannel;

        private Button buttonLearn = new Button { Text = "Learn", Location = new Point(8, 6), Size = new Size(90, 28), Enabled = false };
        private Button buttonSetup = new Button { Text = "Setup", Location = new Point(104, 6), Size = new Size(90, 28), Enabled = false };

        public WiseDetectorForm()
        {
            Text = "WiseDetector";
            ClientSize = new Size(1280, 760);
            Panel top = new Panel { Dock = DockStyle.Top, Height = 40 };
            top.Controls.AddRange(new Control[] { buttonLearn, buttonSetup });
            LearnAndSetupControl control = LearnAndSetupControl.Instance;
            control.Dock = DockStyle.Fill;
            Controls.AddRange(new Control[] { control, top });
            buttonLearn.Click += control.button1_Click;
            buttonSetup.Click += control.button2_Click;
        }

        public void enableAssignment()
        {
            buttonLearn.Enabled = true;
            buttonSetup.Enabled = true;
        }
    }
}
