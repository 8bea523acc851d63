/*
 * Exercises the native detector in two ways: directly through the wisedet_alg functions, and
 * through the running program's setup screen by reflection on the shared ProgramFixture. Frames
 * builds synthetic 640x360 BGR byte buffers with 64x64 two-colour objects and trains a detector on
 * them, pinning each buffer only for the length of the native call. DetectorRuleTests covers model
 * export, validation, import and sensitivity on detectors it creates itself. TrainTests and
 * ProgressDialogTests drive handlers such as Learn_Click and buttonReset_Click on the UI thread.
 * Each TrainTests case first calls Snapshot to set up an object folder and a paused frame, and
 * Dispose returns the screen to live video afterwards.
 */
using System;
using System.Collections.Generic;
using System.Drawing;
using System.IO;
using System.Linq;
using System.Runtime.InteropServices;
using System.Windows.Forms;
using Newtonsoft.Json;
using OpenCvSharp;
using WiseDetector.Common;
using WiseDetector.CustomUI;
using Xunit;
using static WiseDetector.LearnAndSetupControl;

namespace WiseDetector.Tests
{
    /// <summary>
    /// Frames for the detector: grey, with 64x64 objects red above the split row and blue below
    /// (32 is the object itself).
    /// </summary>
    internal static class Frames
    {
        /// <summary>
        /// Every buffer holds Width*Height pixels at three bytes each, so 640*360*3 = 691200 bytes,
        /// and the detector is told this size through setTrainingSize.
        /// </summary>
        public const int Width = 640, Height = 360;

        /// <summary>
        /// Each tuple gives the object's top-left corner and the row within it, from 0 to 64, where
        /// red ends. An object must lie wholly inside the frame: a column past 639 wraps into the
        /// next row, and a row past 359 runs off the array.
        /// </summary>
        public static byte[] Make(params (int x, int y, int split)[] objects)
        {
            // The background is mid grey, 128 in every channel.
            byte[] frame = Enumerable.Repeat((byte)128, Width * Height * 3).ToArray();
            foreach (var o in objects)
            {
                for (int y = 0; y < 64; y++)
                {
                    for (int x = 0; x < 64; x++)
                    {
                        // Bytes are in blue, green, red order, so {30,30,200} is red and
                        // {200,40,30} is blue. For (64,64,32), rows 64 to 95 are red and rows 96
                        // to 127 are blue.
                        byte[] bgr = y < o.split ? new byte[] { 30, 30, 200 } : new byte[] { 200, 40, 30 };
                        for (int c = 0; c < 3; c++)
                        {
                            // Row-major index: for pixel (65,64), channel 2, this is
                            // (64*640+65)*3+2 = 123077.
                            frame[((o.y + y) * Width + o.x + x) * 3 + c] = bgr[c];
                        }
                    }
                }
            }
            return frame;
        }

        /// <summary>
        /// Label 1 marks a positive sample and -1 a negative one, as the sample counts read back in
        /// ModelFileIsValidatedBeforeImport show.
        /// </summary>
        public static WISEDET_BOX_ALTER_T Box(int x, int y, int label) => new WISEDET_BOX_ALTER_T { x = x, y = y, width = 64, height = 64, label = label };

        public static void Train(IntPtr alg, byte[] frame, params WISEDET_BOX_ALTER_T[] boxes)
        {
            // The array is pinned so the garbage collector cannot move it while native code reads
            // through the raw address.
            GCHandle pin = GCHandle.Alloc(frame, GCHandleType.Pinned);
            // Zero is the success code for these calls, and the training size is set before the
            // boxes are handed over.
            Assert.Equal(0UL, wisedet_alg_setTrainingSize(alg, Width, Height));
            Assert.Equal(0UL, wisedet_alg_setDetector_ptr(alg, pin.AddrOfPinnedObject(), boxes, boxes.Length));
            pin.Free();
        }

        public static bool Trained(IntPtr alg)
        {
            // The return code is ignored here; only the out flag is used.
            wisedet_alg_istraied(alg, out bool trained);
            return trained;
        }
    }

    public class DetectorRuleTests
    {
        private static IntPtr NewDetector()
        {
            wisedet_alg_create(out IntPtr alg);
            wisedet_alg_init(alg);
            return alg;
        }

