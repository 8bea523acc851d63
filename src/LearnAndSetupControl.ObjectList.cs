/*
 * Manages the per-object folders under objectDirPath that the list view lvObj shows, one row per
 * subfolder, each holding numbered .bmp snapshots plus a `<name>.json` and `<name>.bin` pair.
 * Import unpacks a .dat archive into a new folder. Export zips a folder back into a .dat file.
 * Renaming happens in place through an overlaid text box and moves the inner files and then the
 * folder. Changing the selection prunes the previous object's unused snapshots before the next
 * object's data is loaded. The double-click handler, textBox1_KeyDown and textBox1_Leave share
 * curItem, curSbItem and _cancelEdit, and consecutive selection changes share selectDir_back. The
 * rest covers owner drawing for the list, marshalling a struct to bytes, fitted image size, and
 * the mouse-down that starts region editing.
 */
using System;
using System.Collections.Generic;
using System.Diagnostics;
using System.Drawing;
using System.Drawing.Design;
using System.IO;
using System.Linq;
using System.Runtime.InteropServices;
using System.Security.Cryptography;
using System.Text;
using System.Text.RegularExpressions;
using System.Windows.Forms;
using System.Xml.Serialization;
using Cyotek.Windows.Forms;
using Newtonsoft.Json;
using Newtonsoft.Json.Linq;
using OpenCvSharp;
using OpenCvSharp.Extensions;
using static WiseDetector.LearnAndSetupControl;
using static WiseDetector.WiseDetectorForm;
using WiseDetector.Common;
using WiseDetector.CustomUI;
using Size = System.Drawing.Size;
using Point = System.Drawing.Point;

namespace WiseDetector
{
    public partial class LearnAndSetupControl : System.Windows.Forms.UserControl
    {
        /// <summary>
        /// Has two modes. With isReset, every .bmp in the folder is deleted except
        /// `CapImageName.bmp`. Otherwise the folder's JSON is read, and a .bmp is kept only if its
        /// name matches some ModelDatas entry. If the JSON file is missing or ModelDatas is null,
        /// nothing is deleted. Each file delete swallows its own exception, but JSON read and parse
        /// errors are not caught here.
        /// </summary>
        private void deleteSnapshot(string selectDir, bool isReset = false)
        {
            if (isReset)
            {
                // Forcing a collection and waiting for finalizers lets objects that are no longer
                // referenced release any file handles they still hold before the deletes run.
                GC.Collect();
                GC.WaitForPendingFinalizers();
                DirectoryInfo objectInfo = new DirectoryInfo(Path.Combine(objectDirPath, selectDir));
                //해당하는 폴더의 .bmp파일 삭제
                foreach (FileInfo file in objectInfo.GetFiles())
                {
                    // The extension test is case-insensitive through ToLower, but the
                    // capture-image test is an exact, case-sensitive name match. For example, with
                    // CapImageName "cap", "CAP.BMP" passes the extension test but is not
                    // protected, while "cap.bmp" is kept.
                    if (file.Extension.ToLower().CompareTo(".bmp") == 0 && file.Name != CapImageName + ".bmp")
                    {
                        try
                        {
                            file.Delete();
                        }
                        catch (Exception)
                        {
                        }
                    }
                }
            }
            else
            {
                // The JSON file is expected at `<objectDirPath>\<dir>\<dir>.json`, the same naming
                // that import and rename keep in step with the folder name.
                FileInfo objJsonFile = new FileInfo(Path.Combine(objectDirPath, selectDir, selectDir + ".json"));
                if (objJsonFile.Exists)
                {
                    string sObjectJson = File.ReadAllText(objJsonFile.FullName);
                    LearnData objLearnData = new LearnData();
                    // PopulateObject fills a fresh LearnData, so fields missing from the JSON keep
                    // their constructor defaults.
                    JsonConvert.PopulateObject(sObjectJson, objLearnData);
                    DirectoryInfo objectInfo = new DirectoryInfo(Path.Combine(objectDirPath, selectDir));
                    List<FileInfo> images = new List<FileInfo>();
                    foreach (FileInfo file in objectInfo.GetFiles())
                    {
                        if (file.Extension.ToLower().CompareTo(".bmp") == 0)
                        {
                            images.Add(file);
                        }
                    }

                    // Reset to false after each image so that a match for one image does not carry
                    // over to the next.
                    bool isKept = false;
                    if (objLearnData.ModelDatas != null)
                    {
                        if (objLearnData.ModelDatas.Count > 0)
                        {
                            if (images.Count > 0)
                            {
                                foreach (var image in images)
                                {
                                    foreach (var item in objLearnData.ModelDatas)
                                    {
                                        // Drops the last four characters, ".bmp", before
                                        // comparing. For example, "0003.bmp" becomes "0003" and is
                                        // compared exactly against each SeletImage.Name.
                                        if (image.Name.Substring(0, (image.Name.Length - 4)) == item.SeletImage.Name)
                                        {
                                            isKept = true;
                                        }
                                    }

                                    if (!isKept)
                                    {
                                        FileInfo delFile = new FileInfo(Path.Combine(objectDirPath, selectDir, image.Name));
                                        if (delFile.Exists)
                                        {
                                            try { delFile.Delete(); } catch (Exception) { }
                                        }
                                    }
                                    isKept = false;
                                }
                            }
                        }
                        else
                        {
                            // With an empty ModelDatas list, every .bmp in the folder is deleted,
                            // including the capture image that the reset mode spares.
                            foreach (var image in images)
                            {
                                if (image.Exists)
                                {
                                    try { image.Delete(); } catch (Exception) { }
                                }
                            }
                        }
                    }
                }
            }
        }

