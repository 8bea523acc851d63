using System;
using System.Collections.Generic;
using System.Diagnostics;
using System.Drawing;
using System.IO;
using System.Linq;
using System.Runtime.InteropServices;
using System.Windows.Forms;
using Newtonsoft.Json;
using OpenCvSharp.Extensions;
using WiseDetector.Common;
using WiseDetector.CustomUI;

namespace WiseDetector
{
    public partial class LearnAndSetupControl
    {
        /// <summary>
        /// Trains the detector on the snapshot's boxes one by one while the progress dialog shows
        /// each crop. Every positive box becomes a ModelDatas entry (snapshot name and crop), the
        /// model is exported to &lt;obj&gt;/&lt;obj&gt;.bin and the samples are listed again.
        /// </summary>
        private void Learn_Click(object sender, EventArgs e)
        {
            AddSelectionObjectToAOList();
            if (validObjects() == 0)
            {
                MessageBox.Show(MultilingualOperation.GetTransText("At least one rectangle is required for training."));
                return;
            }
            string folderName = lvObj.SelectedItems[0].SubItems[2].Text;
            ReadLearnData(folderName);
            List<AOIObject> boxes = AOIList.Where(ao => (ao.statusObject == 1 || ao.statusObject == -1) && ao.reg.Width > 0 && ao.reg.Height > 0).ToList();
            Learn.Text = MultilingualOperation.GetTransText("Wait..");
            Learn.Enabled = false;
            Learn.Refresh();

            wisedet_alg_setTrainingSize(_pAlg, cvImg.Width, cvImg.Height);
            LearnProgressDialog.Total_val = boxes.Count;
            LearnProgressDialog.Current_val = 0;
            LearnProgressDialog.SplashShow();
            using (Bitmap snapshot = BitmapConverter.ToBitmap(cvImg))
            {
                foreach (AOIObject ao in boxes)
                {
                    LearnProgressDialog.bitmap = snapshot.Clone(ao.reg, snapshot.PixelFormat);
                    WISEDET_BOX_ALTER_T[] sample = { new WISEDET_BOX_ALTER_T { x = ao.reg.X, y = ao.reg.Y, width = ao.reg.Width, height = ao.reg.Height, label = ao.statusObject } };
                    if (wisedet_alg_setDetector_ptr(_pAlg, cvImg.Data, sample, 1) != 0)
                    {
                        Trace.WriteLine("Training refused the box " + ao.reg);
                    }
                    else if (ao.statusObject == 1 && !objectLearnData.ModelDatas.Any(m => m.SeletImage.Name == CapImageName && m.SeletImage.Crop == ao.reg))
                    {
                        objectLearnData.ModelDatas.Add(new ModelData { SeletImage = new SelectImage { Name = CapImageName, Crop = ao.reg } });
                    }
                    LearnProgressDialog.Current_val++;
                }
            }
            LearnProgressDialog.SplashClose(ParentForm);

            SaveJsonData();
            if (wisedet_alg_exportModel_bstr(_pAlg, Path.Combine(objectDirPath, folderName, folderName + ".bin")) != 0)
            {
                Trace.WriteLine("Model export failed for " + folderName);
            }
            ListSamples(folderName);
            wisedet_alg_istraied(_pAlg, out bTrained);
            isLearned = bTrained;
            Learn.Text = MultilingualOperation.GetTransText("Train Again");
            Learn.Enabled = true;
        }

        /// <summary>
        /// Runs the trained detector on the snapshot on screen and shows its boxes in place of the
        /// earlier ones. With colours chosen, only boxes with one of them as a main colour stay.
        /// </summary>
        private void requestResultOntime()
        {
            wisedet_alg_istraied(_pAlg, out bTrained);
            if (!bTrained || pic2Playing || cvImg == null)
            {
                return;
            }
            wisedet_alg_setTrainingSize(_pAlg, cvImg.Width, cvImg.Height);
            if (wisedet_alg_runDetector_ptr(_pAlg, cvImg.Data, out IntPtr detected, out int count) != 0)
            {
                Trace.WriteLine("Detection failed");
                return;
            }
            int[] chosen = selectColorArr.Where(c => !c.IsEmpty).Select(c => c.ToArgb()).ToArray();
            List<WISEDET_BOX_ALTER_T> boxes = new List<WISEDET_BOX_ALTER_T>();
            for (int i = 0; i < count; i++)
            {
                WISEDET_BOX_ALTER_T box = Marshal.PtrToStructure<WISEDET_BOX_ALTER_T>(detected + i * Marshal.SizeOf<WISEDET_BOX_ALTER_T>());
                if (chosen.Length == 0 || chosen.Contains(tableLayoutPanel1.Controls[box.color1].BackColor.ToArgb()) || chosen.Contains(tableLayoutPanel1.Controls[box.color2].BackColor.ToArgb()))
                {
                    boxes.Add(box);
                }
            }
            AOIList.Clear();
            displayDetectObjs(boxes.ToArray());
            pictureBox1.Refresh();
        }

        /// <summary>
        /// Brings back the selected object's json and its model (validated, then imported), and
        /// lists its samples.
        /// </summary>
        private void LoadLearnJson(string selectDir)
        {
            ReadLearnData(selectDir);
            string binPath = Path.Combine(objectDirPath, selectDir, selectDir + ".bin");
            if (File.Exists(binPath))
            {
                if (wisedet_alg_checkModelValidation_bstr(_pAlg, binPath) == 0)
                {
                    wisedet_alg_importModel_bstr(_pAlg, binPath);
                }
                else
                {
                    Trace.WriteLine("Model refused: " + binPath);
                }
            }
            ListSamples(selectDir);
        }

        /// <summary>
        /// Takes the object's json as it is on disk, e.g. after a reset emptied it (the defaults
        /// when it has none).
        /// </summary>
        private void ReadLearnData(string selectDir)
        {
            objectLearnData = new LearnData();
            string jsonPath = Path.Combine(objectDirPath, selectDir, selectDir + ".json");
            if (File.Exists(jsonPath))
            {
                JsonConvert.PopulateObject(File.ReadAllText(jsonPath), objectLearnData);
            }
        }

        /// <summary>
        /// Shows each ModelDatas entry as its crop of the snapshot it names.
        /// </summary>
        private void ListSamples(string selectDir)
        {
            imageListPosi.Images.Clear();
            lvPositive.Items.Clear();
            foreach (ModelData model in objectLearnData.ModelDatas)
            {
                using (FileStream stream = File.OpenRead(Path.Combine(objectDirPath, selectDir, model.SeletImage.Name + ".bmp")))
                using (Bitmap snapshot = new Bitmap(stream))
                {
                    imageListPosi.Images.Add(snapshot.Clone(model.SeletImage.Crop, snapshot.PixelFormat));
                }
                lvPositive.Items.Add(new ListViewItem(model.SeletImage.Name, imageListPosi.Images.Count - 1));
            }
            ShowSampleCount();
        }
    }
}
