using System;
using System.Drawing;
using WiseDetector.CustomUI;

namespace WiseDetector.Common
{
    /// <summary>
    /// Reads a camera's RTSP stream and hands each decoded frame on through videoEvent.
    /// </summary>
    public class OscarRTSPWrapper
    {
        public event Action<byte[]> videoEvent;

        public long CurrentFrameNum = -1;
        public long StreamFrameNum;

        private string url;
        private string user;
        private string password;
        private ImageBoxEx imageBox;

        public OscarRTSPWrapper(string url, string user, string password, ImageBoxEx imageBox)
        {
            this.url = url;
            this.user = user;
            this.password = password;
            this.imageBox = imageBox;
        }

        public bool Init_Video() { throw new NotImplementedException("issue 4"); }

        public void Play() { throw new NotImplementedException("issue 4"); }

        public void Pause() { throw new NotImplementedException("issue 4"); }

        public void Reconnect(string url, string user, string password) { throw new NotImplementedException("issue 4"); }

        public Bitmap CopyDataToBitmap(byte[] data) { throw new NotImplementedException("issue 4"); }
    }
}
