using System;
using System.Collections.Generic;
using System.Diagnostics;
using WiseDetector.Common.EnumList;
using Newtonsoft.Json.Linq;
using Newtonsoft.Json;

namespace WiseDetector.Common
{
    /// <summary>
    /// singleton class for device management
    /// </summary>
    public sealed class DeviceManagerSingleton
    {
        // singleton instance
        private static DeviceManagerSingleton _instance = null;
        /// <summary>
        /// Guards only the creation of the instance. The device list is guarded by _publicLock
        /// (Locker) instead.
        /// </summary>
        private static readonly object _padlock = new object();

        // wisedevice list
        private Dictionary<string, FensafenDevice> _deviceList;

        // public lock object
        private static object _publicLock = new object();

        // hide constructor
        private DeviceManagerSingleton()
        {
            _deviceList = new Dictionary<string, FensafenDevice>();
        }

        // instance getter
        public static DeviceManagerSingleton Instance
        {
            get
            {
                // Locking on every read keeps two threads from each creating an instance on first
                // use.
                lock (_padlock)
                {
                    if (_instance == null)
                    {
                        _instance = new DeviceManagerSingleton();
                    }
                    return _instance;
                }
            }
        }
        /// <summary>
        /// This is the shared lock for the device list. Callers that read or iterate the list
        /// outside this class must lock on this same object.
        /// </summary>
        public object Locker
        {
            get { return _publicLock; }
        }
        /// <summary>
        /// Add new device keyed by its MAC address; if the key already exists the value is replaced by the new wisedevice
        /// </summary>
        /// <param name="macAddr"> MAC address used as the key of the wisedevice</param>
        /// <param name="refDevice"> wisedevice object will be added, created when null</param>
        /// <returns>
        /// Success : Successfully added,
        /// AlreadyExist : key is already existed but device is updated,
        /// InvalidArgument : key is null      
        /// </returns>
        public FuncResult AddDevice(string id, string pw, string ip, string httpPort, string httpsPort, string rtsp, bool isHttps, string macAddr, ref FensafenDevice refDevice)
        {
            // A null reference is replaced with a new device, and the caller's variable then
            // points to it through ref.
            if (refDevice == null)
            {
                refDevice = FensafenDevice.DeviceFactory();
            }

            // The MAC is set before the lock and before any check, so even a failed call leaves it
            // on the passed device.
            refDevice.Network.MacAddress = macAddr;

            // The list is read and written only under the lock, and a device is put in it only
            // once its credentials, address and ports are set.
            lock (Locker)
            {
                try
                {
                    refDevice.UserId = id;
                    refDevice.Password = pw;
                    refDevice.Network.IPAddress = ip;
                    // Convert.ToInt32 turns a null port string into 0.
                    refDevice.Network.Http = Convert.ToInt32(httpPort);
                    refDevice.Network.Https = Convert.ToInt32(httpsPort);
                    refDevice.Network.Rtsp = Convert.ToInt32(rtsp);
                    refDevice.Network.IsHttps = isHttps;

                    // A known MAC with a different IP is overwritten here. Add below still throws
                    // for the existing key, so both cases end as AlreadyExist.
                    if (_deviceList.ContainsKey(refDevice.Network.MacAddress)
                        && !_deviceList[refDevice.Network.MacAddress].Network.IPAddress.Equals(refDevice.Network.IPAddress))
                    {
                        _deviceList[refDevice.Network.MacAddress] = refDevice;
                    }

                    _deviceList.Add(refDevice.Network.MacAddress, refDevice);
                    return FuncResult.Success;
                }
                catch (ArgumentNullException exp)
                {
                    // ArgumentNullException derives from ArgumentException, so this catch must
                    // stay ahead of the next one. A null MAC key lands here.
                    Trace.WriteLine(exp);
                    return FuncResult.InvalidArgument;
                }
                catch (ArgumentException exp)
                {
                    // Add throws ArgumentException on a duplicate key. The stored device is
                    // replaced by the new one, so the latest call for a MAC always wins.
                    _deviceList[refDevice.Network.MacAddress] = refDevice;
                    return FuncResult.AlreadyExist;
                }
            }
        }
        
        /// <summary>
        /// Get wisedevice object of given key
        /// </summary>
        /// <param name="key"> key of wisedevice to get </param>
        /// <param name="outDevice"> wisedevice object [Out Paramter] </param>
        /// <returns>
        /// Success : successfully got its value,
        /// DeviceNotFound : device which has specified key is not found,
        /// InvalidArgument : key is null      
        /// </returns>
        public FuncResult GetDevice(string key, out FensafenDevice outDevice)
        {
           
            lock (Locker)
            {
                try
                {
                    // A null key makes TryGetValue throw ArgumentNullException, which is reported
                    // as InvalidArgument.
                    if (_deviceList.TryGetValue(key, out outDevice))
                    {
                        return FuncResult.Success;
                    }
                    else
                    {
                    
                        return FuncResult.DeviceNotFound;
                    }
                }
                catch (ArgumentNullException exp)
                {
                    Trace.WriteLine(exp);
                    // An out parameter must be assigned on every return path, and the throw leaves
                    // it unassigned.
                    outDevice = null;
                    return FuncResult.InvalidArgument;
                }
            }
        }
        /// <summary>
        /// Get the list of all wisedevice objects
        /// </summary>
        /// <param name="lstOutDevice"> wisedevice list [Out Paramter] </param>
        /// <returns>
        /// Success : successfully got the list,
        /// DeviceNotFound : list is not available
        /// </returns>
        public FuncResult GetListDevice(out Dictionary<string, FensafenDevice> lstOutDevice)
        {
            try
            {
                // The live dictionary is handed out without a copy and without taking Locker.
                // Iterate it inside lock (Locker) so AddDevice cannot change it mid-loop.
                lstOutDevice = _deviceList;

                if (lstOutDevice != null)
                {
                    return FuncResult.Success;
                }
                else
                {
                    return FuncResult.DeviceNotFound;
                }
            }
            catch (ArgumentNullException exp)
            {
                Trace.WriteLine(exp);
                lstOutDevice = null;
                return FuncResult.InvalidArgument;
            }
        }
        

    }
}
