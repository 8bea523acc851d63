using System;
using System.Diagnostics;
using System.Drawing;
using System.IO;
using System.Windows.Forms;
using Newtonsoft.Json;
using WiseDetector.Common;

namespace WiseDetector
{
    public partial class LearnAndSetupControl
    {
        /// <summary>
        /// Gives the selected object its &lt;obj&gt;/&lt;obj&gt;.json when it has none: sensitivity
        /// 80, two empty colours and no model data.
        /// </summary>
        private void MakeObjectJson()
        {
            string selectDir = lvObj.SelectedItems[0].SubItems[2].Text;
            string jsonPath = Path.Combine(objectDirPath, selectDir, selectDir + ".json");
            if (!File.Exists(jsonPath))
            {
                LearnData data = new LearnData();
                data.Color.Add(Color.Empty);
                data.Color.Add(Color.Empty);
                File.WriteAllText(jsonPath, JsonConvert.SerializeObject(data));
            }
        }

        /// <summary>
        /// Loads the object's json into objectLearnData (the defaults when it has none) and puts
        /// its sensitivity and colours on the screen and into the detector.
        /// </summary>
        private void ReadJsonData(string selectDir)
        {
            ReadLearnData(selectDir);

            trackBar_Sensitivity.Value = objectLearnData.Sensitivity;
            val_Sensitivity.Text = objectLearnData.Sensitivity.ToString();
            wisedet_alg_setSensitivity(_pAlg, (uint)objectLearnData.Sensitivity);

            for (int i = 0; i < selectColorArr.Length; i++)
            {
                selectColorArr[i] = i < objectLearnData.Color.Count ? objectLearnData.Color[i] : Color.Empty;
            }
            // A chosen colour's panel has no border style, as tableLayoutPanel_Color_Click sets it.
            for (byte i = 0; i < 9; i++)
            {
                if (this.tableLayoutPanel1.Controls[i] is Panel panel)
                {
                    panel.BorderStyle = Array.IndexOf(selectColorArr, panel.BackColor) >= 0 ? BorderStyle.None : BorderStyle.FixedSingle;
                }
            }

            label_pos.Text = string.Format("{0}({1})", MultilingualOperation.GetTransText("Detect"), selectDir);
        }

        /// <summary>
        /// Writes the selected object's sensitivity, colours and model data to its json. Without a
        /// selected object there is no json to write.
        /// </summary>
        private void SaveJsonData()
        {
            if (lvObj.SelectedItems.Count == 0)
            {
                return;
            }
            string selectDir = lvObj.SelectedItems[0].SubItems[2].Text;
            objectLearnData.Sensitivity = trackBar_Sensitivity.Value;
            objectLearnData.Color.Clear();
            objectLearnData.Color.AddRange(selectColorArr);
            File.WriteAllText(Path.Combine(objectDirPath, selectDir, selectDir + ".json"), JsonConvert.SerializeObject(objectLearnData));
        }

        /// <summary>
        /// Makes a new object folder ("NewObject", then "NewObject_01", ...) and selects it.
        /// </summary>
        private void button_new_Click(object sender, EventArgs e)
        {
            GetObjectInDirectory(MakeObjectDirFile("NewObject"));
        }

        private void btnObjDel_Click(object sender, EventArgs e)
        {
            ObjDelete((Button)sender);
        }

        /// <summary>
        /// Deletes the object of the button's row (its Tag is the 1-based row number) after
        /// confirmation, then rebuilds the list, keeping another selected object selected.
        /// </summary>
        private void ObjDelete(Button button)
        {
            ListViewItem item = lvObj.Items[(int)button.Tag - 1];
            string objectName = item.SubItems[2].Text;
            if (MessageBox.Show(objectName + "\r\n" + MultilingualOperation.GetTransText("Do you want to delete the object?"),
                MultilingualOperation.GetTransText("Alert"), MessageBoxButtons.YesNo) != DialogResult.Yes)
            {
                return;
            }

            bool wasSelected = item.Selected;
            string selectObject = null;
            if (lvObj.SelectedItems.Count > 0 && !wasSelected)
            {
                selectObject = lvObj.SelectedItems[0].SubItems[2].Text;
            }
            try
            {
                // Releases finalizable handles on files in the folder, as the .dat import does.
                GC.Collect();
                GC.WaitForPendingFinalizers();
                Directory.Delete(Path.Combine(objectDirPath, objectName), true);
            }
            catch (Exception ex)
            {
                Trace.WriteLine(ex);
            }
            GetObjectInDirectory(selectObject);
            // Mono's Items.Clear raises no selection change, so the screen would keep showing the
            // deleted object.
            if (wasSelected)
            {
                lvObj_SelectedIndexChanged(lvObj, EventArgs.Empty);
            }
        }
    }
}
