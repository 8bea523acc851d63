using System;
using System.Diagnostics;
using System.Windows.Forms;
using WiseDetector.Common;
using WiseDetector.Common.EnumList;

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
                if (oscar == null || !pic2Playing || oscar.CurrentFrameNum == lastVideoFrameNum)
                {
                    if (oscar == null || !pic2Playing)
                    {
                        lastVideoFrameTime = DateTime.Now;
                    }
                    else if ((DateTime.Now - lastVideoFrameTime).TotalSeconds >= 5)
                    {
                        Invoke(new MethodInvoker(() =>
                        {
                            SetConnectStatusLabel(connectionFailMsg);
                            circleProgress1.Visible = false;
                            button1.Visible = true;
                            panel_inform.Visible = true;
                            if ((DateTime.Now - lastReconnect).TotalSeconds >= 10)
                            {
                                ConnectSelectedChannel();
                            }
                        }));
                    }
                    return;
                }
                lastVideoFrameNum = oscar.CurrentFrameNum;
                lastVideoFrameTime = DateTime.Now;
                Invoke(new MethodInvoker(() =>
                {
                    ay();
                    button1.Visible = false;
                    pictureBox1.Visible = true;
                }));
            }
            catch (Exception ex)
            {
                Trace.WriteLine(ex);
            }
        }

        private void btnReconnect_Click(object sender, EventArgs e)
        {
            SetConnectStatusLabel(MultilingualOperation.GetTransText("Connecting..."));
            button1.Visible = false;
            circleProgress1.Visible = true;
            lastVideoFrameTime = DateTime.Now;
            ConnectSelectedChannel();
        }

        /// <summary>
        /// Asks the selected camera for the selected channel's profiles again; GetProfile then
        /// fetches the RTSP address and UpdateURI hands it to oscar.
        /// </summary>
        private void ConnectSelectedChannel()
        {
            lastReconnect = DateTime.Now;
            FensafenDevice device;
            if (listView1.SelectedItems.Count == 0 || DeviceManagerSingleton.Instance.GetDevice(listView1.SelectedItems[0].SubItems[6].Text, out device) != FuncResult.Success)
            {
                return;
            }
            if (oscar != null && pic2Playing)
            {
                oscar.Play();
            }
            WiseDetectorForm form = ParentForm as WiseDetectorForm;
            device.GetProfile(GetProfile, form != null ? form.selectChannel : 0);
        }
    }
}
