/*
 * Tests the program's camera connection: listing cameras from Program.deviceInfoTxt, making sure a
 * channel has a profile named WiseDetector at 10 frames per second, and switching channels. The
 * first tests work against the camera from the list's first line, which the shared program
 * connects to at start. The later ones each start a local python camera script through Camera on
 * their own ports and MACs, read the requests it logs on standard error, and query its profile
 * list over HTTP. Tests that change the channel click channel 1 at the end.
 */
using System;
using System.Collections.Generic;
using System.Diagnostics;
using System.IO;
using System.Linq;
using System.Net;
using System.Net.Sockets;
using System.Windows.Forms;
using Newtonsoft.Json.Linq;
using WiseDetector.Common;
using WiseDetector.Common.EnumList;
using Xunit;

namespace WiseDetector.Tests
{
    [Collection("Program")]
    public class ConnectTests
    {
        private readonly ProgramFixture fixture;

        public ConnectTests(ProgramFixture fixture)
        {
            this.fixture = fixture;
        }

        /// <summary>
        /// A camera stand-in of the test's own on the given ports; its request log is kept.
        /// </summary>
        private sealed class Camera : IDisposable
        {
            /// <summary>
            /// The HTTP port; the RTSP port is always Port + 1.
            /// </summary>
            public readonly int Port;
            /// <summary>
            /// Filled from the script's standard error on another thread, so every access locks the
            /// list.
            /// </summary>
            public readonly List<string> Requests = new List<string>();
            private readonly Process process;

            public Camera(int port, string arguments)
            {
                Port = port;
                // The path climbs five folders up from the build output to the stubs folder.
                string script = Path.GetFullPath(Path.Combine(Application.StartupPath, "../../../../../stubs/camera/camera.py"));
                process = Process.Start(new ProcessStartInfo("/usr/bin/python3", string.Format("{0} --host 127.0.0.1 --http-port {1} --rtsp-port {2} --password admin1234 {3}", script, port, port + 1, arguments)) { UseShellExecute = false, RedirectStandardOutput = true, RedirectStandardError = true });
                // A null Data, which ends the stream, is logged as an empty line.
                process.ErrorDataReceived += (sender, e) => { lock (Requests) { Requests.Add(e.Data ?? ""); } };
                process.BeginErrorReadLine();
                // Returns only once the HTTP port accepts a TCP connection, so requests sent right
                // after construction reach the script.
                ProgramFixture.WaitFor(() =>
                {
                    try
                    {
                        new TcpClient("127.0.0.1", port).Close();
                        return true;
                    }
                    catch (SocketException)
                    {
                        return false;
                    }
                });
            }

            public bool Asked(string text)
            {
                lock (Requests)
                {
                    return Requests.Any(r => r.Contains(text));
                }
            }

            /// <summary>
            /// Kills the script and waits, so the process is gone before the test goes on.
            /// </summary>
            public void Dispose()
            {
                process.Kill();
                process.WaitForExit();
            }
        }

        /// <summary>
        /// Reads the video profiles of one channel as JSON from the stw-cgi media endpoint, using
        /// the user and password the script is started with.
        /// </summary>
        private static JObject Profiles(string ip, int port, int channel)
        {
            using (WebClient client = new WebClient { Credentials = new NetworkCredential("admin", "admin1234") })
            {
                return JObject.Parse(client.DownloadString(string.Format("http://{0}:{1}/stw-cgi/media.cgi?msubmenu=videoprofile&action=view&Channel={2}", ip, port, channel)));
            }
        }

        /// <summary>
        /// True if any property of the root object has Name WiseDetector and FrameRate 10.
        /// </summary>
        private static bool HasWiseDetectorAt10(JObject profiles)
        {
            return profiles.Properties().Any(p => (string)p.Value["Name"] == "WiseDetector" && (int)p.Value["FrameRate"] == 10);
        }

