/*
 * Backs the teaching screen of a detector control. Tool buttons switch between drawing and
 * selecting rectangles on pictureBox1, and other buttons delete or invert the objects held in
 * AOIList, where statusObject 1 marks a positive sample and any other value a negative one.
 * Sensitivity and colour choices are passed to the native algorithm through _pAlg, and the result
 * is then refreshed and saved as JSON. DrawGraphic paints AOIList and the live selection region
 * with labels. displayDetectObjs appends the algorithm's boxes to the same list. InitWiseDetector
 * rebuilds the algorithm and clears all of this shared state, and buttonReset_Click calls it
 * before rewriting the selected object's files.
 */
using System;
using System.Collections.Generic;
using System.Drawing;
using System.IO;
using System.Reflection;
using System.Windows.Forms;
using OpenCvSharp;
using Size = OpenCvSharp.Size;
using Cyotek.Windows.Forms;

namespace WiseDetector
{
    public unsafe partial class LearnAndSetupControl : UserControl
    {
        #region Thumbnail 영역 지정

        /// <summary>
        /// Shows the current mode. The button for the active mode (drawing when isDrawing is true,
        /// selecting otherwise) gets the ActiveBorder colour and is disabled so it cannot be
        /// pressed again, while the other button is enabled. In both branches focus returns to
        /// pictureBox1 so mouse input goes straight to the canvas.
        /// </summary>
        void SetButtonLayout()
        {
            if (isDrawing == true)
            {
                btn_Drawing.BackColor = SystemColors.ActiveBorder;
                btn_Select.BackColor = SystemColors.Window;
                btn_Drawing.Enabled = false;
                btn_Select.Enabled = true;
                pictureBox1.Focus();
            }
            else
            {
                btn_Drawing.BackColor = SystemColors.Window;
                btn_Select.BackColor = SystemColors.ActiveBorder;
                btn_Drawing.Enabled = true;
                btn_Select.Enabled = false;
                pictureBox1.Focus();
            }
        }
        private void btn_Delete_Click(object sender, EventArgs e)
        {
            // DeleteSelectedObjects can return early after a message, but isFirstRect is still
            // cleared on every path.
            DeleteSelectedObjects();
            isFirstRect = false;
        }

        private void btn_AllDelete_Click(object sender, EventArgs e)
        { 
            // With nothing to delete, only the pending selection region is cleared and no prompt
            // is shown. This return skips the flag resets at the end of the method.
            if (AOIList == null || AOIList.Count == 0)
            {
                pictureBox1.SelectionRegion = Rectangle.Empty;
                return;
            }

            if (MessageBox.Show(MultilingualOperation.GetTransText("Are you sure to delete all?"), MultilingualOperation.GetTransText("Alert"), MessageBoxButtons.YesNo) == DialogResult.Yes)
            {
                // Before training, fixed-size rectangle drawing is switched off. After training,
                // the last object's size is kept as the default, but only when both sides are
                // non-negative.
                if (bTrained == false)
                {
                    pictureBox1.isFixedSizeRec = false;
                }
                else
                {
                    if (AOIList[AOIList.Count - 1].reg.Width >= 0 && AOIList[AOIList.Count - 1].reg.Height >= 0)
                    {
                        defaultSizeX = AOIList[AOIList.Count - 1].reg.Width;
                        defaultSizeY = AOIList[AOIList.Count - 1].reg.Height;
                    }
                }

                isDeleteAllObject = true;

                // Reads the first object's size before the list is replaced on the next line.
                // AOIList[0] exists because the empty case has already returned.
                defaultSizeX = AOIList[0].reg.Width;
                defaultSizeY = AOIList[0].reg.Height;
                // Assigns a new empty list instead of clearing the old one. objAtTmp goes back to
                // -1, as it does after a partial delete.
                AOIList = new List<AOIObject>();
                objAtTmp = -1;

                pictureBox1.SelectionRegion = new Rectangle();
                // Refresh is marshalled onto pictureBox1's thread through Invoke, like the other
                // redraws in this file.
                pictureBox1.Invoke(new MethodInvoker(() => {
                    pictureBox1.Refresh();
                }));
            }
            // These two resets run whether the user answered Yes or No.
            isFirstRect = false;
            pictureBox1.isMouseHoldMove = false;
        }
        /// <summary>
        /// Works in two steps. First, a drawn selection region of positive size switches its colour
        /// between positiveColor and negativeColor. Then every selected object flips its status: 1
        /// becomes -1 and any other value becomes 1. For example, selected items with statuses 1,
        /// -1 and 0 end as -1, 1 and 1.
        /// </summary>
        private void btn_AllInvert_Click(object sender, EventArgs e)
        {
            if (pictureBox1.SelectionRegion.Width > 0 && pictureBox1.SelectionRegion.Height > 0)
            {
                if (pictureBox1.SelectionColor == positiveColor)
                {
                    pictureBox1.SelectionColor = negativeColor;
                }
                else
                {
                    pictureBox1.SelectionColor = positiveColor;
                }
            }
            if (AOIList != null)
            {
                if (AOIList.Count > 0)
                {
                    if (!ObjectsHasSelected())
                    {
                        // This test is the reverse of the one at the top, so the warning only
                        // appears when no region colour was toggled either.
                        if (pictureBox1.SelectionRegion.Width <= 0 || pictureBox1.SelectionRegion.Height <= 0)
                        {
                            MessageBox.Show(MultilingualOperation.GetTransText("Please select objects before invert."));
                            return;
                        }
                    }
                    foreach (var item in AOIList)
                    {
                        if (item.IsSelected)
                        {
                            if (item.statusObject == 1)
                            {
                                item.statusObject = -1;
                            }
                            else
                            {
                                item.statusObject = 1;
                            }
                        }
                    }
                }
            }
            pictureBox1.Invoke(new MethodInvoker(() => {
                pictureBox1.Refresh();
            }));
            isFirstRect = false;
        }

