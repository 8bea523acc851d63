/*
 * Drives the running program's live video through the shared ProgramFixture: reconnect after a
 * stall, pausing and resuming for a snapshot, snapshot naming and cleanup, and image import
 * through the file dialog. Each test works in its own folder under WD_Objects next to the program,
 * created fresh by NewObject, and reaches the setup screen's handlers and fields by reflection on
 * the UI thread. Progress of the stream is measured by CurrentFrameNum, and WaitForFrames is how a
 * test confirms that video runs again before it ends. Handlers that open a dialog block the UI
 * thread, so ChooseFile starts its answering task before the click.
 */
using System;
using System.Drawing;
using System.IO;
using System.Linq;
using System.Threading.Tasks;
using System.Windows.Forms;
using WiseDetector.Common;
using WiseDetector.CustomUI;
using Xunit;

namespace WiseDetector.Tests
{
    /// <summary>
    /// Live video, reconnect, snapshot and image import against the camera stand-in.
    /// </summary>
    [Collection("Program")]
    public class VideoTests
    {
        private readonly ProgramFixture program;
        /// <summary>
        /// The same folder the screen uses for objects, found beside the assembly that holds
        /// LearnAndSetupControl.
        /// </summary>
        private readonly string objects = Path.Combine(Path.GetDirectoryName(typeof(LearnAndSetupControl).Assembly.Location), "WD_Objects");

        /// <summary>
        /// xUnit builds a new instance for each test, so every test starts only once video is up.
        /// </summary>
        public VideoTests(ProgramFixture program)
        {
            this.program = program;
            // Live video from the camera in DeviceInfo.txt, with the "Connecting..." panel gone.
            ProgramFixture.WaitFor(() => program.Get<ImageBoxEx>("pictureBox1").Image != null && !program.Get<Panel>("panel_inform").Visible, 60000);
        }

        /// <summary>
        /// Counts the frames received by the RTSP wrapper; the count stops rising while video is
        /// paused or stalled.
        /// </summary>
        private long FrameNum() => program.Get<OscarRTSPWrapper>("oscar").CurrentFrameNum;

        private bool Showing(string control) => program.Run(() => program.Get<Control>(control).Visible);

        private void WaitForFrames()
        {
            long before = FrameNum();
            // Video counts as running only after more than two new frames arrive, not just one,
            // and with the connecting panel hidden.
            ProgramFixture.WaitFor(() => FrameNum() > before + 2 && !Showing("panel_inform"), 30000);
        }

        [Fact]
        public void StalledVideoShowsConnectionFailedAndReconnectBringsItBack()
        {
            WaitForFrames();
            // Nothing listens on this port of the test range, so the video stops.
            program.Set("lastReconnect", DateTime.Now);
            // Switching the wrapper to an address with no listener stalls the stream.
            program.Get<OscarRTSPWrapper>("oscar").Reconnect("rtsp://127.0.0.1:18169/none", "admin", "x");
            ProgramFixture.WaitFor(() => Showing("buttonReconnect") && Showing("panel_inform"), 15000);
            Assert.Contains("Connection Failed", program.Get<Label>("connectStatusLabel").Text);

            // The button reconnects to the camera, not to the dead address, and hides itself once
            // frames flow.
            program.Call("buttonReconnect_Click", null, EventArgs.Empty);
            WaitForFrames();
            Assert.False(Showing("buttonReconnect"));

            // Without the button the control tries again by itself once lastReconnect is old.
            program.Set("lastReconnect", DateTime.MinValue);
            program.Get<OscarRTSPWrapper>("oscar").Reconnect("rtsp://127.0.0.1:18169/none", "admin", "x");
            // The button still appears, but frames return without it being pressed.
            ProgramFixture.WaitFor(() => Showing("buttonReconnect"), 15000);
            WaitForFrames();
        }

        private string NewObject(string name, string json)
        {
            // Each object is a folder of the same name; any leftover is deleted so the test starts
            // with an empty folder.
            string dir = Path.Combine(objects, name);
            if (Directory.Exists(dir))
            {
                Directory.Delete(dir, true);
            }
            Directory.CreateDirectory(dir);
            // A null json leaves the folder without a json file, a case that deleteSnapshot treats
            // differently.
            if (json != null)
            {
                File.WriteAllText(Path.Combine(dir, name + ".json"), json);
            }
            return dir;
        }

