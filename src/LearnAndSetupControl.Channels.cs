/*
 * The four channel buttons select zero-based channels 0 to 3 through SelectChannel. It checks that
 * button alone, records the channel on the parent WiseDetectorForm, and asks the device chosen in
 * listView1 for the channel's profiles. The GetProfile callback then runs off the UI thread.
 */
using System;
using System.Windows.Forms;
using WiseDetector.Common;
using WiseDetector.Common.EnumList;

namespace WiseDetector
{
    public partial class LearnAndSetupControl
    {
        private void btnCh1_Click(object sender, EventArgs e)
        {
            SelectChannel(0);
        }

        private void btnCh2_Click(object sender, EventArgs e)
        {
            SelectChannel(1);
        }

        private void btnCh3_Click(object sender, EventArgs e)
        {
            SelectChannel(2);
        }

        private void btnCh4_Click(object sender, EventArgs e)
        {
            SelectChannel(3);
        }

        /// <summary>
        /// Checks the channel's button alone and asks the selected camera for that channel's
        /// profile; the GetProfile callback goes on to its video.
        /// </summary>
        private void SelectChannel(int channel)
        {
            // When called off the control's thread, it re-runs itself through Invoke, so the
            // buttons are only changed on that thread.
            if (InvokeRequired)
            {
                Invoke(new MethodInvoker(() => SelectChannel(channel)));
                return;
            }
            CheckBox[] buttons = { btnCh1, btnCh2, btnCh3, btnCh4 };
            for (int i = 0; i < buttons.Length; i++)
            {
                buttons[i].Checked = i == channel;
            }
            if (ParentForm is WiseDetectorForm form)
            {
                form.selectChannel = channel;
            }
            // The device is found by the seventh column's text. With no selected row or a failed
            // lookup, no request is sent, but the buttons and selectChannel are already updated.
            if (listView1.SelectedItems.Count > 0 && _deviceManager.GetDevice(listView1.SelectedItems[0].SubItems[6].Text, out FensafenDevice device) == FuncResult.Success)
            {
                device.GetProfile(GetProfile, channel);
            }
        }
    }
}