        /// <summary>
        /// Shows the sensitivity and colour panels in place of the learning view. When an object
        /// row is selected, that object's stored settings are loaded by the name in its third
        /// column.
        /// </summary>
        public void buttonSetup_Click(object sender, EventArgs e)
        {
            TranslateFormLanguage();
            this.panel_sen.Visible = true;
            this.panel_col.Visible = true;
            this.splitContainer1.Visible = false;

            if (lvObj.SelectedItems.Count > 0)
            {
                ReadJsonData(lvObj.SelectedItems[0].SubItems[2].Text);
            }
        }

        /// <summary>
        /// Returns to the learning view by reversing the visibility set in buttonSetup_Click.
        /// </summary>
        public void buttonLearn_Click(object sender, EventArgs e)
        {
            TranslateFormLanguage();
            this.panel_sen.Visible = false;
            this.panel_col.Visible = false;
            this.splitContainer1.Visible = true;
        }
        
        /// <summary>
        /// Fixed labels are simply re-fetched. Labels whose text depends on state are recognised by
        /// comparing the current text with its English or Korean form, and that form is then
        /// replaced with the translation. Text that matches neither form is left as it is.
        /// </summary>
        private void TranslateFormLanguage()
        {
            this.button_new.Text = MultilingualOperation.GetTransText("New Object");
            
            if (this.button_pause.Text == "Snapshot" || this.button_pause.Text == "스냅샷")
            {
                this.button_pause.Text = MultilingualOperation.GetTransText("Snapshot");
            }
            else if (this.button_pause.Text == "Play" || this.button_pause.Text == "재생")
            {
                this.button_pause.Text = MultilingualOperation.GetTransText("Play");
            }
            else if (this.button_pause.Text == "Stopped" || this.button_pause.Text == "중지됨")
            {
                this.button_pause.Text = MultilingualOperation.GetTransText("Stopped");
            }

            if (this.Learn.Text == "Train" || this.Learn.Text == "학습")
            {
                this.Learn.Text = MultilingualOperation.GetTransText("Train");
            }
            else if (this.Learn.Text == "Train Again" || this.Learn.Text == "재학습")
            {
                this.Learn.Text = MultilingualOperation.GetTransText("Train Again");
            }
            else if (this.Learn.Text == "Wait.." || this.Learn.Text == "대기..")
            {
                this.Learn.Text = MultilingualOperation.GetTransText("Wait..");
            }
            else if (this.Learn.Text == "Training end" || this.Learn.Text == "학습 종료")
            { 
                this.Learn.Text = MultilingualOperation.GetTransText("Training end");
            }

            if (this.label_pos.Text == "Detect" || this.label_pos.Text == "검출")
            {
                this.label_pos.Text = MultilingualOperation.GetTransText("Detect");
            }
            else
            {
                // Expects the form "word(count)". Splitting "Detect(3)" on both brackets gives
                // "Detect", "3" and "", so element 1 is "3" and the label becomes the translated
                // word followed by "(3)".
                string tempStr = this.label_pos.Text.Split(new char[] { '(', ')' })[1];
                this.label_pos.Text = string.Format("{0}({1})", MultilingualOperation.GetTransText("Detect"), tempStr);
            }

            if (this.label_pos_count.Text == "Samples : 0" || this.label_pos_count.Text == "샘플 : 0")
            {
                this.label_pos_count.Text = string.Format("{0} : 0", MultilingualOperation.GetTransText("Samples"));
            }
            else
            {
                // For "Samples : 12", element 1 after splitting on ':' is " 12", which Trim turns
                // into "12". The count is kept and only the word is translated.
                string tempStr = this.label_pos_count.Text.Split(':')[1].Trim();
                this.label_pos_count.Text = string.Format("{0} : {1}", MultilingualOperation.GetTransText("Samples"), tempStr);
            }

            this.buttonReset.Text = MultilingualOperation.GetTransText("Reset");
            this.btnObjImport.Text = MultilingualOperation.GetTransText("Load");
            this.btnObjExport.Text = MultilingualOperation.GetTransText("Save");
            this.btn_Delete.Text = MultilingualOperation.GetTransText("Delete");
            this.btn_AllDelete.Text = MultilingualOperation.GetTransText("Delete All");
            
            this.lvObj.Columns[1].Text = MultilingualOperation.GetTransText("Columns_No");
            this.lvObj.Columns[2].Text = MultilingualOperation.GetTransText("Name");

            // The failure message is rebuilt on every call so later uses get the current language.
            // Contains is used because the shown message carries more text than the heading it is
            // matched on.
            connectionFailMsg = "[" + MultilingualOperation.GetTransText("Connection Failed") + "]\n\n" + MultilingualOperation.GetTransText("If there is no problem with the device, please install DirectX SDK and try again.");
            if (this.connectStatusLabel.Text.Contains("Connection Failed") || this.connectStatusLabel.Text.Contains("연결 실패"))
            {
                SetConnectStatusLabel(connectionFailMsg);
            }

            // Unlike the failure message, these two status texts must match the whole label
            // exactly.
            if (this.connectStatusLabel.Text == "Failed to get video address" || this.connectStatusLabel.Text == "영상 주소 가져오기 실패")
            {
                SetConnectStatusLabel(MultilingualOperation.GetTransText("Failed to get video address"));
            }
            else if (this.connectStatusLabel.Text == "Failed to get profile information" || this.connectStatusLabel.Text == "프로파일 정보 가져오기 실패")
            {
                SetConnectStatusLabel(MultilingualOperation.GetTransText("Failed to get profile information"));
            }

            this.buttonReconnect.Text = MultilingualOperation.GetTransText("Reconnect");

            this.label1.Text = MultilingualOperation.GetTransText("Sensitivity");
            this.lbl_Sensitivity.Text = MultilingualOperation.GetTransText("Sensitivity");
            this.label_sen_help.Text = MultilingualOperation.GetTransText("The sensitivity setting can be set as a value from 0 to 100. The higher the number, the more objects are detected. It can be adjusted and used according to the characteristics of the object.");
            this.label2.Text = MultilingualOperation.GetTransText("Color");
            this.label3.Text = MultilingualOperation.GetTransText("Color");
            this.label6.Text = MultilingualOperation.GetTransText("You can choose up to 2 colors. If at least one color overlaps with the selected color and the color of the detected object, it will be displayed as a final result.");
            this.btn_Import.Text = MultilingualOperation.GetTransText("Import");
        }

