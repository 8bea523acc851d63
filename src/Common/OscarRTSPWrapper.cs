using System;
using System.Diagnostics;
using System.Drawing;
using System.Drawing.Imaging;
using System.IO;
using System.Runtime.InteropServices;
using System.Text.RegularExpressions;
using System.Threading;
using WiseDetector.CustomUI;

namespace WiseDetector.Common
{
    /// <summary>
    /// Reads a camera's RTSP stream and hands each decoded frame on through videoEvent. The
    /// stream is decoded by the ffmpeg program, which writes raw BGR24 frames to its standard
    /// output; the frame size is read from the stream description it prints on standard error.
    /// </summary>
    public class OscarRTSPWrapper
    {
        public event Action<byte[]> videoEvent;

        /// <summary>The stream number of the last frame handed on, -1 before the first.</summary>
        public long CurrentFrameNum = -1;
        /// <summary>The number of frames read from the stream.</summary>
        public long StreamFrameNum;

        private string url;
        private string user;
        private string password;
        private ImageBoxEx imageBox;
        private Process ffmpeg;
        private int width;
        private bool playing;
        private readonly ManualResetEvent opened = new ManualResetEvent(false);

        public OscarRTSPWrapper(string url, string user, string password, ImageBoxEx imageBox)
        {
            this.url = url;
            this.user = user;
            this.password = password;
            this.imageBox = imageBox;
        }

        /// <summary>
        /// Opens the stream and waits up to 10 seconds for its frame size; false when the stream
        /// could not be opened.
        /// </summary>
        public bool Init_Video()
        {
            Start();
            return opened.WaitOne(10000) && width > 0;
        }

        public void Play()
        {
            playing = true;
        }

        /// <summary>
        /// The stream goes on being read, but no frame is handed on until Play.
        /// </summary>
        public void Pause()
        {
            playing = false;
        }

        public void Reconnect(string url, string user, string password)
        {
            this.url = url;
            this.user = user;
            this.password = password;
            Start();
        }

        public Bitmap CopyDataToBitmap(byte[] data)
        {
            int w = width, h = data.Length / (w * 3);
            Bitmap bitmap = new Bitmap(w, h, PixelFormat.Format24bppRgb);
            BitmapData bits = bitmap.LockBits(new Rectangle(0, 0, w, h), ImageLockMode.WriteOnly, PixelFormat.Format24bppRgb);
            // Rows of the bitmap may be padded to a multiple of 4 bytes.
            for (int y = 0; y < h; y++)
            {
                Marshal.Copy(data, y * w * 3, bits.Scan0 + y * bits.Stride, w * 3);
            }
            bitmap.UnlockBits(bits);
            return bitmap;
        }

        /// <summary>
        /// Stops the running ffmpeg, if any, and starts one on the current address.
        /// </summary>
        private void Start()
        {
            if (ffmpeg != null)
            {
                try
                {
                    ffmpeg.Kill();
                }
                catch (InvalidOperationException ex)
                {
                    Trace.WriteLine(ex.Message);
                }
            }
            opened.Reset();
            UriBuilder uri = new UriBuilder(url) { UserName = Uri.EscapeDataString(user ?? ""), Password = Uri.EscapeDataString(password ?? "") };
            Process process = new Process();
            process.StartInfo = new ProcessStartInfo("ffmpeg", "-nostdin -nostats -rtsp_transport tcp -i \"" + uri.Uri.AbsoluteUri + "\" -an -f rawvideo -pix_fmt bgr24 -")
            {
                UseShellExecute = false,
                RedirectStandardOutput = true,
                RedirectStandardError = true
            };
            ffmpeg = process;
            process.Start();
            new Thread(() => ReadFrames(process)) { IsBackground = true }.Start();
        }

        private void ReadFrames(Process process)
        {
            Match size = Match.Empty;
            string line;
            while (!size.Success && (line = process.StandardError.ReadLine()) != null)
            {
                size = Regex.Match(line, @"Video: .*?, (\d+)x(\d+)");
            }
            if (process != ffmpeg)
            {
                return;
            }
            if (!size.Success)
            {
                opened.Set();
                Trace.WriteLine("Video stream could not be opened: " + url);
                return;
            }
            width = int.Parse(size.Groups[1].Value);
            opened.Set();
            // The rest of standard error is read so that ffmpeg never waits on a full pipe.
            process.StandardError.ReadToEndAsync();
            Stream output = process.StandardOutput.BaseStream;
            byte[] frame = new byte[width * int.Parse(size.Groups[2].Value) * 3];
            int got = 0, n;
            while (process == ffmpeg && (n = output.Read(frame, got, frame.Length - got)) > 0)
            {
                got += n;
                if (got < frame.Length)
                {
                    continue;
                }
                StreamFrameNum++;
                if (playing)
                {
                    byte[] data = frame;
                    long number = StreamFrameNum;
                    frame = new byte[frame.Length];
                    try
                    {
                        // Handed on from the image box's thread, where Play and Pause are called,
                        // so no frame follows a Pause.
                        imageBox.Invoke(new Action(() =>
                        {
                            if (playing)
                            {
                                CurrentFrameNum = number;
                                videoEvent?.Invoke(data);
                            }
                        }));
                    }
                    catch (Exception ex)
                    {
                        Trace.WriteLine(ex);
                    }
                }
                got = 0;
            }
        }
    }
}
