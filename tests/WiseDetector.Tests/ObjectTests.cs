/*
 * Tests the shared form's object list. Each object is a folder under objectDirPath holding a json
 * named after it plus model files, and the tests create, select, tune, reset, delete, rename,
 * export and import objects through the form's handlers. Make creates folders and reloads the
 * list. Every name passed to Remove or Make is kept in made, so Dispose deletes it and reloads the
 * list with nothing selected. Message boxes are answered through the fixture, armed before the
 * call that shows them.
 */
using System;
using System.Collections.Generic;
using System.Drawing;
using System.IO;
using System.Linq;
using System.Reflection;
using System.Threading.Tasks;
using System.Windows.Forms;
using ListViewEmbeddedControls;
using Newtonsoft.Json;
using WiseDetector.Common;
using Xunit;

namespace WiseDetector.Tests
{
    [Collection("Program")]
    public class ObjectTests : IDisposable
    {
        private readonly ProgramFixture fx;
        private readonly string root;
        /// <summary>
        /// Every folder name a test touched, deleted again in Dispose.
        /// </summary>
        private readonly List<string> made = new List<string>();

        public ObjectTests(ProgramFixture fixture)
        {
            fx = fixture;
            root = fx.Get<string>("objectDirPath");
        }

        private ListViewEx List => fx.Get<ListViewEx>("lvObj");

        private string Dir(string name) => Path.Combine(root, name);

        /// <summary>
        /// Sub-item 2 of each row holds the object name.
        /// </summary>
        private string[] Names() => fx.Run(() => List.Items.Cast<ListViewItem>().Select(i => i.SubItems[2].Text).ToArray());

        private string Selected() => fx.Run(() => List.SelectedItems[0].SubItems[2].Text);

        /// <summary>
        /// Reads the object's json back from disk as LearnData.
        /// </summary>
        private LearnData Load(string name) => JsonConvert.DeserializeObject<LearnData>(File.ReadAllText(Path.Combine(Dir(name), name + ".json")));

        /// <summary>
        /// Records the names first, so that folders a handler creates later under these names are
        /// still removed in Dispose; names with no folder are skipped.
        /// </summary>
        private void Remove(params string[] names)
        {
            made.AddRange(names);
            foreach (string name in names.Where(n => Directory.Exists(Dir(n))))
            {
                Directory.Delete(Dir(name), true);
            }
        }

        /// <summary>
        /// Makes fresh object folders, with the json when given, and lists them with the first
        /// selected.
        /// </summary>
        private void Make(string json, params string[] names)
        {
            Remove(names);
            foreach (string name in names)
            {
                Directory.CreateDirectory(Dir(name));
                if (json != null)
                {
                    File.WriteAllText(Path.Combine(Dir(name), name + ".json"), json);
                }
            }
            // Reloads the list with names[0] selected.
            fx.Call("GetObjectInDirectory", names[0]);
        }

        /// <summary>
        /// Types the path into the next file dialog and confirms it, then answers the message box
        /// that follows with OK and hands on its text.
        /// </summary>
        private Task<string> AnswerFileDialog(string path)
        {
            // Forms already open before the call, so the dialog is found as the first new visible
            // form.
            Form[] before = fx.Run(() => Application.OpenForms.Cast<Form>().ToArray());
            return Task.Run(() =>
            {
                Form dialog = null;
                ProgramFixture.WaitFor(() => (dialog = fx.Run(() => Application.OpenForms.Cast<Form>().FirstOrDefault(f => !before.Contains(f) && f.Visible))) != null);
                // Armed before the dialog is confirmed, so the message box that follows gets its
                // answer.
                Task<string> message = fx.AnswerNextDialog(DialogResult.OK);
                fx.Run(() =>
                {
                    Control[] all = Descendants(dialog).ToArray();
                    // The file name box is the editable ComboBox of exactly that type, and the
                    // button is chosen by its text, Open or Save.
                    all.OfType<ComboBox>().First(c => c.GetType() == typeof(ComboBox) && c.DropDownStyle == ComboBoxStyle.DropDown).Text = path;
                    all.OfType<Button>().First(b => b.Text == "Open" || b.Text == "Save").PerformClick();
                });
                // Blocks the background task until the message box appears, then hands on its
                // text.
                return message.Result;
            });
        }