        private void trackBar_Sensitivity_Scroll(object sender, EventArgs e)
        {
            // The number label always follows the bar. The algorithm is only updated for 1 to 100,
            // so a value of 0 changes the label but not the detector.
            this.val_Sensitivity.Text = trackBar_Sensitivity.Value.ToString();

            if (trackBar_Sensitivity.Value > 0 && trackBar_Sensitivity.Value <= 100)
            {
                wisedet_alg_setSensitivity(_pAlg, (uint)trackBar_Sensitivity.Value);

                // Results are re-requested with the new sensitivity. They are saved only when an
                // object row is selected, so there is a file to write to.
                requestResultOntime();
                if (lvObj.SelectedItems.Count > 0)
                {
                    SaveJsonData();
                }
            }
        }

        /// <summary>
        /// A panel with BorderStyle.None counts as a chosen colour, and the paint handler frames
        /// it. The clicked panel is toggled first, then the chosen panels are counted. If the count
        /// goes above two the toggle is undone and a warning is shown. For example, with two
        /// colours chosen, clicking a third gives cnt 3 and that panel is reverted.
        /// </summary>
        private void tableLayoutPanel_Color_Click(object sender, EventArgs e)
        {
            if (((Panel)sender).BorderStyle == BorderStyle.FixedSingle)
            {
                ((Panel)sender).BorderStyle = BorderStyle.None;
            }
            else {
                ((Panel)sender).BorderStyle = BorderStyle.FixedSingle;
            }

            int cnt=0;
            // Reads controls 0 to 8 of tableLayoutPanel1, so the panel must hold at least nine
            // controls. A control that is not a Panel is skipped.
            for (byte i = 0; i < 9; i++)
            {
                if (this.tableLayoutPanel1.Controls[i] is Panel panel)
                {
                    if (panel.BorderStyle == BorderStyle.None)
                    {
                        cnt++;
                    }
                }
            }

            if (cnt > 2)
            {
                if (((Panel)sender).BorderStyle == BorderStyle.FixedSingle)
                {
                    ((Panel)sender).BorderStyle = BorderStyle.None;
                }
                else
                {
                    ((Panel)sender).BorderStyle = BorderStyle.FixedSingle;
                }

                MessageBox.Show(MultilingualOperation.GetTransText("Only 2 colors are available."));
                return;
            }

            // Rebuilds selectColorArr in control order. If panels 2 and 5 are chosen, slot 0 gets
            // panel 2's colour and slot 1 gets panel 5's. A slot that no chosen panel fills stays
            // Color.Empty.
            selectColorArr[0] = Color.Empty;
            selectColorArr[1] = Color.Empty;
            int j = 0;
            for (byte i = 0; i < 9; i++)
            {
                if (this.tableLayoutPanel1.Controls[i] is Panel panel)
                {
                    if (panel.BorderStyle == BorderStyle.None)
                    {
                        if (j < 2)
                        {
                            selectColorArr[j++] = panel.BackColor;
                        }
                    }
                    else
                    {
                        // Both slots were just emptied, so this only has an effect when an
                        // unchosen panel that comes later has the same BackColor as a chosen one.
                        // In that case the matching slot is cleared again.
                        if (selectColorArr[0] == panel.BackColor)
                        {
                            selectColorArr[0] = Color.Empty;
                        }

                        if (selectColorArr[1] == panel.BackColor)
                        {
                            selectColorArr[1] = Color.Empty;
                        }
                    }
                }
            }

            // The result is refreshed and saved after every accepted change, even with no object
            // row selected.
            requestResultOntime();
            SaveJsonData();
        }