        private void btnObjImport_Click(object sender, EventArgs e)
        {
            OpenFileDialog openFileDlg = new OpenFileDialog();
            openFileDlg.DefaultExt = ".dat";
            openFileDlg.Filter = "Data Files (*.dat)|*.dat";
            openFileDlg.InitialDirectory = objectDirPath;

            if (openFileDlg.ShowDialog() == DialogResult.OK)
            {
                // 전체 경로
                var preFilePath = Path.GetDirectoryName(openFileDlg.FileName);
                // The object's name comes from the file name without its extension. For example,
                // "Cars.dat" produces the folder "Cars" and a temporary "Cars_yyyyMMddHHmmss.zip"
                // in the source directory.
                var fileName = Path.GetFileNameWithoutExtension(openFileDlg.FileName);
                // objects File 경로 (Ex. *.dat 파일을 불러오려는 경로) 
                var objectsFilePath = Path.Combine(objectDirPath, fileName);

                // 선택한 object 파일의 전체 경로
                var fullPath = Path.Combine(preFilePath, String.Format("{0}_{1}", fileName,
                    DateTime.Now.ToString("yyyyMMddHHmmss"))) + ".zip";

                // Reserved names are compared case-insensitively, so "FACE.dat" or "person.dat"
                // are refused before anything touches the disk.
                if (fileName.ToLower().Equals("Person".ToLower()) ||
                    fileName.ToLower().Equals("Human".ToLower()) ||
                    fileName.ToLower().Equals("Face".ToLower()) ||
                    fileName.ToLower().Equals("Vehicle".ToLower()) ||
                    fileName.ToLower().Equals("LicensePlate".ToLower()) ||
                    fileName.ToLower().Equals("FensafenRoadAI Vehicle".ToLower()))
                {
                    var builder = new StringBuilder();
                    builder.AppendLine("\"Person\", \"Human\", \"Face\", \"Vehicle\",\n\"LicensePlate\", \"FensafenRoadAI Vehicle\"");
                    builder.AppendLine("");
                    builder.AppendLine(MultilingualOperation.GetTransText("Names like the above cannot be used."));
                    builder.Append(MultilingualOperation.GetTransText("Please try again after changing the file name."));

                    MessageBox.Show(builder.ToString(), MultilingualOperation.GetTransText("Alert"), MessageBoxButtons.OK);
                    return;
                }

                try
                {
                    // If a folder with the same name exists, answering Yes deletes it and
                    // everything in it recursively. Answering No leaves everything unchanged and
                    // returns.
                    if (Directory.Exists(objectsFilePath))
                    {
                        if (MessageBox.Show(MultilingualOperation.GetTransText("The same file name exists.") + "\r\n"
                            + MultilingualOperation.GetTransText("Do you want to create a new object?(Existing files will be deleted)")
                            , MultilingualOperation.GetTransText("Alert"), MessageBoxButtons.YesNo) == DialogResult.Yes)
                        {
                            GC.Collect();
                            GC.WaitForPendingFinalizers();
                            Directory.Delete(objectsFilePath, true);
                        }
                        else
                        {
                            return;
                        }
                    }
                    // File.Copy throws if the temporary zip already exists, and ExtractToDirectory
                    // throws if it would overwrite a file. Either case lands in the catch.
                    File.Copy(openFileDlg.FileName, fullPath);
                    System.IO.Compression.ZipFile.ExtractToDirectory(fullPath, objectsFilePath);

                    if (File.Exists(fullPath))
                    {
                        File.Delete(fullPath);
                    }

                    var dirInfo = new DirectoryInfo(objectsFilePath);

                    string binFilePath = objectsFilePath + "\\" + fileName + ".bin";
                    string jsonFilePath = objectsFilePath + "\\" + fileName + ".json";

                    // Only top-level files are examined. A .bin or .json whose base name differs
                    // from the object name is moved to `<name>.bin` or `<name>.json`, so an
                    // archive exported under another name still matches its new folder. File.Move
                    // throws if that target already exists, for example when there are two .bin
                    // files.
                    foreach (FileInfo file in dirInfo.GetFiles())
                    {
                        string fileNameWithoutExtension = Path.GetFileNameWithoutExtension(file.FullName);
                        string tempPath = objectsFilePath + "\\" + file.Name;
                        if (file.Extension == ".bin" && fileNameWithoutExtension != fileName)
                        {
                            File.Move(tempPath, binFilePath);
                        }
                        else if (file.Extension == ".json" && fileNameWithoutExtension != fileName)
                        {
                            File.Move(tempPath, jsonFilePath);
                        }
                    }

                    // Rebuilds the whole list and selects the imported folder by its exact name.
                    GetObjectInDirectory(fileName);
                    MessageBox.Show(fileName + " " + MultilingualOperation.GetTransText("load success."),
                        MultilingualOperation.GetTransText("Load"), MessageBoxButtons.OK);
                }
                catch (Exception ex)
                {
                    // Only the temporary zip is removed here before the error message is shown.
                    if (File.Exists(fullPath))
                    {
                        File.Delete(fullPath);
                    }
                    MessageBox.Show(string.Format("{0} : {1}", MultilingualOperation.GetTransText("Load failed"), ex.Message));
                }
            }
        }