        /// <summary>
        /// All nested controls, depth first, each one before its children.
        /// </summary>
        private static IEnumerable<Control> Descendants(Control control) =>
            control.Controls.Cast<Control>().SelectMany(c => new[] { c }.Concat(Descendants(c)));

        private void AssertScreen(string name, int sensitivity, params Color[] colors)
        {
            Assert.Equal(sensitivity, fx.Run(() => fx.Get<TrackBar>("trackBar_Sensitivity").Value));
            Assert.Equal(sensitivity.ToString(), fx.Run(() => fx.Get<Label>("val_Sensitivity").Text));
            Assert.Equal("Detect(" + name + ")", fx.Run(() => fx.Get<Label>("label_pos").Text));
            Assert.Equal(colors, fx.Get<Color[]>("selectColorArr"));
            // Among the first nine panels of tableLayoutPanel1, those with no border are the
            // chosen ones. They must match the non-empty colours of selectColorArr, with order
            // ignored.
            Color[] chosen = fx.Run(() => fx.Get<TableLayoutPanel>("tableLayoutPanel1").Controls.Cast<Control>().Take(9)
                .Where(p => ((Panel)p).BorderStyle == BorderStyle.None).Select(p => p.BackColor).ToArray());
            Assert.Equal(colors.Where(c => !c.IsEmpty).OrderBy(c => c.Name), chosen.OrderBy(c => c.Name));
        }

        /// <summary>
        /// A folder with no json gets one when selected, with sensitivity 80, two empty colours and
        /// no model data. A folder whose json sets 35, Red and Blue shows those values.
        /// </summary>
        [Fact]
        public void SelectingAnObjectMakesItsJsonAndShowsItsSettings()
        {
            ProgramFixture.WaitFor(() => fx.Get<object>("oscar") != null, 60000);
            Make("{\"Sensitivity\":35,\"Color\":[\"Red\",\"Blue\"]}", "SelTuned");
            Make(null, "SelPlain");

            LearnData plain = Load("SelPlain");
            Assert.Equal(80, plain.Sensitivity);
            Assert.Equal(new[] { Color.Empty, Color.Empty }, plain.Color);
            Assert.Empty(plain.ModelDatas);
            AssertScreen("SelPlain", 80, Color.Empty, Color.Empty);

            fx.Call("GetObjectInDirectory", "SelTuned");
            AssertScreen("SelTuned", 35, Color.Red, Color.Blue);
        }

        /// <summary>
        /// In the setup view the sensitivity is set to 42 and panel 6 is clicked. Going back to
        /// learn saves the json with 42, Green in the first colour slot, and the model crop kept.
        /// </summary>
        [Fact]
        public void TunedSettingsAreSavedWithTheModelData()
        {
            Make("{\"Color\":[\"\",\"\"],\"ModelDatas\":[{\"SeletImage\":{\"Name\":\"0000\",\"Crop\":\"1, 2, 3, 4\"}}]}", "Tuned");
            fx.Call("buttonSetup_Click", null, EventArgs.Empty);
            fx.Run(() => fx.Get<TrackBar>("trackBar_Sensitivity").Value = 42);
            fx.Call("trackBar_Sensitivity_Scroll", null, EventArgs.Empty);
            fx.Call("tableLayoutPanel_Color_Click", fx.Run(() => fx.Get<TableLayoutPanel>("tableLayoutPanel1").Controls[6]), EventArgs.Empty);
            fx.Call("buttonLearn_Click", null, EventArgs.Empty);

            LearnData data = Load("Tuned");
            Assert.Equal(42, data.Sensitivity);
            Assert.Equal(new[] { Color.Green, Color.Empty }, data.Color);
            Assert.Equal(new Rectangle(1, 2, 3, 4), Assert.Single(data.ModelDatas).SeletImage.Crop);
        }

        /// <summary>
        /// A json with no Color or ModelDatas is reset after Yes is answered, and it then gets
        /// sensitivity 80, two empty colours and an empty model list.
        /// </summary>
        [Fact]
        public void ResetWorksOnAJsonWithoutLists()
        {
            Make("{\"Sensitivity\":50}", "NullLists");
            Task<string> yes = fx.AnswerNextDialog(DialogResult.Yes);
            fx.Call("buttonReset_Click", null, EventArgs.Empty);
            yes.Wait();

            LearnData data = Load("NullLists");
            Assert.Equal(80, data.Sensitivity);
            Assert.Equal(new[] { Color.Empty, Color.Empty }, data.Color);
            Assert.Empty(data.ModelDatas);
        }