        /// <summary>
        /// Chosen colours, meaning panels with no border style, get a 3-pixel lime frame. It is
        /// drawn around the panel's client area.
        /// </summary>
        private void panel_color_Paint(object sender, PaintEventArgs e)
        {
            if (sender is Panel panel)
            {
                if (panel.BorderStyle == BorderStyle.None)
                {
                    int border = 3;
                    Color bordercolor = Color.Lime;
                    ButtonBorderStyle style = ButtonBorderStyle.Solid;
                    if (e.Graphics != null)
                    {
                        // The same colour, width and style are passed for the left, top, right and
                        // bottom edges in turn.
                        ControlPaint.DrawBorder(e.Graphics, panel.ClientRectangle, bordercolor, border, style,
                                                                             bordercolor, border, style,
                                                                             bordercolor, border, style,
                                                                             bordercolor, border, style);
                    }
                }
            }
        }

        
        #endregion
      

        // 그림 그리기
        private void On_Paint(object sender, PaintEventArgs e)
        {
            // Any exception from DrawGraphic is caught and dropped, so a failed paint leaves the
            // frame partly drawn instead of raising.
            try
            {
                DrawGraphic(e.Graphics, true);
            }
            catch
            {}
        }

        /// <summary>
        /// When bpictureBox1 is true, image coordinates are mapped to control coordinates through
        /// GetOffsetRectangle. Otherwise the raw image coordinates are used. All drawing runs
        /// inside pictureBox1.Invoke. The live selection region's label is drawn first, then every
        /// rectangle in AOIList with its own label.
        /// </summary>
        private void DrawGraphic(Graphics graphics, bool bpictureBox1)
        {
            if (AOIList == null)
                return;

            pictureBox1.Invoke(new MethodInvoker(() =>
            {
                try
                {
                    // Runs when the region has a non-zero width or a non-zero height. Whether it
                    // is positive or negative comes from its current colour.
                    if (pictureBox1.SelectionRegion.Width != 0 || pictureBox1.SelectionRegion.Height != 0)
                    {
                        int posNeg;
                        if (isShowLabel)
                        {
                            if (pictureBox1.SelectionColor == positiveColor)
                            {
                                posNeg = 1;
                            }
                            else
                            {
                                posNeg = -1;
                            }

                            string folderName = "";
                            if (lvObj.SelectedItems.Count > 0)
                            {
                                folderName = lvObj.SelectedItems[0].SubItems[2].Text;
                            }
                            else
                            {
                                folderName = "New Object";
                            }

                            string label = "";
                            // While a new region is being drawn, it is numbered with
                            // AOIList.Count, which is the index it will get once added. With three
                            // objects, for example, it shows "[P] 3". While moving or resizing,
                            // movingIdx is shown instead, and the label stays empty if that index
                            // is negative.
                            if(!pictureBox1.isChangeSizeOrMove)
                            {
                                if (posNeg == 1)
                                {
                                    label = folderName + ", [P] " + AOIList.Count.ToString();
                                }
                                else
                                {
                                    label = "[N] " + AOIList.Count.ToString();
                                }
                            }
                            else
                            {
                                if(movingIdx >= 0)
                                {
                                    if (posNeg == 1)
                                    {
                                        label = folderName + ", [P] " + movingIdx.ToString();
                                    }
                                    else
                                    {
                                        label = "[N] " + movingIdx.ToString();
                                    }
                                }
                            }

                            // In select mode the label is replaced by the one for the last
                            // selected item of positive size, in list order.
                            if (isSelect == true)
                            {                                
                                foreach (var item in AOIList)
                                {
                                    if (item.IsSelected && (item.reg.Height > 0 && item.reg.Width > 0))
                                    {
                                        if (item.statusObject == 1)
                                        {
                                            label = item.folderLabel + ", [P] " + AOIList.IndexOf(item) +" C-" + item.color1 + ","+ item.color2;
                                        }
                                        else
                                        {
                                            label = "[N] " + AOIList.IndexOf(item);
                                        }
                                    }
                                }
                            }
                            RectangleF selectableRect = new RectangleF();
                            if (bpictureBox1)
                            {
                                selectableRect = pictureBox1.GetOffsetRectangle(pictureBox1.SelectionRegion);
                            }
                            else
                            {
                                selectableRect = new RectangleF(pictureBox1.SelectionRegion.Location, pictureBox1.SelectionRegion.Size);
                            }

                            if (isShowLabel == true)
                                graphics.DrawString(label, new Font("Arial", 8), posNeg == 1 ? Brushes.DarkGreen : Brushes.DarkRed, new PointF((int)selectableRect.X - 2, (int)selectableRect.Y - 16));
                        }
                    }
                    // Only items of RECTANGLE shape are drawn. Each item gets its own try so one
                    // failing item does not stop the rest.
                    foreach (AOIObject item in AOIList)
                    {
                        if (item.shtype == ShapeType.RECTANGLE)
                        {
                            RectangleF selectableRect = new RectangleF();
                            try
                            {
                                if (bpictureBox1)
                                {
                                    selectableRect = pictureBox1.GetOffsetRectangle(item.reg);
                                }
                                else
                                {
                                    selectableRect = new RectangleF(item.reg.Location, item.reg.Size);
                                }
                                // Rounds the on-screen width and height up to the next multiple of
                                // 4 for display only, so a width of 37 or 36.5 is drawn as 40.
                                // item.reg itself is left unchanged.
                                selectableRect.Width = (float)Math.Ceiling(selectableRect.Width);
                                selectableRect.Height = (float)Math.Ceiling(selectableRect.Height);
                                while (selectableRect.Width % 4 != 0)
                                {
                                    selectableRect.Width = selectableRect.Width + 1;
                                }
                                while (selectableRect.Height % 4 != 0)
                                {
                                    selectableRect.Height = selectableRect.Height + 1;
                                }
                                string label = "";
                                // Selected items are outlined with a 5-pixel pen and the others
                                // with a 2-pixel pen. The colour comes from statusObject: 1 uses
                                // positiveColor and any other value uses negativeColor.
                                if (item.IsSelected && (item.reg.Height > 0 && item.reg.Width > 0)) //선택된 객체가 있다면
                                {
                                    if (item.statusObject == 1)
                                    {
                                        graphics.DrawRectangle(new Pen(positiveColor, 5.0F), selectableRect.X, selectableRect.Y, selectableRect.Width, selectableRect.Height);
                                        // The label gives the folder name, the list index from
                                        // IndexOf, both colour indices and the rounded on-screen
                                        // size.
                                        label = item.folderLabel + ", [P] " + AOIList.IndexOf(item) + " C-" + item.color1 + "," + item.color2 + " WH-" + selectableRect.Width + "," + selectableRect.Height;
                                    }
                                    else
                                    {
                                        graphics.DrawRectangle(new Pen(negativeColor,5.0F), selectableRect.X, selectableRect.Y, selectableRect.Width, selectableRect.Height);
                                        label = item.folderLabel + ", [N] " + AOIList.IndexOf(item) + " WH-" + selectableRect.Width + "," + selectableRect.Height;
                                    }
                                    if (isShowLabel == true)
                                        graphics.DrawString(label, new Font("Arial", 8), item.statusObject == 1 ? Brushes.DarkGreen : Brushes.DarkRed, new PointF((int)selectableRect.X - 2, (int)selectableRect.Y - 16));

                                }
                                else
                                {
                                    if (item.statusObject == 1)
                                    {
                                        graphics.DrawRectangle(new Pen(positiveColor, 2.0F), selectableRect.X, selectableRect.Y, selectableRect.Width, selectableRect.Height);
                                    }
                                    else
                                    {
                                        graphics.DrawRectangle(new Pen(negativeColor, 2.0F), selectableRect.X, selectableRect.Y, selectableRect.Width, selectableRect.Height);
                                    }
                                }
                                // When labels are on, the text is rebuilt for every item with a
                                // positive size. An item without one keeps the empty label, so an
                                // empty string is drawn for it.
                                if (isShowLabel == true)
                                {
                                    if (item.reg.Height > 0 && item.reg.Width > 0)
                                    {
                                        if (item.statusObject == 1)
                                        {
                                            label = item.folderLabel + ", [P] " + AOIList.IndexOf(item) + " C-" + item.color1 + "," + item.color2 + " WH-" + selectableRect.Width + "," + selectableRect.Height;
                                        }
                                        else
                                        {
                                            label = item.folderLabel + ", [N] " + AOIList.IndexOf(item) + " WH-" + selectableRect.Width + "," + selectableRect.Height;
                                        }
                                    }
                                    graphics.DrawString(label, new Font("Arial", 8), item.statusObject == 1 ? Brushes.DarkGreen : Brushes.DarkRed, new PointF((int)selectableRect.X - 2, (int)selectableRect.Y - 16));
                                }
                            }
                            catch (Exception) { }
                        }
                    }
                }
                catch
                {}
            }));
        }

