using System;
using System.Collections.Generic;

namespace WiseDetector.Common
{
    /// <summary>
    /// Each request ends in a callback with the device, the camera's answer (or "Fail") and an
    /// argument such as the channel index.
    /// </summary>
    public delegate void DeviceCallback(FensafenDevice device, string resultMessage, object arg);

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
        public int MaxChannel;
        public List<DeviceChannel> Channel = new List<DeviceChannel>();

        public static FensafenDevice DeviceFactory()
        {
            return new FensafenDevice();
        }

        public void GetinitInfo(DeviceCallback callback) { throw new NotImplementedException("issue 3"); }

        public void InitChannel() { throw new NotImplementedException("issue 3"); }

        public void GetDeviceInfo(DeviceCallback callback) { throw new NotImplementedException("issue 3"); }

        public void GetAttributesOpenApp(DeviceCallback callback) { throw new NotImplementedException("issue 3"); }

        public void GetProfile(DeviceCallback callback, int channel) { throw new NotImplementedException("issue 3"); }

        public void SetProfile(DeviceCallback callback, int channel) { throw new NotImplementedException("issue 3"); }

        public void UpdateProfile(DeviceCallback callback, int channel, int profile) { throw new NotImplementedException("issue 3"); }

        public void GetRtspUrl(DeviceCallback callback, int channel, int profile) { throw new NotImplementedException("issue 3"); }
    }
}