        private void Select(string name)
        {
            program.Call("GetObjectInDirectory", name);
            // The third column of the selected row in lvObj shows the object name.
            Assert.Equal(name, program.Run(() => program.Get<ListView>("lvObj").SelectedItems[0].SubItems[2].Text));
        }

        private string PauseButton() => program.Run(() => program.Get<Button>("button_pause").Text);

        [Fact]
        public void SnapshotWritesTheFrameAndPlayCleansUnusedSnapshots()
        {
            string dir = NewObject("vt_snap", null);
            Select("vt_snap");
            // With an object selected, the pause click saves the current frame as 0000.bmp and
            // freezes the picture.
            program.Call("button_pause_Click", null, EventArgs.Empty);

            Assert.Equal("Play", PauseButton());
            using (Bitmap saved = new Bitmap(Path.Combine(dir, "0000.bmp")))
            {
                Image shown = program.Get<ImageBoxEx>("pictureBox1").Image;
                Assert.Equal(saved.Size, shown.Size);
                // The saved file and the shown image match in size and at pixel (960,540); the
                // shown pixel is read through Run on the UI thread.
                Assert.Equal(saved.GetPixel(960, 540).ToArgb(), program.Run(() => ((Bitmap)shown).GetPixel(960, 540).ToArgb()));
            }
            long frame = FrameNum();
            System.Threading.Thread.Sleep(500);
            // No new frames in half a second means the stream itself is paused, not just the
            // picture.
            Assert.Equal(frame, FrameNum());

            // No model entry names 0000, so going back to live video removes it.
            File.WriteAllText(Path.Combine(dir, "vt_snap.json"), "{\"ModelDatas\":[]}");
            // The second click goes back to live video and removes snapshots that the json does
            // not name.
            program.Call("button_pause_Click", null, EventArgs.Empty);
            Assert.Equal("Snapshot", PauseButton());
            Assert.False(File.Exists(Path.Combine(dir, "0000.bmp")));
            WaitForFrames();
        }

        [Theory]
        [InlineData(new string[0], "0000")]
        [InlineData(new[] { "0000", "0001", "0002" }, "0003")]
        [InlineData(new[] { "0001" }, "0000")]
        public void SnapshotTakesTheFirstFreeName(string[] existing, string expected)
        {
            string dir = NewObject("vt_names", null);
            foreach (string name in existing)
            {
                // Empty files are enough, since only the names count.
                File.WriteAllText(Path.Combine(dir, name + ".bmp"), "");
            }
            // Names are four digits and the lowest free one wins: no files gives 0000, 0000 to
            // 0002 give 0003, and a lone 0001 leaves 0000 free.
            Assert.Equal(expected, program.Call("MakeSnapshotFile", "vt_names"));
        }

        [Theory]
        // Without the json no list of images to keep exists, so nothing goes.
        [InlineData(null, false, "0000.bmp 0001.bmp note.txt")]
        [InlineData("{\"ModelDatas\":null}", false, "0000.bmp 0001.bmp note.txt")]
        [InlineData("{\"ModelDatas\":[{\"SeletImage\":{\"Name\":\"0001\"}}]}", false, "0001.bmp note.txt")]
        [InlineData("{\"ModelDatas\":[]}", false, "note.txt")]
        // A reset keeps only the current capture image.
        [InlineData("{\"ModelDatas\":[{\"SeletImage\":{\"Name\":\"0000\"}}]}", true, "0001.bmp note.txt")]
        public void DeleteSnapshotKeepsOnlyNamedImages(string json, bool isReset, string left)
        {
            // CapImageName is 0001 in every case, and note.txt shows that files other than .bmp
            // are never removed.
            string dir = NewObject("vt_clean", json);
            foreach (string name in new[] { "0000.bmp", "0001.bmp", "note.txt" })
            {
                File.WriteAllText(Path.Combine(dir, name), "");
            }
            program.Set("CapImageName", "0001");
            // With isReset, only the current capture is kept, even when the json names another
            // image, as the last case shows with 0000 named and 0001 left.
            program.Call("deleteSnapshot", "vt_clean", isReset);
            // The json is left out and the names are sorted so the result compares as one string.
            string[] files = Directory.GetFiles(dir).Select(Path.GetFileName).Where(f => !f.EndsWith(".json")).OrderBy(f => f).ToArray();
            Assert.Equal(left, string.Join(" ", files));
        }