        private void pictureBox1_Resize(object sender, EventArgs e)
        {
            // Refits the image to the new control size on every resize.
            pictureBox1.ZoomToFit();

        }

        /// <summary>
        /// 알고리즘으로부터 Detect된 객체를 화면에 표시하기 위해 WISEDET_BOX_ALTER_T[] 인자를 AOIList로 변환
        /// </summary>
        /// <param name="arrBoxs">알고리즘으로부터 Detect된 객체 목록</param>
        private void displayDetectObjs(WISEDET_BOX_ALTER_T[] arrBoxs)
        {
            // Creates the list if it is missing. New boxes are appended to whatever AOIList
            // already holds; nothing is cleared here.
            if (AOIList == null)
                AOIList = new List<AOIObject>();

            if (arrBoxs.Length == 0)
                return;

            for (int idx = 0; idx < arrBoxs.Length; idx++)
            {

                // Keeps only boxes with a label from -1 to 1, a positive width and height, and a
                // non-negative x and y. A box at x = -2, for example, is dropped.
                if (arrBoxs[idx].label >= -1 && arrBoxs[idx].label <= 1 && arrBoxs[idx].height > 0 && arrBoxs[idx].width > 0 && arrBoxs[idx].x >= 0 && arrBoxs[idx].y >= 0)
                {
                    AOIObject detObj = new AOIObject(new Rectangle(arrBoxs[idx].x, arrBoxs[idx].y, arrBoxs[idx].width, arrBoxs[idx].height), false, ShapeType.RECTANGLE, arrBoxs[idx].label, arrBoxs[idx].color1, arrBoxs[idx].color2);
                    // The confidence is copied after construction because the constructor does not
                    // take it.
                    detObj.conf = arrBoxs[idx].conf;

                    // Same folder-name rule as DrawGraphic: the selected row's third column, or
                    // "New Object" when no row is selected.
                    string folderName = "";
                    if (lvObj.SelectedItems.Count > 0)
                    {
                        folderName = lvObj.SelectedItems[0].SubItems[2].Text;
                    }
                    else
                    {
                        folderName = "New Object";
                    }
                    detObj.folderLabel = folderName;

                    AOIList.Add(detObj);
                }
            }
        }

