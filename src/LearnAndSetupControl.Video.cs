using System;
using System.Diagnostics;
using System.Windows.Forms;

namespace WiseDetector
{
    public partial class LearnAndSetupControl
    {
        private long lastVideoFrameNum = -1;
        private DateTime lastVideoFrameTime = DateTime.Now;

        /// <summary>
        /// Runs every second on a thread-pool thread. New frames hide the "Connecting..." panel
        /// and show the picture box. Live video without a new frame for 5 seconds shows the
        /// connection failure with the Reconnect button, and the selected camera and channel are
        /// connected again, at most once every 10 seconds (lastReconnect).
        /// </summary>
        private void checkVideoData(object state)
        {
            if (!IsHandleCreated)
            {
                return;
            }
            try
            {
                if (oscar == null || !pic2Playing)
                {
                    lastVideoFrameTime = DateTime.Now;
                }
                else if (oscar.CurrentFrameNum != lastVideoFrameNum)
                {
                    lastVideoFrameNum = oscar.CurrentFrameNum;
                    lastVideoFrameTime = DateTime.Now;
                    Invoke(new MethodInvoker(() =>
                    {
                        HideInformPanel();
                        buttonReconnect.Visible = false;
                        pictureBox1.Visible = true;
                    }));
                }
                else if ((DateTime.Now - lastVideoFrameTime).TotalSeconds >= 5)
                {
                    Invoke(new MethodInvoker(() =>
                    {
                        SetConnectStatusLabel(connectionFailMsg);
                        circleProgress1.Visible = false;
                        buttonReconnect.Visible = true;
                        panel_inform.Visible = true;
                        if ((DateTime.Now - lastReconnect).TotalSeconds >= 10)
                        {
                            ConnectSelectedChannel();
                        }
                    }));
                }
            }
            catch (Exception ex)
            {
                Trace.WriteLine(ex);
            }
        }

        private void buttonReconnect_Click(object sender, EventArgs e)
        {
            SetConnectStatusLabel(MultilingualOperation.GetTransText("Connecting..."));
            buttonReconnect.Visible = false;
            circleProgress1.Visible = true;
            lastVideoFrameTime = DateTime.Now;
            ConnectSelectedChannel();
        }

        /// <summary>
        /// Connects the selected camera's selected channel again (SelectChannel asks for its
        /// profile, and UpdateURI hands the new address to oscar).
        /// </summary>
        private void ConnectSelectedChannel()
        {
            lastReconnect = DateTime.Now;
            // A stream that could not be opened at the start was never played.
            if (oscar != null && pic2Playing)
            {
                oscar.Play();
            }
            WiseDetectorForm form = ParentForm as WiseDetectorForm;
            SelectChannel(form != null ? form.selectChannel : 0);
        }
    }
}
