/*
 * Keeps a camera's address, login, channel count and per-channel video profiles, and queries the
 * camera with authenticated HTTP or HTTPS GETs. Each request method hands a function to Run, which
 * runs it on a pool task where Send performs the GETs, then calls the callback with the answer, or
 * "Fail" if anything threw. Callbacks therefore arrive off the caller's thread. GetinitInfo sets
 * MaxChannel, InitChannel then builds that many channels, and only then can ReadProfiles store
 * profiles.
 */
using System;
using System.Collections.Generic;
using System.Diagnostics;
using System.Net;
using System.Threading.Tasks;
using Newtonsoft.Json;
using Newtonsoft.Json.Linq;

namespace WiseDetector.Common
{
    /// <summary>
    /// Each request ends in a callback with the device, the camera's answer (or "Fail") and an
    /// argument such as the channel index.
    /// </summary>
    public delegate void DeviceCallback(FensafenDevice device, string resultMessage, object arg);

    /// <summary>
    /// Http and Https hold port numbers; Send uses one or the other according to IsHttps.
    /// </summary>
    public class DeviceNetwork
    {
        public string MacAddress;
        public string IPAddress = "";
        public int Http;
        public int Https;
        public int Rtsp;
        public bool IsHttps;
    }

    public class VideoProfile
    {
        public string Name;
        public string Resolution;
        public int FrameRate;
    }

    public class DeviceChannel
    {
        public Dictionary<int, VideoProfile> Profiles = new Dictionary<int, VideoProfile>();
    }

    /// <summary>
    /// A network camera reached over HTTP(S) on the SunapiURL paths.
    /// </summary>
    public class FensafenDevice
    {
        public DeviceNetwork Network = new DeviceNetwork();
        public string UserId;
        public string Password;
        /// <summary>
        /// Filled by GetinitInfo; InitChannel creates this many entries in Channel.
        /// </summary>
        public int MaxChannel;
        public List<DeviceChannel> Channel = new List<DeviceChannel>();

        public static FensafenDevice DeviceFactory()
        {
            return new FensafenDevice();
        }

        public void GetinitInfo(DeviceCallback callback)
        {
            Run(callback, null, () =>
            {
                // The callback gets the init answer, but a failed or unparsable attributes answer
                // throws after it, which turns the result into "Fail" and leaves MaxChannel
                // unchanged.
                string answer = Send(SunapiURL.initcgi);
                MaxChannel = JObject.Parse(Send(SunapiURL.GetAttributesCgis))["MaxChannel"].Value<int>();
                return answer;
            });
        }

        public void InitChannel()
        {
            List<DeviceChannel> channels = new List<DeviceChannel>();
            for (int i = 0; i < MaxChannel; i++)
            {
                channels.Add(new DeviceChannel());
            }
            // The old list is replaced, not grown, so profiles stored earlier are dropped; a
            // MaxChannel of 0 leaves Channel empty.
            Channel = channels;
        }

        public void GetDeviceInfo(DeviceCallback callback)
        {
            Run(callback, null, () => Send(SunapiURL.GetDeviceInfo));
        }

        public void GetAttributesOpenApp(DeviceCallback callback)
        {
            Run(callback, null, () => Send(SunapiURL.GetAttributesOpenAppCgis));
        }

        public void GetProfile(DeviceCallback callback, int channel)
        {
            Run(callback, channel, () => ReadProfiles(channel));
        }

        public void SetProfile(DeviceCallback callback, int channel)
        {
            Run(callback, channel, () => Send(string.Format(SunapiURL.AddProfile, "WiseDetector", channel)));
        }

        public void UpdateProfile(DeviceCallback callback, int channel, int profile)
        {
            Run(callback, channel, () =>
            {
                string answer = Send(string.Format(SunapiURL.UpdateProfile, channel, profile));
                // An answer containing "NG" is passed on as is; otherwise the profiles are read
                // again and the callback gets "OK".
                return answer.Contains("NG") ? answer : ReadProfiles(channel);
            });
        }

        public void GetRtspUrl(DeviceCallback callback, int channel, int profile)
        {
            // Only the URL field of the camera's JSON answer reaches the callback.
            Run(callback, channel, () => JObject.Parse(Send(string.Format(SunapiURL.GetRtspUrl, channel, profile)))["URL"].Value<string>());
        }

        /// <summary>
        /// Reads the channel's profiles; a channel not yet known keeps none.
        /// </summary>
        private string ReadProfiles(int channel)
        {
            Dictionary<int, VideoProfile> profiles = JsonConvert.DeserializeObject<Dictionary<int, VideoProfile>>(Send(string.Format(SunapiURL.GetProfile, channel)));
            // A channel at or past Channel.Count, such as 3 when InitChannel made 2, has its
            // profiles read and dropped but still answers "OK"; a negative channel throws here and
            // ends in "Fail".
            if (channel < Channel.Count)
            {
                Channel[channel].Profiles = profiles;
            }
            return "OK";
        }

        /// <summary>
        /// Sends a GET with the device's user and password and returns the body; throws when the
        /// camera can't be reached or refuses.
        /// </summary>
        private string Send(string path)
        {
            // Scheme and port both follow IsHttps, such as http with Network.Http; the path goes
            // right after the port, so it needs its own leading slash.
            string url = string.Format("{0}://{1}:{2}{3}", Network.IsHttps ? "https" : "http", Network.IPAddress, Network.IsHttps ? Network.Https : Network.Http, path);
            using (WebClient client = new WebClient())
            {
                client.Credentials = new NetworkCredential(UserId, Password);
                return client.DownloadString(url);
            }
        }

        /// <summary>
        /// Runs a request off the calling thread and hands its answer, or "Fail", to the callback.
        /// </summary>
        private void Run(DeviceCallback callback, object arg, Func<string> request)
        {
            Task.Run(() =>
            {
                string message;
                try
                {
                    message = request();
                }
                catch (Exception ex)
                {
                    Trace.WriteLine(ex);
                    message = "Fail";
                }
                // This runs on the pool thread, so UI callers must marshal; an exception from the
                // callback itself faults the task and is only traced by the continuation.
                callback(this, message, arg);
            }).ContinueWith(task => Trace.WriteLine(task.Exception), TaskContinuationOptions.OnlyOnFaulted);
        }
    }
}
