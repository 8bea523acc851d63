using System;
using System.Drawing;
using System.Windows.Forms;
using WiseDetector.Common;

namespace WiseDetector
{
    /// <summary>
    /// The main window: hosts the learning screen and switches it between its Learn and Setup
    /// views once the first camera has answered. The language choice is kept in WDConfig.xml.
    /// </summary>
    public class WiseDetectorForm : Form
    {
        public FensafenDevice selectDevice;
        public int selectChannel;

        private Button buttonLearn = new Button { Text = "Learn", Location = new Point(8, 6), Size = new Size(90, 28), Enabled = false };
        private Button buttonSetup = new Button { Text = "Setup", Location = new Point(104, 6), Size = new Size(90, 28), Enabled = false };
        private RadioButton[] radioLanguage = new RadioButton[3];
        private bool setupView;

        public WiseDetectorForm()
        {
            Text = "WiseDetector";
            ClientSize = new Size(1280, 760);
            Panel top = new Panel { Dock = DockStyle.Top, Height = 40 };
            top.Controls.AddRange(new Control[] { buttonLearn, buttonSetup });
            LearnAndSetupControl control = LearnAndSetupControl.Instance;
            control.Dock = DockStyle.Fill;
            Controls.AddRange(new Control[] { control, top });
            buttonLearn.Click += control.buttonLearn_Click;
            buttonSetup.Click += control.buttonSetup_Click;
            buttonLearn.Click += (s, e) => setupView = false;
            buttonSetup.Click += (s, e) => setupView = true;

            // Radio buttons, not a drop-down list: the live video takes the focus on every frame.
            string[] languages = { "English", "Korean", "Auto" };
            for (int i = 0; i < languages.Length; i++)
            {
                radioLanguage[i] = new RadioButton { Text = languages[i], Location = new Point(210 + 80 * i, 10), Size = new Size(75, 22) };
                radioLanguage[i].Checked = languages[i] == (MultilingualOperation.Language == "Korean" ? "Korean" : "English");
                radioLanguage[i].CheckedChanged += radioLanguage_CheckedChanged;
                top.Controls.Add(radioLanguage[i]);
            }
        }

        /// <summary>
        /// Saves the chosen language and loads it back, so that "Auto" is resolved by WDConfig's
        /// own rule, then translates the screen again in the view the user is on.
        /// </summary>
        private void radioLanguage_CheckedChanged(object sender, EventArgs e)
        {
            RadioButton radio = (RadioButton)sender;
            if (radio.Checked == false)
            {
                return;
            }
            WDConfig config = new WDConfig();
            config.UserLanguage = radio.Text;
            config.SaveConfiguration();
            config.LoadConfiguration();
            MultilingualOperation.Language = config.UserLanguage;

            if (setupView)
            {
                LearnAndSetupControl.Instance.buttonSetup_Click(this, EventArgs.Empty);
            }
            else
            {
                LearnAndSetupControl.Instance.buttonLearn_Click(this, EventArgs.Empty);
            }
        }

        public void enableAssignment()
        {
            buttonLearn.Enabled = true;
            buttonSetup.Enabled = true;
        }
    }
}