        private static List<WISEDET_BOX_ALTER_T> Detect(IntPtr alg, byte[] frame, uint sensitivity)
        {
            Assert.Equal(0UL, wisedet_alg_setSensitivity(alg, sensitivity));
            GCHandle pin = GCHandle.Alloc(frame, GCHandleType.Pinned);
            Assert.Equal(0UL, wisedet_alg_runDetector_ptr(alg, pin.AddrOfPinnedObject(), out IntPtr found, out int count));
            pin.Free();
            // Reads count records laid out back to back, 32 bytes apart, which is the record size
            // this code takes WISEDET_BOX_ALTER_T to have.
            return Enumerable.Range(0, count).Select(i => Marshal.PtrToStructure<WISEDET_BOX_ALTER_T>(found + i * 32)).ToList();
        }

        [Fact]
        public void ModelFileIsValidatedBeforeImport()
        {
            string dir = Path.Combine(Path.GetTempPath(), "wisedet_model");
            Directory.CreateDirectory(dir);
            IntPtr alg = NewDetector();
            // One positive over the drawn object and one negative over plain grey at (320,200)
            // give one sample of each kind.
            Frames.Train(alg, Frames.Make((64, 64, 32)), Frames.Box(64, 64, 1), Frames.Box(320, 200, -1));
            // The program hands Windows paths over: backslashes separate folders.
            Assert.Equal(0UL, wisedet_alg_exportModel_bstr(alg, dir + "\\good.bin"));
            byte[] good = File.ReadAllBytes(Path.Combine(dir, "good.bin"));
            // short.bin is the good model minus its last byte, text.bin is not a model at all, and
            // missing.bin is never written, so validation must reject a truncated file, foreign
            // content and an absent path alike.
            File.WriteAllBytes(Path.Combine(dir, "short.bin"), good.Take(good.Length - 1).ToArray());
            File.WriteAllText(Path.Combine(dir, "text.bin"), "not a model");

            // A second detector that has never been trained, so any trained state after the
            // imports can only come from a model file.
            IntPtr other = NewDetector();
            foreach (string bad in new[] { "short.bin", "text.bin", "missing.bin" })
            {
                Assert.NotEqual(0UL, wisedet_alg_checkModelValidation_bstr(other, Path.Combine(dir, bad)));
                Assert.NotEqual(0UL, wisedet_alg_importModel_bstr(other, Path.Combine(dir, bad)));
            }
            // Failed imports leave the detector untrained.
            Assert.False(Frames.Trained(other));

            Assert.Equal(0UL, wisedet_alg_checkModelValidation_bstr(other, Path.Combine(dir, "good.bin")));
            Assert.Equal(0UL, wisedet_alg_importModel_bstr(other, Path.Combine(dir, "good.bin")));
            Assert.True(Frames.Trained(other));
            int pos = 0, neg = 0;
            wisedet_alg_temp_getNumofSamples(other, ref pos, ref neg);
            // The imported model carries its samples: one positive and one negative, matching the
            // boxes trained on the first detector.
            Assert.Equal((1, 1), (pos, neg));
            wisedet_alg_getSamples_ptr(other, out IntPtr samples, out int count);
            WISEDET_BOX_ALTER_T first = Marshal.PtrToStructure<WISEDET_BOX_ALTER_T>(samples);
            // The first sample returned is the positive box exactly as it was given to Train.
            Assert.Equal((64, 64, 64, 64, 1), (first.x, first.y, first.width, first.height, first.label));
            Directory.Delete(dir, true);
        }