        /// <summary>
        /// Requires a selected row, whose third column holds the folder name. The folder is zipped
        /// to a timestamped .zip in the chosen directory, and that zip is then moved onto the
        /// chosen .dat path, replacing any existing file there.
        /// </summary>
        private void btnObjExport_Click(object sender, EventArgs e)
        {
            if (lvObj.SelectedItems.Count == 0)
            {
                MessageBox.Show(MultilingualOperation.GetTransText("Please select the object before save."));
                return;
            }
            SaveFileDialog saveFileDlg = new SaveFileDialog();

            saveFileDlg.DefaultExt = "dat";
            saveFileDlg.Filter = "Data Files (*.dat)|*.dat";
            saveFileDlg.Title = @"Save an object File";
            saveFileDlg.InitialDirectory = objectDirPath;
            saveFileDlg.FileName = lvObj.SelectedItems[0].SubItems[2].Text + ".dat";

            if (saveFileDlg.ShowDialog() == DialogResult.OK)
            {
                var file = new FileInfo(saveFileDlg.FileName);
                // The extension comparison is case-sensitive, so a name ending in ".DAT" is
                // refused.
                if (file.Extension != ".dat")
                {
                    MessageBox.Show(MultilingualOperation.GetTransText("It is not a '.dat' format file."));
                    return;
                }

                var selectDir = lvObj.SelectedItems[0].SubItems[2].Text;
                var path = objectDirPath + "\\" + selectDir;
                // 전체 경로
                var preFilePath = Path.GetDirectoryName(saveFileDlg.FileName);
                var fileName = Path.GetFileNameWithoutExtension(saveFileDlg.FileName);
                var zipFileName = String.Format("{0}_{1}", fileName, DateTime.Now.ToString("yyyyMMddHHmmss")) + ".zip";
                var fullPath = Path.Combine(preFilePath, zipFileName);

                // When the save directory is the object's own folder, the temporary zip goes to
                // objectDirPath instead, so CreateFromDirectory never writes its output inside the
                // folder it is archiving.
                if (path.ToLower() == preFilePath.ToLower())
                {
                    fullPath = Path.Combine(objectDirPath, zipFileName);
                }

                try
                {
                    System.IO.Compression.ZipFile.CreateFromDirectory(path, fullPath);

                    // File.Move does not overwrite, so an existing .dat at the target is deleted
                    // first.
                    if (File.Exists(saveFileDlg.FileName))
                    {
                        File.Delete(saveFileDlg.FileName);
                    }

                    File.Move(fullPath, saveFileDlg.FileName);

                    MessageBox.Show(lvObj.SelectedItems[0].SubItems[2].Text + " " + MultilingualOperation.GetTransText("save success."),
                        MultilingualOperation.GetTransText("Save"), MessageBoxButtons.OK);
                }
                catch (Exception ex)
                {
                    // A zip that was created but not moved is removed. A .dat deleted at the
                    // earlier step stays deleted.
                    if (File.Exists(fullPath))
                    {
                        File.Delete(fullPath);
                    }

                    MessageBox.Show(string.Format("{0} : {1}", MultilingualOperation.GetTransText("Save failed"), ex.Message));
                }
            }
        }