        /// <summary>
        /// Expects AOIList to be non-null. Both callers check for null before calling.
        /// </summary>
        private bool ObjectsHasSelected()
        {
            foreach (var item in AOIList)
            {
                if (item.IsSelected)
                {
                    return true;
                }
            }

            return false;
        }
        private void DeleteSelectedObjects()
        {
            // Every early return below restores the default cursor before leaving.
            Cursor.Current = Cursors.WaitCursor;
            // A hidden Delete All button stops every delete through this method and shows a
            // message.
            if (btn_AllDelete.Visible == false)
            {
                MessageBox.Show(MultilingualOperation.GetTransText("Training results cannot be modified."));
                Cursor.Current = Cursors.Default;
                return;
            }
            // Nothing to delete, with no list or an empty list and no region: the region is
            // cleared quietly.
            if ((AOIList == null) || (AOIList.Count == 0 && pictureBox1.SelectionRegion == Rectangle.Empty))
            {
                pictureBox1.SelectionRegion = Rectangle.Empty;
                Cursor.Current = Cursors.Default;
                return;
            }
            // Refuses when a drawn region exists but there are no objects, or when the only object
            // is selected, because at least one rectangle must remain for training. Two or more
            // objects that are all selected pass this check; that case is handled by the
            // zero-count step after removal.
            if((AOIList.Count == 0 && pictureBox1.SelectionRegion != Rectangle.Empty) || (AOIList.Count == 1 && AOIList[0].IsSelected ))
            {
                MessageBox.Show(MultilingualOperation.GetTransText("At least one rectangle is required for training."));
                Cursor.Current = Cursors.Default;
                return;
            }

            // With no selected object, a drawn region of positive size still lets the method
            // continue.
            if (!ObjectsHasSelected())
            {
                if (pictureBox1.SelectionRegion.Width <= 0 || pictureBox1.SelectionRegion.Height <= 0)
                {
                    MessageBox.Show(MultilingualOperation.GetTransText("Please select objects before delete."));
                    Cursor.Current = Cursors.Default;
                    return;
                }
            }

            // The list holds at least one item here, because each zero-count case has already
            // returned. Its first item's size is kept before any removal.
            defaultSizeX = AOIList[0].reg.Width;
            defaultSizeY = AOIList[0].reg.Height;

            // Walks backwards so RemoveAt does not shift items still to be visited. With items 1
            // and 2 of four selected, item 2 is removed first and then item 1.
            for (int i = AOIList.Count- 1; i >= 0 ; i--)
            {
                if (AOIList[i].IsSelected)
                {
                    AOIList.RemoveAt(i);
                }
            }
            objAtTmp = -1;
            // With one object or none left, fixed-size drawing is switched off. With none left the
            // delete-all state is set as well.
            if (AOIList.Count <= 1)
            {
                pictureBox1.isFixedSizeRec = false;
            }

            if(AOIList.Count == 0)
            {
                isDeleteAllObject = true;
                pictureBox1.isMouseHoldMove = false;
            }
            pictureBox1.SelectionRegion = Rectangle.Empty;
            // The cursor is restored inside the invoked delegate, after the refresh.
            pictureBox1.Invoke(new MethodInvoker(() => {
                pictureBox1.Refresh();
                Cursor.Current = Cursors.Default;
                
            }));
        }
        private void buttonReset_Click(object sender, EventArgs e)
        {
             
            // With no row selected in lvObj only the detector and the screen are reset; no
            // object's files are touched.
            if (MessageBox.Show(MultilingualOperation.GetTransText("All learning data will be deleted. Are you sure you want to reset?"), MultilingualOperation.GetTransText("Alert"), MessageBoxButtons.YesNo) == DialogResult.Yes)
            {
                // Runs first, so the sensitivity is already back to 80 and both colour slots are
                // Color.Empty when they are written into the JSON below.
                InitWiseDetector();

                string folderName = lvObj.SelectedItems.Count > 0 ? lvObj.SelectedItems[0].SubItems[2].Text : "";
                // The object's settings file is objectDirPath\name\name.json. It is loaded, given
                // the reset sensitivity and colours, emptied of ModelDatas, and rewritten in full
                // by File.CreateText.
                FileInfo fileInfo = new FileInfo(Path.Combine(this.objectDirPath, folderName, folderName + ".json"));
                if (fileInfo.Exists == true)
                {
                    string json = File.ReadAllText(fileInfo.FullName);
                    WiseDetector.Common.LearnData data = new WiseDetector.Common.LearnData();
                    Newtonsoft.Json.JsonConvert.PopulateObject(json, data);

                    data.Sensitivity = trackBar_Sensitivity.Value;
                    data.Color.Clear();
                    data.Color.AddRange(selectColorArr);
                    data.ModelDatas.Clear();
                    using (StreamWriter writer = File.CreateText(fileInfo.FullName))
                    {
                        Newtonsoft.Json.JsonSerializer serializer = new Newtonsoft.Json.JsonSerializer();
                        serializer.Serialize(writer, data);
                    }

                }
                if (folderName != "")
                {
                    // Writes the freshly initialised model over name.bin in the object's folder,
                    // then deletes that object's snapshots through deleteSnapshot.
                    wisedet_alg_exportModel_bstr(_pAlg, this.objectDirPath + @"\" + folderName + @"\" + folderName +".bin");
                    deleteSnapshot(folderName, true);
                }
            } 
        }

        /// <summary>
        /// 알고리즘 초기화
        /// </summary>
        private void InitWiseDetector()
        {
            // Releases the previous algorithm handle, creates and initialises a new one, then sets
            // sensitivity 80. The track bar and its label are set to the same 80 below so the
            // screen matches the algorithm.
            if (_pAlg != IntPtr.Zero) wisedet_alg_destroy(_pAlg);
            wisedet_alg_create(out _pAlg);
            wisedet_alg_init(this._pAlg);
            wisedet_alg_setSensitivity(_pAlg, 80);
            // Resets the sample count and the learned flags. The status label is set on its own
            // thread to the current connection-failure message.
            thumbSampleCount = 0;
            this.connectStatusLabel.Invoke(new MethodInvoker(() => { SetConnectStatusLabel(connectionFailMsg); }));
            bTrained = false;
            isLearned = false;

            this.trackBar_Sensitivity.Value = 80;
            this.val_Sensitivity.Text = "80";

            // Gives all nine colour panels a border so that none counts as chosen, which matches
            // the two emptied colour slots.
            for (byte i = 0; i < 9; i++)
            {
                if (this.tableLayoutPanel1.Controls[i] is Panel panel)
                {
                    panel.BorderStyle = BorderStyle.FixedSingle;
                }
            }
            selectColorArr[0] = Color.Empty;
            selectColorArr[1] = Color.Empty;

            
            if (AOIList != null)
            {
                this.AOIList.Clear();
            }
            
            // Clears both modes and sets timeStamp to 1. The positive-sample thumbnails and their
            // list are emptied.
            isDrawing = false;
            isSelect = false;
            timeStamp = 1;
            this.imageListPosi.Images.Clear();
            this.lvPositive.Items.Clear();
            // Both tool buttons are enabled with neutral colours before the draw button's handler
            // is called directly with null sender and arguments.
            btn_Drawing.Enabled = true;
            btn_Select.Enabled = true;
            btn_Drawing.BackColor = SystemColors.Control;
            btn_Select.BackColor = SystemColors.Control;
            btn_Drawing_Click(null, null);
            // Clears the picture box's selection and editing flags on its own thread and redraws
            // it.
            this.pictureBox1.Invoke(new MethodInvoker(() => {
                pictureBox1.SelectionRegion = Rectangle.Empty;
                pictureBox1.isChangeSizeOrMove = false;
                pictureBox1.isFixedSizeRec = false;
                this.pictureBox1.Refresh();
                pictureBox1.isMouseHoldMove = false;
            }));
           
            // Puts the count labels back in their zero form, "Detect" without a count and "Samples
            // : 0".
            label_pos.Text = MultilingualOperation.GetTransText("Detect");
            label_pos_count.Text = string.Format("{0} : 0", MultilingualOperation.GetTransText("Samples"));

            isFirstRect = false;
            isDeleteAllObject = false;
           
        }
    }
}
