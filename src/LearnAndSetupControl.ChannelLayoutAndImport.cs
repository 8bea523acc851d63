/*
 * Lays out the channel buttons once a device's channel count is known, imports a still image into
 * the selected object's folder, and updates the connection-status labels. Each time the control
 * becomes visible it starts timerGetChannel. CheckInitChannel waits for isGetinitChannel, then
 * lays out the buttons and stops that timer. An image import sets isImageImport before calling
 * button_pause_Click and stamps imageImportTime afterwards. ImageimportTimeCheck then reports
 * whether that import happened within the last 300 ms.
 */
using System;
using System.Linq;
using System.Windows.Forms;
using System.Drawing;
using WiseDetector.Common;
using System.IO;
using Newtonsoft.Json;
using ListViewEmbeddedControls;

namespace WiseDetector
{
    public partial class LearnAndSetupControl : UserControl
    {
        /// <summary>
        /// Places label_ch_name and shows btnCh1 to btnCh4 in a row for maxchannel channels. At
        /// most four buttons are placed, and larger values only shift the start further left.
        /// Buttons at or beyond maxchannel are neither moved nor hidden here.
        /// </summary>
        public void CreateChannelBtn(int maxchannel)
        {
            // If any of these controls needs marshalling, the layout is queued with BeginInvoke on
            // btnCh1's UI thread. The method then returns before the layout is applied.
            if (btnCh1.InvokeRequired || btnCh2.InvokeRequired || btnCh3.InvokeRequired || btnCh4.InvokeRequired || label_ch_name.InvokeRequired)
            {
                btnCh1.BeginInvoke(new MethodInvoker(() =>
                {
                    // The label starts at half the panel width, minus its own width, minus one
                    // button width per channel. Example: panel 800, label 60, button 50, two
                    // channels gives x = 400 - 60 - 100 = 240.
                    int x = panel3.Size.Width / 2 - label_ch_name.Size.Width - btnCh1.Size.Width * maxchannel;
                    int y = label_ch_name.Location.Y;

                    label_ch_name.Location = new Point(x, y);

                    for (int i = 0; i < maxchannel; i++)
                    {
                        switch (i)
                        {
                            case 0:
                                // Each step advances x by the previous control's width plus its
                                // right margin plus the next button's right margin. With margins
                                // of 3 in the example, btnCh1 lands at 306 and btnCh2 at 362.
                                // Buttons sit at y 5, while the label keeps its own Y.
                                x = x + label_ch_name.Size.Width + label_ch_name.Margin.Right + btnCh1.Margin.Right;
                                btnCh1.Location = new Point(x, 5);
                                btnCh1.Visible = true;
                                break;
                            case 1:
                                x = x + btnCh1.Size.Width + btnCh1.Margin.Right + btnCh2.Margin.Right;
                                btnCh2.Location = new Point(x, 5);
                                btnCh2.Visible = true;
                                break;
                            case 2:
                                x = x + btnCh2.Size.Width + btnCh2.Margin.Right + btnCh3.Margin.Right;
                                btnCh3.Location = new Point(x, 5);
                                btnCh3.Visible = true;
                                break;
                            case 3:
                                x = x + btnCh3.Size.Width + btnCh3.Margin.Right + btnCh4.Margin.Right;
                                btnCh4.Location = new Point(x, 5);
                                btnCh4.Visible = true;
                                break;
                            default:
                                break;
                        }
                    }
                }));
            }
            else
            {
                // Same calculation as the invoked branch, run directly when already on the UI
                // thread.
                int x = panel3.Size.Width / 2 - label_ch_name.Size.Width - btnCh1.Size.Width * maxchannel;
                int y = label_ch_name.Location.Y;

                label_ch_name.Location = new Point(x, y);

                for (int i = 0; i < maxchannel; i++)
                {
                    switch (i)
                    {
                        case 0:
                            x = x + label_ch_name.Size.Width + label_ch_name.Margin.Right + btnCh1.Margin.Right;
                            btnCh1.Location = new Point(x, 5);
                            btnCh1.Visible = true;
                            break;
                        case 1:
                            x = x + btnCh1.Size.Width + btnCh1.Margin.Right + btnCh2.Margin.Right;
                            btnCh2.Location = new Point(x, 5);
                            btnCh2.Visible = true;
                            break;
                        case 2:
                            x = x + btnCh2.Size.Width + btnCh2.Margin.Right + btnCh3.Margin.Right;
                            btnCh3.Location = new Point(x, 5);
                            btnCh3.Visible = true;
                            break;
                        case 3:
                            x = x + btnCh3.Size.Width + btnCh3.Margin.Right + btnCh4.Margin.Right;
                            btnCh4.Location = new Point(x, 5);
                            btnCh4.Visible = true;
                            break;
                        default:
                            break;
                    }
                }
            }
        }