        /// <summary>
        /// HTTPS port 0 and RTSP port + 1 match what Camera starts. The MAC keys the device in the
        /// shared registry, so each test passes a new one.
        /// </summary>
        private static FensafenDevice Device(int port, string password, string mac)
        {
            FensafenDevice device = null;
            DeviceManagerSingleton.Instance.AddDevice("admin", password, "127.0.0.1", port.ToString(), "0", (port + 1).ToString(), false, mac, ref device);
            return device;
        }

        /// <summary>
        /// GetinitInfo reports to the control's Update, and the wait ends once the device lists its
        /// single channel.
        /// </summary>
        private FensafenDevice ConnectedDevice(int port, string mac)
        {
            FensafenDevice device = Device(port, "admin1234", mac);
            device.GetinitInfo(fixture.Control.Update);
            ProgramFixture.WaitFor(() => device.Channel.Count == 1);
            return device;
        }

        /// <summary>
        /// Fields of the list's first line: 0 is the address, 2 the HTTP port and 6 the MAC, in the
        /// same layout as the lines in MalformedListLineIsSkipped.
        /// </summary>
        private string[] ListedCamera => Program.deviceInfoTxt[0].Split(',');

        /// <summary>
        /// The list view shows one row per line, with the address as the text and the MAC in
        /// sub-item 6.
        /// </summary>
        [Fact]
        public void StartListsTheCamerasOfTheListFile()
        {
            Assert.Contains(fixture.Control, fixture.Form.Controls.Cast<Control>());
            ListView list = fixture.Get<ListView>("listView1");
            Assert.Equal(Program.deviceInfoTxt.Count, fixture.Run(() => list.Items.Count));
            Assert.Equal(ListedCamera[0], fixture.Run(() => list.Items[0].Text));
            Assert.Equal(ListedCamera[6], fixture.Run(() => list.Items[0].SubItems[6].Text));
        }

        /// <summary>
        /// Waits for the profile on channel 0, then for the camera list to hide and for oscar to be
        /// set.
        /// </summary>
        [Fact]
        public void StartGivesTheCameraAWiseDetectorProfileAndTakesItsVideoAddress()
        {
            ProgramFixture.WaitFor(() => HasWiseDetectorAt10(Profiles(ListedCamera[0], int.Parse(ListedCamera[2]), 0)));
            ListView list = fixture.Get<ListView>("listView1");
            ProgramFixture.WaitFor(() => !fixture.Run(() => list.Visible));
            // UpdateURI hands the address it received to the video wrapper.
            ProgramFixture.WaitFor(() => fixture.Get<object>("oscar") != null);
        }

        [Fact]
        public void ChannelButtonsFollowTheCameraAndSwitchTheChannel()
        {
            CheckBox[] buttons = new[] { "btnCh1", "btnCh2", "btnCh3", "btnCh4" }.Select(fixture.Get<CheckBox>).ToArray();
            ProgramFixture.WaitFor(() => fixture.Run(() => buttons.All(b => b.Visible)));
            // Once the channel buttons show, every button in the form's single Panel must be
            // enabled.
            Assert.True(fixture.Run(() => fixture.Form.Controls.OfType<Panel>().Single().Controls.OfType<Button>().All(b => b.Enabled)));

            fixture.Call("btnCh2_Click", null, EventArgs.Empty);
            Assert.Equal(new[] { false, true, false, false }, fixture.Run(() => buttons.Select(b => b.Checked).ToArray()));
            // selectChannel counts from zero, so the second button gives 1.
            Assert.Equal(1, fixture.Form.selectChannel);
            ProgramFixture.WaitFor(() => HasWiseDetectorAt10(Profiles(ListedCamera[0], int.Parse(ListedCamera[2]), 1)));
            fixture.Call("btnCh1_Click", null, EventArgs.Empty);
        }

