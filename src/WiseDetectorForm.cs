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
        private ComboBox comboLanguage = new ComboBox { DropDownStyle = ComboBoxStyle.DropDownList, Location = new Point(200, 8), Size = new Size(100, 24) };
        private bool setupView;

        public WiseDetectorForm()
        {
            Text = "WiseDetector";
            ClientSize = new Size(1280, 760);
            Panel top = new Panel { Dock = DockStyle.Top, Height = 40 };
            top.Controls.AddRange(new Control[] { buttonLearn, buttonSetup, comboLanguage });
            LearnAndSetupControl control = LearnAndSetupControl.Instance;
            control.Dock = DockStyle.Fill;
            Controls.AddRange(new Control[] { control, top });
            buttonLearn.Click += control.button1_Click;
            buttonSetup.Click += control.button2_Click;
            buttonLearn.Click += (s, e) => setupView = false;
            buttonSetup.Click += (s, e) => setupView = true;

            comboLanguage.Items.AddRange(new object[] { "English", "Korean", "Auto" });
            comboLanguage.SelectedItem = MultilingualOperation.Language == "Korean" ? "Korean" : "English";
            comboLanguage.SelectedIndexChanged += comboLanguage_SelectedIndexChanged;
        }

        /// <summary>
        /// Saves the chosen language and loads it back, so that "Auto" is resolved by WDConfig's
        /// own rule, then translates the screen again in the view the user is on.
        /// </summary>
        private void comboLanguage_SelectedIndexChanged(object sender, EventArgs e)
        {
            WDConfig config = new WDConfig();
            config.UserLanguage = (string)comboLanguage.SelectedItem;
            config.SaveConfiguration();
            config.LoadConfiguration();
            MultilingualOperation.Language = config.UserLanguage;

            if (setupView)
            {
                LearnAndSetupControl.Instance.button2_Click(this, EventArgs.Empty);
            }
            else
            {
                LearnAndSetupControl.Instance.button1_Click(this, EventArgs.Empty);
            }
        }

        public void enableAssignment()
        {
            buttonLearn.Enabled = true;
            buttonSetup.Enabled = true;
        }
    }
}