        protected override void OnVisibleChanged(EventArgs e)
        {
            base.OnVisibleChanged(e);

            // Restarting the timer on every show lets channel setup run again after the control
            // was hidden. It is skipped while the control is disposing.
            if (this.Visible && !this.Disposing)
            {
                timerGetChannel.Start();
            }
        }


        /// <summary>
        /// Does nothing until isGetinitChannel is set. It then reads the device for firstItemMac,
        /// lays out its MaxChannel buttons and stops the timer, so setup runs once per start. When
        /// the control is hosted, it also calls enableAssignment on the parent WiseDetectorForm.
        /// </summary>
        private void CheckInitChannel(object sender, EventArgs e)
        {
            if (isGetinitChannel)
            {
                DeviceManagerSingleton.Instance.GetDevice(firstItemMac, out FensafenDevice device);
                CreateChannelBtn(device.MaxChannel);
                timerGetChannel.Stop();
                if (this.ParentForm != null)
                {
                    ((WiseDetectorForm)this.ParentForm).enableAssignment();
                }
            }
        }
        /// <summary>
        /// Giving lvObj focus on each wheel event lets the list itself receive the scrolling.
        /// </summary>
        private void lvObj_MouseWheel(object sender, MouseEventArgs e)
        {
            lvObj.Focus();
        }

        private void ImageImportButton_Click(object sender, EventArgs e)
        {
            // Clearing this state first means a cancelled or rejected import leaves isImageImport
            // false and no save path.
            imageImport_savePath = string.Empty;
            isImageImport = false;

            //선택되어있는 object의 폴더 경로를 얻는다
            string objectName = string.Empty;
            Image image = null;
            if (lvObj.SelectedItems.Count > 0)
            {
                // The object name comes from the third column (SubItems index 2) of the first
                // selected row.
                objectName = lvObj.SelectedItems[0].SubItems[2].Text;
            }
            else
            {
                MessageBox.Show(MultilingualOperation.GetTransText("Please select the object for image import."), MultilingualOperation.GetTransText("Alert"));
                System.Windows.Forms.Cursor.Current = Cursors.Default;
                return;
            }

            OpenFileDialog openFileDialog = new OpenFileDialog
            {
                DefaultExt = ".bmp",
                Filter = "Images Files(*.jpg; *.jpeg; *.bmp; *.png)|*.jpg;*.jpeg;*.bmp;*.png",
                Multiselect = false,
                InitialDirectory = objectDirPath
            };

            if (openFileDialog.ShowDialog() == System.Windows.Forms.DialogResult.OK)
            {
                try
                {
                    // Backslashes are converted to the platform separator before loading.
                    image = Image.FromFile(openFileDialog.FileName.Replace('\\', Path.DirectorySeparatorChar));
                    // When no resolution is known yet, 1920x1080 is assumed. The picked image must
                    // match exactly, so a 1280x720 file is rejected.
                    if (resolution_width == 0 && resolution_height == 0)
                    {
                        resolution_width = 1920;
                        resolution_height = 1080;
                    }
                    if (image.Width != resolution_width || image.Height != resolution_height)
                    {
                        MessageBox.Show(MultilingualOperation.GetTransText("Only images with 1920x1080 resolution are possible."), MultilingualOperation.GetTransText("Alert"));
                        System.Windows.Forms.Cursor.Current = Cursors.Default;
                        return;
                    }
                    // The target is objectDirPath/objectName/<picked file name> with the extension
                    // forced to .bmp. For example, "a.png" is saved as "a.bmp" and re-encoded as a
                    // bitmap.
                    imageImport_savePath = (System.IO.Path.Combine(objectDirPath, objectName) + "\\" + openFileDialog.SafeFileName).Replace('\\', Path.DirectorySeparatorChar);
                    imageImport_savePath = Path.ChangeExtension(imageImport_savePath, ".bmp");

                    if (image != null)
                    {
                        // An existing file is never overwritten. The import stops with a message
                        // and isImageImport stays false.
                        if (!File.Exists(imageImport_savePath))
                        {
                            image.Save(imageImport_savePath, System.Drawing.Imaging.ImageFormat.Bmp);
                        }
                        else
                        {
                            MessageBox.Show(MultilingualOperation.GetTransText("An image file with the same name exists in the object folder."), MultilingualOperation.GetTransText("Alert"));
                            return;
                        }
                    }
                    if (lvPositive.Items.Count == 0)
                    {
                        // With no positive items listed, the selection on pictureBox1 is cleared
                        // through a synchronous Invoke on its UI thread.
                        pictureBox1.Invoke(new MethodInvoker(() =>
                        {
                            pictureBox1.SelectionRegion = RectangleF.Empty;
                            pictureBox1.isChangeSizeOrMove = false;
                            pictureBox1.isFixedSizeRec = false;
                            pictureBox1.Refresh();
                            pictureBox1.isMouseHoldMove = false;
                        }));
                    }
                    // Switches the view into snapshot mode: drawing buttons are hidden, Learn and
                    // Reset are disabled, playback is flagged and the pause button reads
                    // "Snapshot".
                    lastSnapshot = DateTime.Now;
                    button_nega_draw.Visible = false;
                    btn_Select.Visible = false;
                    btn_Drawing.Visible = false;
                    btn_Delete.Visible = false;
                    btn_AllDelete.Visible = false;
                    btn_AllInvert.Visible = false;
                    pictureBox1.Visible = true;
                    Learn.Enabled = false;
                    buttonReset.Enabled = false;
                    pic2Playing = true;
                    button_pause.Text = MultilingualOperation.GetTransText("Snapshot");

                    // isImageImport must be true before button_pause_Click runs, so that handler
                    // can see the snapshot comes from an import. imageImportTime is stamped only
                    // after it returns.
                    isImageImport = true;

                    button_pause_Click(sender, e);
                    imageImportTime = DateTime.Now;
                }
                catch (Exception)
                {
                    // Any exception from loading, checking or saving undoes the import flags and
                    // path before the alert is shown.
                    isImageImport = false;
                    imageImport_savePath = string.Empty;
                    MessageBox.Show(MultilingualOperation.GetTransText("Image import failed."), MultilingualOperation.GetTransText("Alert"));
                }
                finally
                {
                    // This also runs on the early returns inside the try. It releases the image,
                    // and with it the hold Image.FromFile keeps on the source file.
                    if (image != null) image.Dispose();
                }
            };
        }