        [Fact]
        public void HigherSensitivityFindsMoreAndWhatLooksNegativeIsDropped()
        {
            IntPtr alg = NewDetector();
            // Trained on the positive alone, so no negative is known yet.
            Frames.Train(alg, Frames.Make((64, 64, 32)), Frames.Box(64, 64, 1));
            // The object itself and one split lower (likeness 0.77).
            byte[] frame = Frames.Make((128, 64, 32), (384, 160, 56));

            // At sensitivity 1 and 40, only the exact copy at (128,64) is found.
            Assert.Single(Detect(alg, frame, 1));
            Assert.Single(Detect(alg, frame, 40));
            List<WISEDET_BOX_ALTER_T> found = Detect(alg, frame, 70);
            // At 70 the second object shows too, reported at y 184 rather than 160. A box at 184
            // covers red rows 184 to 215, blue rows 216 to 223 and grey below, so its top 32 rows
            // are red, as in the trained object.
            Assert.Equal(new[] { (128, 64), (384, 184) }, found.Select(b => (b.x, b.y)));
            // The exact copy scores higher than the partial match.
            Assert.True(found[0].conf > found[1].conf);
            // Red top half first, blue next, as indexes of the nine palette colours.
            Assert.Equal((3, 7), (found[0].color1, found[0].color2));

            // Adding the found box as a negative on the same frame makes the detector drop it,
            // while the exact copy at (128,64) stays.
            Frames.Train(alg, frame, Frames.Box(384, 184, -1));
            Assert.Single(Detect(alg, frame, 70));
        }
    }

    /// <summary>
    /// The class runs in the Program collection, so it shares the one running program with the
    /// other classes and never overlaps them; each case must leave the screen as it found it.
    /// </summary>
    [Collection("Program")]
    public class TrainTests : IDisposable
    {
        private readonly ProgramFixture fx;
        private readonly string status;
        private string dir;

        public TrainTests(ProgramFixture fx)
        {
            this.fx = fx;
            // The status label text is saved for each test so Dispose can put it back.
            status = fx.Run(() => fx.Get<Label>("connectStatusLabel").Text);
        }

        /// <summary>
        /// Back to live video with a fresh detector, the status text as it was, the object gone.
        /// </summary>
        public void Dispose()
        {
            // Setting pic2Playing back to true undoes the paused state that Snapshot sets, and
            // InitWiseDetector drops whatever training the test left in _pAlg.
            fx.Set("pic2Playing", true);
            fx.Call("InitWiseDetector");
            fx.Run(() => fx.Get<Label>("connectStatusLabel").Text = status);
            // dir is set by Snapshot, which every test here calls first.
            Directory.Delete(dir, true);
        }

        /// <summary>
        /// A selected object with an empty json, a fresh detector and a snapshot "0000" of the
        /// frame on screen, as after Snapshot.
        /// </summary>
        private void Snapshot(string name, byte[] frame)
        {
            // The object folder lives under the program's objectDirPath and is named after the
            // object; a leftover from an earlier run is deleted so the files start fresh.
            dir = Path.Combine(fx.Get<string>("objectDirPath"), name);
            if (Directory.Exists(dir))
            {
                Directory.Delete(dir, true);
            }
            Directory.CreateDirectory(dir);
            // The json file takes the folder's name, which Json() relies on to find it again.
            File.WriteAllText(Path.Combine(dir, name + ".json"), JsonConvert.SerializeObject(new LearnData()));
            // The object is selected before its json is loaded, and the detector is recreated in
            // between so no earlier training carries over.
            fx.Call("GetObjectInDirectory", name);
            fx.Call("InitWiseDetector");
            fx.Call("LoadLearnJson", name);
            // The Mat has the same 640x360 three-channel layout as the Frames buffers, so the copy
            // fills it exactly.
            Mat mat = new Mat(Frames.Height, Frames.Width, MatType.CV_8UC3);
            Marshal.Copy(frame, 0, mat.Data, frame.Length);
            // The frame is saved as 0000.bmp, the image name that CapImageName points at next.
            File.WriteAllBytes(Path.Combine(dir, "0000.bmp"), mat.ImEncode(".bmp"));
            fx.Set("cvImg", mat);
            fx.Set("CapImageName", "0000");
            fx.Set("pic2Playing", false);
        }

        /// <summary>
        /// status is 1 for an object to learn and -1 for a negative, as in
        /// LearnTrainsListsSavesAndComesBackOnSelection.
        /// </summary>
        private static AOIObject Box(int x, int y, int status) => new AOIObject(new Rectangle(x, y, 64, 64), false, ShapeType.RECTANGLE, status, -1, -1);

        private LearnData Json() => JsonConvert.DeserializeObject<LearnData>(File.ReadAllText(Path.Combine(dir, Path.GetFileName(dir) + ".json")));

        /// <summary>
        /// Counts the detections the screen currently lists.
        /// </summary>
        private int Detections() => fx.Get<List<AOIObject>>("AOIList").Count;