        private void lvObj_MouseDown(object sender, MouseEventArgs e)
        {
        }

        private void lvObj_MouseUp(object sender, MouseEventArgs e)
        {
        }

        /// <summary>
        /// The list is owner-drawn; headers keep the system look.
        /// </summary>
        private void lvObj_DrawColumnHeader(object sender, DrawListViewColumnHeaderEventArgs e)
        {
            e.DrawDefault = true;
        }

        /// <summary>
        /// A selected row gets the highlight background and a focus rectangle here, and its text is
        /// drawn per column in lvObj_DrawSubItem. Unselected rows are drawn by the system.
        /// </summary>
        private void lvObj_DrawItem(object sender, DrawListViewItemEventArgs e)
        {
            if ((e.State & ListViewItemStates.Selected) != 0)
            {
                // Draw the background for a selected item.
                e.Graphics.FillRectangle(SystemBrushes.Highlight, e.Bounds);
                e.DrawFocusRectangle();
            }
            else
            {
                e.DrawDefault = true;
            }
        }

        /// <summary>
        /// When the list has lost focus, selected cells are drawn by hand in HighlightText over the
        /// highlight background so the selection stays readable. In every other case the system
        /// draws the cell.
        /// </summary>
        private void lvObj_DrawSubItem(object sender, DrawListViewSubItemEventArgs e)
        {
            ListView lvc = (ListView)sender;
            if (lvc.Focused == false && e.Item.Selected)
            {
                Rectangle c = e.SubItem.Bounds;
                Rectangle r = e.Item.GetBounds(ItemBoundsPortion.Label);
                // The text rectangle is inset from the label's left edge. For example, with the
                // label at x=20 the offset is 18, so a 100-pixel non-first column gets 100-18-2 =
                // 80 pixels of width, and the first column uses the label width.
                int offset = r.Left - 2;
                Rectangle rb = new Rectangle(c.Left + 2, c.Top, e.ColumnIndex == 0 ? r.Width : c.Width - offset - 2, c.Height);
                TextFormatFlags flags = TextFormatFlags.Default;
                // Maps the column's alignment to text flags. A left-aligned column keeps Default,
                // which is left alignment.
                switch (lvc.Columns[e.ColumnIndex].TextAlign)
                {
                    case HorizontalAlignment.Center: flags = TextFormatFlags.HorizontalCenter; break;
                    case HorizontalAlignment.Right: flags = TextFormatFlags.Right; break;
                }
                TextRenderer.DrawText(e.Graphics, e.SubItem.Text, lvc.Font, rb, SystemColors.HighlightText, TextFormatFlags.VerticalCenter | TextFormatFlags.SingleLine | flags | TextFormatFlags.WordEllipsis);
            }
            else
            {
                e.DrawDefault = true;
            }
        }

        /// <summary>
        /// Does nothing while oscar is null. Otherwise, with video processing flagged as stopped,
        /// it resets the detector and prunes the previous object's snapshots unless isLearned is
        /// set. When a row is selected, it runs MakeObjectJson and then loads that object's learn
        /// data and JSON. Finally it requests a key frame and resumes playback if it was paused.
        /// </summary>
        private void lvObj_SelectedIndexChanged(object sender, EventArgs e)
        {
            if (oscar == null) { return; }
            isVideoStop = true;
            Cursor.Current = Cursors.WaitCursor;
            InitWiseDetector();

            if (!string.IsNullOrEmpty(selectDir_back) && !isLearned)
            {
                // Uses selectDir_back, the object that was selected before this change, so
                // snapshots are pruned for the object being left rather than the one being opened.
                deleteSnapshot(selectDir_back);
            }

            try
            {
                string selectDir = "";

                if (lvObj.SelectedItems.Count > 0)
                {
                    selectDir = lvObj.SelectedItems[0].SubItems[2].Text;
                    // MakeObjectJson runs only when a row is selected, and it runs before the new
                    // object's data is loaded.
                    MakeObjectJson();
                }

                if (selectDir != "")
                {
                    LoadLearnJson(selectDir);
                    ReadJsonData(selectDir);
                    needKeyFrame = true;
                }

                Cursor.Current = Cursors.Default;
                // The pause button shows the translated "Play" text while playback is paused, and
                // calling its handler toggles playback back on.
                if (button_pause.Text == MultilingualOperation.GetTransText("Play"))
                    button_pause_Click(sender, e);

                // Set to "" when nothing is selected, so a later selection change finds nothing to
                // prune.
                selectDir_back = selectDir;
            }
            catch (Exception)
            {
                // After a failure, no previous object is remembered, so the next selection change
                // prunes nothing.
                selectDir_back = string.Empty;
                if (ParentForm is WiseDetectorForm form)
                    CustomUI.LearnProgressDialog.SplashClose(form);
            }

            isVideoStop = false;
        }