        /// <summary>
        /// Returns true only within 300 ms of the last import and clears isImageImport, so the flag
        /// is consumed once. Once the window has passed, the timestamp is dropped and later calls
        /// return false at once. Example: a call at 120 ms returns true, one at 450 ms returns
        /// false.
        /// </summary>
        private bool ImageimportTimeCheck()
        {
            if (imageImportTime != null)
            {
                if ((DateTime.Now - (DateTime)imageImportTime).TotalMilliseconds < 300)
                {
                    isImageImport = false;
                    return true;
                }
                else
                {
                    imageImportTime = null;
                }
            }
            return false;
        }
        private void SetConnectStatusLabel(string txt)
        {
            connectStatusLabel.Text = txt;
            // The match is on the translated "Connection Failed" text, so the check follows the
            // active language. The download path label and link show only in that case and are
            // hidden otherwise.
            if (connectStatusLabel.Text.Contains(MultilingualOperation.GetTransText("Connection Failed")))
            {
                downloadPathLabel.Text = "  * " + MultilingualOperation.GetTransText("Download Path") + " : ";
                downloadPathLabel.Visible = true;
                linkLabel1.Visible = true;
            }
            else
            {
                downloadPathLabel.Visible = false;
                linkLabel1.Visible = false;
            }
        }

        private void linkLabel1_LinkClicked(object sender, LinkLabelLinkClickedEventArgs e)
        {
            // Opens the link's fixed address through the shell, which hands it to the default
            // browser.
            System.Diagnostics.Process.Start(new System.Diagnostics.ProcessStartInfo("http://www.microsoft.com/en-us/download/details.aspx?id=35") { UseShellExecute = true });
        }

        protected override void Dispose(bool disposing)
        {
            // Designer components are released only on explicit disposal, before the base class
            // cleans up.
            if (disposing && (components != null))
            {
                components.Dispose();
            }
            base.Dispose(disposing);
        }
    }
}