        /// <summary>
        /// The first new object takes NewObject, the second takes NewObject_01, and the newest one
        /// is selected.
        /// </summary>
        [Fact]
        public void NewObjectTakesTheNextFreeNameAndIsSelected()
        {
            Remove("NewObject", "NewObject_01");
            fx.Call("button_new_Click", null, EventArgs.Empty);
            fx.Call("button_new_Click", null, EventArgs.Empty);

            Assert.True(Directory.Exists(Dir("NewObject")));
            Assert.True(Directory.Exists(Dir("NewObject_01")));
            Assert.Equal("NewObject_01", Selected());
        }

        /// <summary>
        /// Make selects DelKey, so the Delete key targets it: No keeps the folder, while Yes
        /// removes it and clears the detect label. DelButton is then deleted through the embedded
        /// button in column 3 of its row.
        /// </summary>
        [Fact]
        public void DeleteAsksThenRemovesTheObject()
        {
            ProgramFixture.WaitFor(() => fx.Get<object>("oscar") != null, 60000);
            Make(null, "DelKey", "DelButton");
            Task<string> no = fx.AnswerNextDialog(DialogResult.No);
            fx.Call("lvObj_KeyDown", List, new KeyEventArgs(Keys.Delete));
            Assert.Contains("DelKey", no.Result);
            Assert.True(Directory.Exists(Dir("DelKey")));

            Task<string> yes = fx.AnswerNextDialog(DialogResult.Yes);
            fx.Call("lvObj_KeyDown", List, new KeyEventArgs(Keys.Delete));
            yes.Wait();
            Assert.False(Directory.Exists(Dir("DelKey")));
            Assert.Equal("Detect", fx.Run(() => fx.Get<Label>("label_pos").Text));

            Button button = fx.Run(() => (Button)List.GetEmbeddedControl(3, Array.IndexOf(Names(), "DelButton")));
            yes = fx.AnswerNextDialog(DialogResult.Yes);
            fx.Call("btnObjDel_Click", button, EventArgs.Empty);
            Assert.Contains("DelButton", yes.Result);
            Assert.False(Directory.Exists(Dir("DelButton")));
            Assert.DoesNotContain("DelKey", Names());
            Assert.DoesNotContain("DelButton", Names());
        }

        /// <summary>
        /// Double-clicks the object's name cell, types the new name and presses Enter in the edit
        /// box (Mono's SendKeys reaches no window under Xvfb, so the key goes to the box itself).
        /// </summary>
        private void Rename(string name, string newName)
        {
            Rectangle cell = fx.Run(() =>
            {
                fx.Form.Activate();
                ListViewItem item = List.Items.Cast<ListViewItem>().First(i => i.SubItems[2].Text == name);
                item.EnsureVisible();
                return item.SubItems[2].Bounds;
            });
            // Double-clicks 4 pixels inside the name cell's bounds.
            fx.Call("lvObj_MouseDoubleClick", List, new MouseEventArgs(MouseButtons.Left, 2, cell.X + 4, cell.Y + 4, 0));
            // Live frames arrive meanwhile; the edit box stays open.
            System.Threading.Thread.Sleep(1000);
            TextBox box = fx.Get<TextBox>("textBox1");
            Assert.True(fx.Run(() => box.Visible && box.Focused));
            fx.Run(() => box.Text = newName);
            // Enter sent to the edit box's own OnKeyDown ends the edit.
            fx.Run(() => typeof(System.Windows.Forms.Control).GetMethod("OnKeyDown", BindingFlags.Instance | BindingFlags.NonPublic).Invoke(box, new object[] { new KeyEventArgs(Keys.Enter) }));
        }