        /// <summary>
        /// Against a new one-channel camera, GetProfile first adds the WiseDetector profile, then
        /// updates it to 10 fps, and only then asks for the stream address of profile 3. The
        /// trailing space in Profile=3 keeps it from matching a longer number.
        /// </summary>
        [Fact]
        public void MissingProfileIsMadeThenSetTo10FpsBeforeItsAddressIsTaken()
        {
            using (Camera camera = new Camera(18043, "--channels 1"))
            {
                FensafenDevice device = ConnectedDevice(camera.Port, "AA:00:00:00:03:01");

                device.GetProfile(fixture.Control.GetProfile, 0);
                ProgramFixture.WaitFor(() => camera.Asked("streamuri"));
                Assert.True(camera.Asked("action=add&Name=WiseDetector"));
                Assert.True(camera.Asked("action=update&FrameRate=10"));
                Assert.True(camera.Asked("Profile=3 "));
                Assert.True(HasWiseDetectorAt10(Profiles("127.0.0.1", camera.Port, 0)));
            }
            fixture.Call("btnCh1_Click", null, EventArgs.Empty);
        }

        /// <summary>
        /// The camera is limited to two profiles. The message box that follows the add is answered
        /// with OK, and the stream address is taken for profile 2 with no update sent.
        /// </summary>
        [Fact]
        public void FullProfileListFallsBackToProfile2()
        {
            using (Camera camera = new Camera(18045, "--channels 1 --max-profiles 2"))
            {
                FensafenDevice device = ConnectedDevice(camera.Port, "AA:00:00:00:03:02");
                var dialog = fixture.AnswerNextDialog(DialogResult.OK);
                device.GetProfile(fixture.Control.GetProfile, 0);
                dialog.Wait();
                ProgramFixture.WaitFor(() => camera.Asked("streamuri"));
                Assert.True(camera.Asked("action=add&Name=WiseDetector"));
                Assert.True(camera.Asked("Profile=2 "));
                Assert.False(camera.Asked("action=update"));
            }
            fixture.Call("btnCh1_Click", null, EventArgs.Empty);
        }

        /// <summary>
        /// GetProfile with a password the script refuses ends with the failure text in the status
        /// label; the old text is then put back.
        /// </summary>
        [Fact]
        public void WrongPasswordShowsTheProfileFailure()
        {
            using (Camera camera = new Camera(18047, "--channels 1"))
            {
                FensafenDevice device = Device(camera.Port, "wrong", "AA:00:00:00:03:03");
                Label status = fixture.Get<Label>("connectStatusLabel");
                string before = fixture.Run(() => status.Text);
                device.GetProfile(fixture.Control.GetProfile, 0);
                ProgramFixture.WaitFor(() => fixture.Run(() => status.Text) == "Failed to get profile information");
                fixture.Run(() => status.Text = before);
            }
        }

        /// <summary>
        /// Of the three lines, the middle one has only three fields. ReadFile adds rows for the two
        /// full lines, and the line after the short one is still registered. In finally the list is
        /// put back and the higher row index is removed first, so count stays valid.
        /// </summary>
        [Fact]
        public void MalformedListLineIsSkipped()
        {
            List<string> lines = Program.deviceInfoTxt;
            ListView list = fixture.Get<ListView>("listView1");
            int count = fixture.Run(() => list.Items.Count);
            // Fields in order: address, password, HTTP port, HTTPS port, RTSP port, HTTPS flag,
            // MAC.
            Program.deviceInfoTxt = new List<string> { "127.0.0.1,admin1234,18049,0,18050,False,AA:00:00:00:03:04", "127.0.0.1,admin1234,18049", "127.0.0.1,admin1234,18049,0,18050,False,AA:00:00:00:03:05" };
            try
            {
                fixture.Call("ReadFile");
                Assert.Equal(count + 2, fixture.Run(() => list.Items.Count));
                Assert.Equal("AA:00:00:00:03:04", fixture.Run(() => list.Items[count].SubItems[6].Text));
                Assert.Equal(FuncResult.Success, DeviceManagerSingleton.Instance.GetDevice("AA:00:00:00:03:05", out _));
            }
            finally
            {
                Program.deviceInfoTxt = lines;
                fixture.Run(() => { list.Items.RemoveAt(count + 1); list.Items.RemoveAt(count); });
            }
        }
    }
}