        [Fact]
        public void LearnTrainsListsSavesAndComesBackOnSelection()
        {
            Snapshot("Train7", Frames.Make((64, 64, 32), (256, 64, 32)));
            // Two positives over the drawn objects and one negative over grey.
            fx.Set("AOIList", new List<AOIObject> { Box(64, 64, 1), Box(256, 64, 1), Box(448, 200, -1) });
            fx.Call("Learn_Click", null, EventArgs.Empty);

            Assert.Equal("Train Again", fx.Get<Button>("Learn").Text);
            // Only the two positives count as samples, and only they reach the list view and the
            // json's ModelDatas, each with the snapshot name and its crop rectangle.
            Assert.Equal("Samples : 2", fx.Get<Label>("label_pos_count").Text);
            Assert.Equal(2, fx.Run(() => fx.Get<ListView>("lvPositive").Items.Count));
            Assert.Equal(new[] { ("0000", new Rectangle(64, 64, 64, 64)), ("0000", new Rectangle(256, 64, 64, 64)) },
                Json().ModelDatas.Select(m => (m.SeletImage.Name, m.SeletImage.Crop)));
            IntPtr alg = fx.Get<IntPtr>("_pAlg");
            // Learning also writes Train7.bin beside the json, and that file passes validation.
            Assert.Equal(0UL, wisedet_alg_checkModelValidation_bstr(alg, Path.Combine(dir, "Train7.bin")));

            // After a fresh detector, loading the json alone brings back both the training and the
            // sample count.
            fx.Call("InitWiseDetector");
            Assert.False(Frames.Trained(fx.Get<IntPtr>("_pAlg")));
            fx.Call("LoadLearnJson", "Train7");
            Assert.True(Frames.Trained(fx.Get<IntPtr>("_pAlg")));
            Assert.Equal("Samples : 2", fx.Get<Label>("label_pos_count").Text);
        }

        [Fact]
        public void SensitivityAndColoursChangeTheDetections()
        {
            // The same two objects as in the detector sensitivity test, the second one only a
            // partial match.
            Snapshot("Detect7", Frames.Make((128, 64, 32), (384, 160, 56)));
            // The detector is trained directly on a separate frame, without Learn_Click, so only
            // the sensitivity path is under test.
            Frames.Train(fx.Get<IntPtr>("_pAlg"), Frames.Make((64, 64, 32)), Frames.Box(64, 64, 1));
            TrackBar trackBar = fx.Get<TrackBar>("trackBar_Sensitivity");

            // Setting Value does not raise Scroll, so the handler is called by hand after each
            // change.
            fx.Run(() => trackBar.Value = 1);
            fx.Call("trackBar_Sensitivity_Scroll", null, EventArgs.Empty);
            Assert.Equal(1, Detections());
            fx.Run(() => trackBar.Value = 70);
            fx.Call("trackBar_Sensitivity_Scroll", null, EventArgs.Empty);
            Assert.Equal(2, Detections());
            // The chosen sensitivity is saved to the object's json.
            Assert.Equal(70, Json().Sensitivity);

            // Red and blue, red and grey: choosing green hides both, adding blue shows the first.
            Control.ControlCollection colours = fx.Get<TableLayoutPanel>("tableLayoutPanel1").Controls;
            // Colours are picked by index in tableLayoutPanel1, and the handler takes the clicked
            // control as its sender.
            fx.Call("tableLayoutPanel_Color_Click", colours[6], EventArgs.Empty);
            Assert.Equal(0, Detections());
            fx.Call("tableLayoutPanel_Color_Click", colours[7], EventArgs.Empty);
            Assert.Equal(1, Detections());
        }