        /// <summary>
        /// Only the third column, the object name, can be edited. textBox1 is placed over that
        /// cell, offset by the list's own position within its parent, and receives focus. The edit
        /// ends in textBox1_Leave.
        /// </summary>
        private void lvObj_MouseDoubleClick(object sender, MouseEventArgs e)
        {
            curItem = lvObj.GetItemAt(e.X, e.Y);
            if (curItem is null)
                return;
            int itemIdx = lvObj.Items.IndexOf(curItem);
            curSbItem = curItem.GetSubItemAt(e.X, e.Y);
            int subItemIdx = curItem.SubItems.IndexOf(curSbItem);
            if (subItemIdx != 2)
            {
                return;
            }

            int left = curSbItem.Bounds.Left + 2;
            int width = curSbItem.Bounds.Width;
            textBox1.SetBounds(left + lvObj.Left, curSbItem.Bounds.Top + lvObj.Top, width, curSbItem.Bounds.Height);
            if (string.IsNullOrEmpty(curSbItem.Text))
            {
                // For an empty cell, the name in the row above is suggested if that row has one.
                // The first row, or a row below an empty name, starts blank.
                if (itemIdx > 0 && lvObj.Items[itemIdx - 1].SubItems[2].Text != "")
                    textBox1.Text = lvObj.Items[itemIdx - 1].SubItems[2].Text;
                else
                    textBox1.Text = "";
            }
            else
            {
                textBox1.Text = curSbItem.Text;
            }

            textBox1.Show();
            textBox1.Focus();
        }

        private void lvObj_KeyDown(object sender, KeyEventArgs e)
        {
            if (e.KeyCode == Keys.Delete && lvObj.SelectedItems.Count > 0)
            {
                // The second column holds the 1-based row number that GetObjectInDirectory writes,
                // so subtracting 1 gives the row of the delete button embedded in column 3. For
                // example, "3" gives row 2.
                int selectIndex = Convert.ToInt32(lvObj.SelectedItems[0].SubItems[1].Text);
                var control = lvObj.GetEmbeddedControl(3, selectIndex - 1) as Button;
                if (control != null)
                {
                    ObjDelete(control);
                }
            }
        }

        private void textBox1_KeyDown(object sender, KeyEventArgs e)
        {
            switch (e.KeyCode)
            {
                case Keys.Enter:
                    // Enter and Escape only move the focus to the list; the commit or cancel
                    // happens in textBox1_Leave, which that triggers and which hides the box.
                    // _cancelEdit tells it which.
                    e.Handled = true; _cancelEdit = false; lvObj.Focus();
                    break;
                case Keys.Escape:
                    e.Handled = true; _cancelEdit = true; lvObj.Focus();
                    break;
            }
        }