        /// <summary>
        /// Each bad name is refused with its message, and the json and the list row keep the old
        /// name. renother clashes with RenOther, so the name check ignores case.
        /// </summary>
        [Theory]
        [InlineData("face", "Names like the above cannot be used.")]
        [InlineData("A", "Please enter name of at least 2 characters.")]
        [InlineData("Ab#c", "Only English, numbers, and some special characters are available.")]
        [InlineData("renother", "The same file name exists.")]
        public void RenameRefusesABadName(string newName, string message)
        {
            Make("{}", "RenSource", "RenOther");
            Task<string> box = fx.AnswerNextDialog(DialogResult.OK);
            Rename("RenSource", newName);

            Assert.Contains(message, box.Result);
            Assert.True(File.Exists(Path.Combine(Dir("RenSource"), "RenSource.json")));
            Assert.Contains("RenSource", Names());
        }

        /// <summary>
        /// Leading and trailing spaces are trimmed, and both the json and the model file take the
        /// new name inside the new folder.
        /// </summary>
        [Fact]
        public void RenameMovesTheFolderAndItsFiles()
        {
            ProgramFixture.WaitFor(() => fx.Run(() => fx.Get<Cyotek.Windows.Forms.ImageBox>("pictureBox1").Image) != null, 60000);
            Make("{}", "RenFrom");
            File.WriteAllText(Path.Combine(Dir("RenFrom"), "RenFrom.bin"), "model");
            Remove("Ren_to(1)");
            Rename("RenFrom", " Ren_to(1) ");

            Assert.False(Directory.Exists(Dir("RenFrom")));
            Assert.True(File.Exists(Path.Combine(Dir("Ren_to(1)"), "Ren_to(1).json")));
            Assert.True(File.Exists(Path.Combine(Dir("Ren_to(1)"), "Ren_to(1).bin")));
            Assert.Contains("Ren_to(1)", Names());
        }

        /// <summary>
        /// RenTaken exists on disk but is not in the list, so the rename is refused with an Alert
        /// and RenKeep's two files stay as they were.
        /// </summary>
        [Fact]
        public void RenameOntoAFolderOutsideTheListKeepsTheOldName()
        {
            Make("{}", "RenKeep");
            File.WriteAllText(Path.Combine(Dir("RenKeep"), "RenKeep.bin"), "model");
            Remove("RenTaken");
            Directory.CreateDirectory(Dir("RenTaken"));
            File.WriteAllText(Path.Combine(Dir("RenTaken"), "other.txt"), "");
            Task<string> box = fx.AnswerNextDialog(DialogResult.OK);
            Rename("RenKeep", "RenTaken");

            Assert.Contains("Alert", box.Result);
            Assert.Equal(new[] { "RenKeep.bin", "RenKeep.json" }, Directory.GetFiles(Dir("RenKeep")).Select(Path.GetFileName).OrderBy(n => n));
            Assert.Contains("RenKeep", Names());
            Assert.DoesNotContain("RenTaken", Names());
        }

        /// <summary>
        /// The export writes DatSource to DatCopy.dat through the save dialog. Importing that file
        /// makes an object named after the file, with both files renamed, sensitivity 61 kept and
        /// the new object selected.
        /// </summary>
        [Fact]
        public void SavedDatLoadsUnderItsNewFileName()
        {
            Make("{\"Sensitivity\":61}", "DatSource");
            File.WriteAllText(Path.Combine(Dir("DatSource"), "DatSource.bin"), "model");
            Remove("DatCopy");
            string dat = Path.Combine(Path.GetTempPath(), "DatCopy.dat");
            File.Delete(dat);

            // Started before the handler, which shows the dialog and waits on it.
            Task<string> saved = AnswerFileDialog(dat);
            fx.Call("btnObjExport_Click", null, EventArgs.Empty);
            Assert.Contains("save success.", saved.Result);
            Task<string> loaded = AnswerFileDialog(dat);
            fx.Call("btnObjImport_Click", null, EventArgs.Empty);
            Assert.Contains("DatCopy load success.", loaded.Result);
            File.Delete(dat);

            Assert.Equal(new[] { "DatCopy.bin", "DatCopy.json" }, Directory.GetFiles(Dir("DatCopy")).Select(Path.GetFileName).OrderBy(n => n));
            Assert.Equal(61, Load("DatCopy").Sensitivity);
            Assert.Equal("DatCopy", Selected());
        }

        /// <summary>
        /// Deletes every folder the tests made and reloads the list with null, so no object stays
        /// selected.
        /// </summary>
        public void Dispose()
        {
            Remove(made.ToArray());
            fx.Call("GetObjectInDirectory", new object[] { null });
        }
    }
}