        [Fact]
        public async System.Threading.Tasks.Task ResetDeletesAllLearningData()
        {
            Snapshot("Reset7", Frames.Make((64, 64, 32)));
            // 0001 is a copy of the snapshot and is made the current capture, so the reset has one
            // image to keep and one to drop.
            File.Copy(Path.Combine(dir, "0000.bmp"), Path.Combine(dir, "0001.bmp"));
            fx.Set("CapImageName", "0001");
            Frames.Train(fx.Get<IntPtr>("_pAlg"), Frames.Make((64, 64, 32)), Frames.Box(64, 64, 1));
            LearnData data = new LearnData();
            // The json names only 0000 as a model image.
            data.ModelDatas.Add(new ModelData { SeletImage = new SelectImage { Name = "0000", Crop = new Rectangle(64, 64, 64, 64) } });
            File.WriteAllText(Path.Combine(dir, "Reset7.json"), JsonConvert.SerializeObject(data));

            // The handler shows a confirmation box and blocks the UI thread until it closes, so
            // the answering task must start before the click and be awaited after it.
            var answer = fx.AnswerNextDialog(DialogResult.Yes);
            fx.Call("buttonReset_Click", null, EventArgs.Empty);
            await answer;

            Assert.Empty(Json().ModelDatas);
            // The named image 0000.bmp goes, and the current capture 0001.bmp stays.
            Assert.Equal(new[] { "0001.bmp" }, Directory.GetFiles(dir, "*.bmp").Select(Path.GetFileName));
            Assert.Equal("Samples : 0", fx.Get<Label>("label_pos_count").Text);
            // The model file stays on disk and still validates, but loading the emptied json
            // leaves the detector untrained.
            Assert.Equal(0UL, wisedet_alg_checkModelValidation_bstr(fx.Get<IntPtr>("_pAlg"), Path.Combine(dir, "Reset7.bin")));
            fx.Call("LoadLearnJson", "Reset7");
            Assert.False(Frames.Trained(fx.Get<IntPtr>("_pAlg")));
        }

        [Fact]
        public async System.Threading.Tasks.Task ResetWithNoObjectSelectedResetsTheScreenOnly()
        {
            Snapshot("ResetNone7", Frames.Make((64, 64, 32)));
            // The json holds sensitivity 30 and the slider shows 30, with nothing selected in
            // lvObj.
            LearnData data = new LearnData { Sensitivity = 30 };
            File.WriteAllText(Path.Combine(dir, "ResetNone7.json"), JsonConvert.SerializeObject(data));
            fx.Run(() => fx.Get<ListView>("lvObj").SelectedItems.Clear());
            fx.Run(() => fx.Get<TrackBar>("trackBar_Sensitivity").Value = 30);

            var answer = fx.AnswerNextDialog(DialogResult.Yes);
            fx.Call("buttonReset_Click", null, EventArgs.Empty);
            await answer;

            // The slider is reset to 80 while the json keeps 30, so without a selected object the
            // reset leaves the stored sensitivity alone.
            Assert.Equal(80, fx.Run(() => fx.Get<TrackBar>("trackBar_Sensitivity").Value));
            Assert.Equal(30, Json().Sensitivity);
        }
    }

    [Collection("Program")]
    public class ProgressDialogTests
    {
        private readonly ProgramFixture fx;

        public ProgressDialogTests(ProgramFixture fx)
        {
            this.fx = fx;
        }

        [Fact]
        public void TheDialogStillAnswersAfterAProgressItCannotShow()
        {
            LearnProgressDialog.Total_val = 1;
            LearnProgressDialog.Current_val = 0;
            // The test polls for an open LearnProgressDialog with a handle, since the dialog may
            // appear only after SplashShow returns.
            fx.Run(() => LearnProgressDialog.SplashShow());
            LearnProgressDialog dialog = null;
            ProgramFixture.WaitFor(() => (dialog = fx.Run(() => Application.OpenForms.OfType<LearnProgressDialog>().FirstOrDefault())) != null && dialog.IsHandleCreated);
            try
            {
                // 200 % is past the progress bar's range.
                LearnProgressDialog.Current_val = 2;
                // Gives the dialog time to pick up the out-of-range value before it is probed.
                System.Threading.Thread.Sleep(300);
                // An empty Invoke returns only if the dialog's thread still handles messages.
                // Running it on a pool thread with a 3 second wait turns a hang into a failed
                // assert instead of a stuck test.
                Assert.True(System.Threading.Tasks.Task.Run(() => dialog.Invoke(new Action(() => { }))).Wait(3000), "The dialog stopped answering");
            }
            finally
            {
                // The dialog is closed in finally so a failed assert does not leave it open for
                // the next test, and the wait below makes sure it is gone.
                fx.Run(() => LearnProgressDialog.SplashClose(fx.Form));
            }
            ProgramFixture.WaitFor(() => fx.Run(() => !Application.OpenForms.OfType<LearnProgressDialog>().Any()));
        }
    }
}