        /// <summary>
        /// textBox1 is always hidden first. The rename then goes through a case-insensitive
        /// duplicate check, the changed-and-not-blank test, trimming, reserved names, a minimum
        /// length, the path length and the allowed characters, all before anything on disk is
        /// moved. Every early return below happens with _cancelEdit already false, so skipping the
        /// reset at the end leaves it correct.
        /// </summary>
        private void textBox1_Leave(object sender, EventArgs e)
        {
            textBox1.Hide();
            // Captured while curSbItem still holds the old name, because that text is replaced
            // before the folder move.
            DirectoryInfo objectInfo = new DirectoryInfo(objectDirPath + "\\" + curSbItem.Text);

            foreach (ListViewItem item in lvObj.Items)
            {
                // The duplicate check runs even when the name is unchanged, but not on cancel, and
                // it skips the row being edited.
                if (item.SubItems[2].Text.ToLower() == textBox1.Text.Trim().ToLower()
                    && curItem.Index != item.Index && !_cancelEdit)
                {
                    MessageBox.Show(MultilingualOperation.GetTransText("The same file name exists."), "", 
                        MessageBoxButtons.OK, MessageBoxIcon.Information);
                    return;
                }
            }

            // A change in letter case only, such as "car" to "Car", is not treated as a rename.
            if (curSbItem.Text.ToLower() != textBox1.Text.ToLower()
                && !string.IsNullOrWhiteSpace(textBox1.Text) && !_cancelEdit)
            {
                textBox1.Text = textBox1.Text.Trim();
                // Trimming can turn the edit back into the old name. For example, " car " becomes
                // "car", so nothing is renamed.
                if (curSbItem.Text.ToLower() == textBox1.Text.ToLower())
                {
                    return;
                }

                string text = textBox1.Text;
                if (text.ToLower().Equals("Person".ToLower()) ||
                    text.ToLower().Equals("Human".ToLower()) ||
                    text.ToLower().Equals("Face".ToLower()) ||
                    text.ToLower().Equals("Vehicle".ToLower()) ||
                    text.ToLower().Equals("LicensePlate".ToLower()) ||
                    text.ToLower().Equals("FensafenRoadAI Vehicle".ToLower()))
                {
                    var builder = new StringBuilder();
                    builder.AppendLine("\"Person\", \"Human\", \"Face\", \"Vehicle\",\n\"LicensePlate\", \"FensafenRoadAI Vehicle\"");
                    builder.AppendLine("");
                    builder.Append(MultilingualOperation.GetTransText("Names like the above cannot be used."));
                    MessageBox.Show(builder.ToString(), MultilingualOperation.GetTransText("Alert"), MessageBoxButtons.OK);
                    return;
                }

                if (text.Length < 2)
                {
                    MessageBox.Show(MultilingualOperation.GetTransText("Please enter name of at least 2 characters."),
                        MultilingualOperation.GetTransText("Alert"), MessageBoxButtons.OK);
                    return;
                }

                // Checks the longest path the object will have, `<dir>\<name>\<name>.bin`. For
                // example, with a 200-character objectDirPath the length is 200 + 2n + 6, so names
                // of at most 26 characters fit within 259.
                if (Path.Combine(objectDirPath, text, String.Format("{0}.bin", text)).Length > 259)
                {
                    MessageBox.Show(MultilingualOperation.GetTransText("The maximum number of characters in the full path has been exceeded."),
                        MultilingualOperation.GetTransText("Alert"), MessageBoxButtons.OK);
                    return;
                }

                // Each character must be an ASCII letter, an ASCII digit, or one of these symbols.
                // For example, "my car" is refused because of the space, "car_01" passes, and
                // letters with accents fail the ASCII regexes.
                char[] specialCharacters = { '`', '~', '!', '@', '$', '%', '^', '-', '_', '+', '=', '(', ')', '[', ']', '{', '}', ';', ',', '\'' };
                Regex rx1 = new Regex("[a-zA-Z]");
                Regex rx2 = new Regex("[0-9]");
                bool flag = false;
                foreach (var itemText in text)
                {
                    bool isAlpha = rx1.IsMatch(itemText.ToString());
                    bool isNumber = rx2.IsMatch(itemText.ToString());

                    if (!isAlpha && !isNumber)
                    {
                        // flag ends false only when the character equals one of the listed
                        // symbols, because the loop breaks on that match.
                        for (int i = 0; i <= specialCharacters.Length - 1; i++)
                        {
                            if (itemText == specialCharacters[i])
                            {
                                flag = false;
                                break;
                            }
                            else
                            { flag = true; }
                        }

                        if (flag) // 허용 특수문자 에러 있을 경우 명칭 수정 막음
                        {
                            MessageBox.Show(MultilingualOperation.GetTransText("Only English, numbers, and some special characters are available.") + "\n" + 
                                MultilingualOperation.GetTransText("* Available special characters: ~`!@$%^-_+=;,'()[]{}"),
                                MultilingualOperation.GetTransText("Alert"), MessageBoxButtons.OK, MessageBoxIcon.Information);
                            return;
                        }
                    }
                }

                // Inner files are renamed first, while still in the old folder; the folder move
                // then carries them. If the folder move fails, the files and the list go back to
                // the old name and the error is shown.
                FileInfo preBinFile = new FileInfo(Path.Combine(objectDirPath,
                        curSbItem.Text, String.Format("{0}.bin", curSbItem.Text)));
                FileInfo preJsonFile = new FileInfo(Path.Combine(objectDirPath, 
                    curSbItem.Text, String.Format("{0}.json", curSbItem.Text)));

                // FileInfo.MoveTo repoints these objects at the new names, so the catch below can
                // move the same objects back to the old names.
                if (File.Exists(preJsonFile.FullName))
                {
                    preJsonFile.MoveTo(Path.Combine(objectDirPath, curSbItem.Text,
                        String.Format("{0}.json", textBox1.Text)));
                }
                if (File.Exists(preBinFile.FullName))
                {
                    preBinFile.MoveTo(Path.Combine(objectDirPath, curSbItem.Text,
                        String.Format("{0}.bin", textBox1.Text)));
                }

                string preName = curSbItem.Text;
                // The list shows the new name before the folder move. The catch restores preName
                // if the move fails.
                curSbItem.Text = textBox1.Text;

                try
                {
                    if (objectInfo.Parent != null && !string.IsNullOrEmpty(Path.Combine(objectInfo.Parent.FullName, textBox1.Text)))
                    {
                        // Moves the folder to a sibling path under the same parent. This throws if
                        // a folder with the new name already exists.
                        objectInfo.MoveTo(Path.Combine(objectInfo.Parent.FullName, textBox1.Text));
                    }
                }
                catch (Exception ex)
                {
                    Trace.WriteLine(ex);
                    if (preJsonFile.Exists) preJsonFile.MoveTo(Path.Combine(objectDirPath, preName, String.Format("{0}.json", preName)));
                    if (preBinFile.Exists) preBinFile.MoveTo(Path.Combine(objectDirPath, preName, String.Format("{0}.bin", preName)));
                    curSbItem.Text = preName;
                    MessageBox.Show(ex.Message, MultilingualOperation.GetTransText("Alert"), MessageBoxButtons.OK);
                }
            }

            // Both a commit and a cancel end here, with the flag cleared and focus back on the
            // list.
            _cancelEdit = false;
            lvObj.Focus();
        }

