/*
 * Checks the configuration file and the device registry without using the form. The language is
 * written to WDConfig.xml next to the executable, must not appear there as plain text, and must
 * read back the same. Devices are kept under their MAC in the shared DeviceManagerSingleton, so
 * each test uses its own MAC.
 */
using System.IO;
using System.Windows.Forms;
using WiseDetector.Common;
using WiseDetector.Common.EnumList;
using Xunit;

namespace WiseDetector.Tests
{
    public class ConfigAndDeviceTests
    {
        [Fact]
        public void LanguageIsSavedEncryptedAndLoadedBack()
        {
            string path = Path.Combine(Application.StartupPath, "WDConfig.xml");
            WDConfig config = new WDConfig { UserLanguage = "Korean" };
            Assert.Equal(FuncResult.Success, config.SaveConfiguration());
            Assert.DoesNotContain("Korean", File.ReadAllText(path));

            WDConfig loaded = new WDConfig();
            Assert.Equal(FuncResult.Success, loaded.LoadConfiguration());
            Assert.Equal("Korean", loaded.UserLanguage);
            File.Delete(path);
        }

        [Fact]
        public void DeviceIsAddedUnderItsMacAndFound()
        {
            FensafenDevice device = null;
            // Ports arrive as strings and are stored as numbers, as the Rtsp value of 554 shows;
            // the device set through ref is the same object later found by its MAC.
            Assert.Equal(FuncResult.Success, DeviceManagerSingleton.Instance.AddDevice("admin", "pw", "127.0.0.1", "80", "443", "554", false, "AA:00:00:00:00:01", ref device));
            Assert.Equal(FuncResult.Success, DeviceManagerSingleton.Instance.GetDevice("AA:00:00:00:00:01", out FensafenDevice found));
            Assert.Same(device, found);
            Assert.Equal(554, found.Network.Rtsp);
            Assert.Equal(FuncResult.DeviceNotFound, DeviceManagerSingleton.Instance.GetDevice("AA:00:00:00:00:02", out _));
        }

        [Fact]
        public void NoDeviceIsListedWithoutItsCredentialsAndPorts()
        {
            FensafenDevice first = null, again = null, bad = null;
            DeviceManagerSingleton.Instance.AddDevice("admin", "pw", "127.0.0.1", "80", "443", "554", false, "AA:00:00:00:00:03", ref first);
            // Adding a MAC that already exists returns AlreadyExist, yet the stored device takes
            // the new credentials, address, ports and HTTPS flag, as the next assert shows.
            Assert.Equal(FuncResult.AlreadyExist, DeviceManagerSingleton.Instance.AddDevice("admin", "pw2", "127.0.0.2", "81", "444", "555", true, "AA:00:00:00:00:03", ref again));
            DeviceManagerSingleton.Instance.GetDevice("AA:00:00:00:00:03", out FensafenDevice found);
            Assert.Equal(new object[] { "admin", "pw2", "127.0.0.2", 81, 444, 555, true },
                new object[] { found.UserId, found.Password, found.Network.IPAddress, found.Network.Http, found.Network.Https, found.Network.Rtsp, found.Network.IsHttps });

            // A port that is not a number makes AddDevice throw FormatException, and no device is
            // left under that MAC.
            Assert.Throws<System.FormatException>(() => DeviceManagerSingleton.Instance.AddDevice("admin", "pw", "127.0.0.1", "http", "443", "554", false, "AA:00:00:00:00:04", ref bad));
            Assert.Equal(FuncResult.DeviceNotFound, DeviceManagerSingleton.Instance.GetDevice("AA:00:00:00:00:04", out _));
        }
    }
}