        /// <summary>
        /// Returns the first visible form that was not open in before, which is how a newly opened
        /// dialog or message box is found.
        /// </summary>
        private Form NewForm(Form[] before) => program.Run(() => Application.OpenForms.Cast<Form>().FirstOrDefault(f => !before.Contains(f) && f.Visible));

        /// <summary>
        /// Types the path into the next file dialog and presses its Open button; then closes the
        /// message box that follows within 5 seconds and hands on its text (null when none).
        /// </summary>
        private Task<string> ChooseFile(string path)
        {
            // Forms already open before the click are recorded here, so the file dialog and the
            // box after it can be told apart.
            Form[] before = program.Run(() => Application.OpenForms.Cast<Form>().ToArray());
            return Task.Run(() =>
            {
                Form dialog = null, box = null;
                ProgramFixture.WaitFor(() => (dialog = NewForm(before)) != null);
                program.Run(() =>
                {
                    Control[] controls = Descendants(dialog).ToArray();
                    // The file name is typed into the editable combo box, the one with DropDown
                    // style, found among all nested controls.
                    controls.OfType<ComboBox>().First(c => c.DropDownStyle == ComboBoxStyle.DropDown).Text = path;
                    controls.OfType<Button>().First(b => b.Text == "Open").PerformClick();
                });
                try
                {
                    // The file dialog is excluded too, so only a box opened after it counts; 5
                    // quiet seconds mean the import showed no message.
                    ProgramFixture.WaitFor(() => (box = NewForm(before.Concat(new[] { dialog }).ToArray())) != null, 5000);
                }
                catch (TimeoutException)
                {
                    return null;
                }
                return program.Run(() =>
                {
                    box.Close();
                    // Mono's message box draws its text itself.
                    return (string)box.GetType().GetField("msgbox_text", System.Reflection.BindingFlags.Instance | System.Reflection.BindingFlags.NonPublic).GetValue(box);
                });
            });
        }

        /// <summary>
        /// Depth-first: each child is listed before its own children.
        /// </summary>
        private static System.Collections.Generic.IEnumerable<Control> Descendants(Control control) =>
            control.Controls.Cast<Control>().SelectMany(c => new[] { c }.Concat(Descendants(c)));

        private static string Picture(int width, int height)
        {
            // The file name carries the size, and the imported .bmp keeps that name, as in
            // vt_1920x1080.bmp.
            string path = Path.Combine(Path.GetTempPath(), "vt_" + width + "x" + height + ".png");
            using (Bitmap bitmap = new Bitmap(width, height))
            using (Graphics g = Graphics.FromImage(bitmap))
            {
                // One flat colour, so any pixel of the shown image can be checked against navy.
                g.Clear(Color.Navy);
                bitmap.Save(path, System.Drawing.Imaging.ImageFormat.Png);
            }
            return path;
        }

        [Fact]
        public void ImportShowsA1920x1080ImageAndRefusesOtherSizes()
        {
            string dir = NewObject("vt_import", null);
            Select("vt_import");

            // ChooseFile starts before the click because the handler opens the file dialog, and
            // Call does not return until that dialog is closed.
            Task<string> refused = ChooseFile(Picture(640, 480));
            program.Call("ImageImportButton_Click", null, EventArgs.Empty);
            // A 640x480 image is refused with a message, and nothing is copied into the folder.
            Assert.Equal("Only images with 1920x1080 resolution are possible.", refused.Result);
            Assert.Empty(Directory.GetFiles(dir, "*.bmp"));

            Task<string> accepted = ChooseFile(Picture(1920, 1080));
            program.Call("ImageImportButton_Click", null, EventArgs.Empty);
            Assert.Null(accepted.Result);
            // An accepted image is saved as .bmp under its own name, and the screen pauses to show
            // it.
            Assert.True(File.Exists(Path.Combine(dir, "vt_1920x1080.bmp")));
            Assert.Equal("Play", PauseButton());
            Bitmap shown = (Bitmap)program.Get<ImageBoxEx>("pictureBox1").Image;
            Assert.Equal(new Size(1920, 1080), shown.Size);
            Assert.Equal(Color.Navy.ToArgb(), program.Run(() => shown.GetPixel(100, 100).ToArgb()));

            // Going back to live video leaves the screen as the other tests expect it.
            program.Call("button_pause_Click", null, EventArgs.Empty);
            WaitForFrames();
        }
    }
}