        /// <summary>
        /// Finds the first free folder name by adding a two-digit suffix and creates that folder.
        /// For example, if "Car" and "Car_01" exist, it creates and returns "Car_02", and from 100
        /// onward the suffix has three digits. An empty name creates nothing and returns "".
        /// </summary>
        private string MakeObjectDirFile(string objectName)
        {
            string objectDir = objectName;
            if (objectName.Length > 0)
            {
                var flag = true;
                int tempIndex = 0;
                while (flag)
                {
                    DirectoryInfo dir = new DirectoryInfo(Path.Combine(objectDirPath, objectDir));
                    if (dir.Exists)
                    {
                        tempIndex++;
                        objectDir = objectName + string.Format("_{0:D2}", tempIndex);
                    }
                    else
                    {
                        Directory.CreateDirectory(Path.Combine(objectDirPath, objectDir));
                        flag = false;
                    }
                }
            }

            return objectDir;
        }

        /// <summary>
        /// Returns the first unused four-digit snapshot name, without its extension, in the
        /// object's folder, scanning upward from 0000. It does not create the file. For example,
        /// with 0000 and 0001 present it returns "0002". With 0001 present but 0000 missing it
        /// returns "0000". An empty name returns "0000" without checking.
        /// </summary>
        private string MakeSnapshotFile(string objectName)
        {
            string snapshotBmpName = objectName;
            string tempName = string.Format("{0:D4}", 0);
            if (objectName.Length > 0)
            {
                var flag = true;
                int tempIndex = 0;
                while (flag)
                {
                    FileInfo snapshotBmp = new FileInfo(Path.Combine(objectDirPath, snapshotBmpName, String.Format("{0:D4}", 
                        tempIndex) + ".bmp"));
                    if (snapshotBmp.Exists)
                    {
                        tempIndex++;
                        tempName = string.Format("{0:D4}", tempIndex);
                    }
                    else
                    {
                        flag = false;
                    }
                }
            }
            return tempName;
        }
        /// <summary>
        /// Rebuilds every row from the subfolders of objectDirPath. If that directory is missing,
        /// it is created and the list stays empty. When selectObject is given, rows whose name
        /// matches it exactly and case-sensitively are selected. BeginUpdate and EndUpdate wrap the
        /// rebuild so the list is not redrawn for each row.
        /// </summary>
        private void GetObjectInDirectory(string selectObject = null)
        {
            lvObj.BeginUpdate();
            lvObj.Items.Clear();
            DirectoryInfo objectInfo = new DirectoryInfo(objectDirPath);

            if (!objectInfo.Exists)
            {
                Directory.CreateDirectory(objectDirPath);
            }
            else
            {
                // Sorted by name, as Windows lists folders; Mono gives them in disk order.
                foreach (var dirs in objectInfo.GetDirectories().OrderBy(d => d.Name, StringComparer.OrdinalIgnoreCase))
                {
                    ListViewItem lvi = new ListViewItem();
                    // The count is read before the row is added, so numbering is 1-based.
                    // lvObj_KeyDown subtracts 1 from this value to find the row.
                    lvi.SubItems.Add((lvObj.Items.Count + 1).ToString());
                    lvi.SubItems.Add(dirs.Name);
                    lvObj.Items.Add(lvi);

                    Button btnObjDel = new Button();
                    btnObjDel.SetBounds(0, 0, 20, 20);
                    // The count is read after the row is added, so the Tag holds the same 1-based
                    // number as the second column.
                    btnObjDel.Tag = lvObj.Items.Count;
                    btnObjDel.FlatStyle = FlatStyle.Flat;
                    btnObjDel.BackColor = Color.White;
                    btnObjDel.Image = Properties.Resources.close;
                    btnObjDel.TextAlign = ContentAlignment.MiddleCenter;
                    btnObjDel.FlatAppearance.BorderColor = Color.White;
                    btnObjDel.Click += btnObjDel_Click;
                    // Count - 1 is the index of the row just added, and 3 is the column that holds
                    // the button.
                    lvObj.AddEmbeddedControl(btnObjDel, 3, lvObj.Items.Count - 1);
                }
            }
            if (selectObject != null)
            {
                foreach (ListViewItem item in lvObj.Items)
                {
                    if (item.SubItems[2].Text == selectObject)
                    {
                        item.Selected = true;
                    }
                }
            }

            lvObj.EndUpdate();
        }
        
        /// <summary>
        /// Marshals a struct into unmanaged memory using its marshalled size, copies those bytes
        /// into a managed array, and frees the memory in finally even if marshalling throws. On
        /// big-endian hosts the whole array is reversed.
        /// </summary>
        public static byte[] ToLEByteArray<T>(T value) where T : struct
        {
            int size = Marshal.SizeOf(typeof(T));
            byte[] byteArr = new byte[size];

            IntPtr arrPtr = Marshal.AllocHGlobal(size);
            try
            {
                Marshal.StructureToPtr(value, arrPtr, true);
                Marshal.Copy(arrPtr, byteArr, 0, size);
            }
            finally
            {
                Marshal.FreeHGlobal(arrPtr);
            }

            if (!BitConverter.IsLittleEndian)
                Array.Reverse(byteArr);
            return byteArr;
        }

        #region AOI Function
        /// <summary>
        /// Computes the size the image takes when fitted into the control with its aspect ratio
        /// kept. For example, a 640x360 image (ratio 0.5625) in a 400x300 box (ratio 0.75) fills
        /// the width and gives 400x225, while a 300x400 image gives 225x300. The box must have an
        /// image.
        /// </summary>
        Size GetDisplayedImageSize(ImageBoxEx pictureBox)
        {
            var bounds = pictureBox.ClientSize;
            var controlRatio = (float)bounds.Height / bounds.Width;
            var imageSize = pictureBox.Image.Size;
            var imageRatio = (float)imageSize.Height / imageSize.Width;
            Size temp;
            temp = new Size();

            if (controlRatio > imageRatio)
            {
                temp.Width = bounds.Width;
                temp.Height = (int)(imageRatio * bounds.Width);
            }
            else
            {
                temp.Height = bounds.Height;
                temp.Width = (int)((1 / imageRatio) * bounds.Height);
            }

            return temp;
        }

        /// <summary>
        /// Responds only while btn_AllDelete is visible, and only to the left button on a point
        /// inside the image. When pictureBox1 is in its size-or-move mode, movingIdx is set to the
        /// region being moved, or to the next free index for a new region.
        /// </summary>
        private void pictureBox_MouseDown(object sender, MouseEventArgs e)
        {
            if (!btn_AllDelete.Visible)
                return;

            // The point is stored in image coordinates before the checks run, so it is updated
            // even for clicks that are then refused.
            downPoint = pictureBox1.PointToImage(e.Location);

            if (!pictureBox1.IsPointInImage(e.Location))
            {
                MessageBox.Show(MultilingualOperation.GetTransText("Cannot draw object outside of image"));
                return;
            }

            if (e.Button != System.Windows.Forms.MouseButtons.Left)
            {
                return;
            }

            if (pictureBox1.isChangeSizeOrMove)
            {
                Point loc = pictureBox1.PointToImage(e.Location);
                if (isSelect)
                {
                    // When at is negative, it is filled from ObjectsBeingSelected at the click
                    // point. It is used below only if it is a valid index into AOIList.
                    if (at < 0)
                        at = ObjectsBeingSelected(loc.X, loc.Y);
                    if (at >= 0 && AOIList?.Count > at)
                    {
                        // The chosen region's size is zeroed and its selection cleared before it
                        // becomes movingIdx.
                        AOIList[at].reg.Width = 0;
                        AOIList[at].reg.Height = 0;
                        AOIList[at].IsSelected = false;
                        movingIdx = at;
                    }
                }
                else
                {
                    // One past the last index. For example, with three regions movingIdx becomes
                    // 3, the index an appended region will take.
                    movingIdx = AOIList.Count;
                }
            }
        }
        #endregion

    }
}
