/*
 * Handles mouse drawing and selection of rectangular areas of interest on a zoomable picture box,
 * stored as AOIObject entries in AOIList. While the pointer moves with no button held, MouseMove
 * records guidePoint and draws a temporary green guide box sized like the next box. During a left
 * drag with no boxes yet, it rubber-bands the first selection from downPoint and sets isDragDraw.
 * MouseUp then clamps and keeps that first selection, or adds a box centred on the click, or, in
 * select mode, picks, moves or resizes existing boxes, switching between drawing and select mode
 * by whether the release hits a box. MouseTimer_Tick repaints once the pointer has rested, which
 * wipes guide boxes drawn outside the normal paint cycle.
 */
using System;
using System.Collections.Generic;
using System.Drawing;
using System.IO;
using System.Linq;
using System.Windows.Forms;
using ListViewEmbeddedControls;
using OpenCvSharp.Extensions;
using WiseDetector.Common;
using Newtonsoft.Json;

namespace WiseDetector
{
    /// <summary>
    /// 学习与设置
    /// </summary>
    public partial class LearnAndSetupControl : UserControl
    {
        /// <summary>
        /// Only a left release continues, and nothing happens while ImageimportTimeCheck reports
        /// true or while btn_AllDelete is hidden. From the wait cursor onward, every exit path
        /// resets the cursor to the default. The goto path reaches the shared reset at the end of
        /// the method.
        /// </summary>
        private void pictureBox_MouseUp(object sender, MouseEventArgs e)
        {
            if (e.Button != MouseButtons.Left) return;

            if (ImageimportTimeCheck()) return;

            if (e.Button == MouseButtons.Right) return;

            if (!btn_AllDelete.Visible) return;

            Cursor.Current = Cursors.WaitCursor;
            // Once the algorithm reports it is trained, isFixedSizeRec is set. That makes the
            // later free-size clamp (minimum square, maximum width) be skipped, so new boxes keep
            // the sizes already in use.
            wisedet_alg_istraied(_pAlg, out bTrained);

            if (bTrained)
            {
                pictureBox1.isFixedSizeRec = true;
            }

            // objAtTmp goes back to -1 on every release, so only a box picked during this release
            // can be referred to by it.
            upPoint = pictureBox1.PointToImage(e.Location);
            isTemporary = false;
            objAtTmp = -1;

            Point pt = pictureBox1.PointToImage(e.Location);
            int x = pt.X;
            int y = pt.Y;

            // RectangleF is a struct, so cropRect is a working copy. Changes to it reach the
            // picture box only when it is assigned back to SelectionRegion.
            RectangleF cropRect = pictureBox1.SelectionRegion;

            foreach (ListViewItem item in lvPositive.SelectedItems) {
                item.Selected=false; 
            }


            // Hit test against every stored box. A coordinate of 0 on either axis never counts as
            // a hit.
            bool pointinrect = false;
            for (int i = 0; i < AOIList.Count; i++)
            {
                if (x != 0 && y != 0 && pointInRect(x, y, AOIList[i].reg.X, AOIList[i].reg.Y, AOIList[i].reg.Width, AOIList[i].reg.Height))
                {
                    pointinrect = true;
                }
            }

            // A release inside a box switches drawing mode to select mode. A release outside
            // switches back to drawing, unless the picture box is in the middle of a resize or
            // move. Both switches clear SelectionRegion.
            if (pointinrect)
            {
                if (isDrawing && !isSelect)
                    btn_Select_Click(sender, e);
            }
            else
            {
                if (!isDrawing && isSelect && !pictureBox1.isChangeSizeOrMove)
                    btn_Drawing_Click(sender, e);
            }

            if (isDrawing && !isSelect)
            {
                // Before sizing the first box, ResetGetObjectCrop is called while the list is
                // still empty.
                if (AOIList.Count == 0)
                    ResetGetObjectCrop();

                // Both sides are at least minSizeX, so only the first box is sized here. Each side
                // is clamped into minSizeX..maxSizeX, and maxSizeX limits the height as well.
                // Example with maxSizeX 256 on a 640-wide image: X=500 and W=300 overflow to 800,
                // so sizeX becomes 640-500=140.
                if (cropRect.Width >= minSizeX && cropRect.Height >= minSizeX)
                {
                    // 첫번째 셀렉션 설정
                    if (AOIList.Count == 0)
                    {
                        // 크롭 사이즈가 화면을 벗어나지 않게
                        if (cropRect.Width > maxSizeX)
                        {

                            // The width shrinks to the room left before the image edge. If that is
                            // under minSizeX, X moves left by the shortfall. Example with minSizeX
                            // 32: X=620 gives 20, so X becomes 608 and sizeX becomes 32.
                            if (cropRect.X + cropRect.Width > pictureBox1.Image.Width)
                            {
                                sizeX = pictureBox1.Image.Width - (int)cropRect.X;
                                if (sizeX < (int)minSizeX)
                                {
                                    cropRect.X -= minSizeX - sizeX;
                                    sizeX = minSizeX;
                                }
                                if (sizeX > maxSizeX)
                                    sizeX = maxSizeX;
                            }
                            else
                            {
                                sizeX = maxSizeX;
                            }
                        }

                        // The height follows the same rule against the image bottom, shifting Y up
                        // when the remaining room is below minSizeX.
                        if (cropRect.Height > maxSizeX)
                        {

                            if (cropRect.Y + cropRect.Height > pictureBox1.Image.Height)
                            {
                                sizeY = pictureBox1.Image.Height - (int)cropRect.Y;
                                if (sizeY < minSizeX)
                                {
                                    cropRect.Y -= minSizeX - sizeY;
                                    sizeY = minSizeX;
                                }

                                if (sizeY > maxSizeX)
                                    sizeY = maxSizeX;
                            }
                            else
                            {
                                sizeY = maxSizeX;
                            }
                        }


                        // A side already inside the allowed range is kept as drawn. An oversized
                        // side keeps the clamped value computed above.
                        if (minSizeX <= cropRect.Width && cropRect.Width <= maxSizeX)
                            sizeX = (int)cropRect.Width;

                        if (minSizeX <= cropRect.Height && cropRect.Height <= maxSizeX)
                            sizeY = (int)cropRect.Height;

                        // An oversized selection is re-anchored to the press point according to
                        // drag direction, so the clamped box hangs off downPoint on the side the
                        // user dragged toward. A down-right drag needs no change. Example: press
                        // (400,300) and release (100,50) are both negative, so X=400-sizeX and
                        // Y=300-sizeY.
                        if (cropRect.Width > maxSizeX || cropRect.Height > maxSizeX)
                        {
                            if (!pictureBox1.isMouseHoldMove)
                            {
                                int rectSizeX = upPoint.X - downPoint.X;
                                int rectSizeY = upPoint.Y - downPoint.Y;

                                // A release mapped to (0,0) gives no usable direction. The
                                // direction is then read from where the selection's origin lies
                                // relative to downPoint.
                                if (upPoint.X == 0 && upPoint.Y == 0)
                                {
                                    if (pictureBox1.SelectionRegion.X < downPoint.X)
                                        rectSizeX = -1;
                                    else
                                        rectSizeX = 1;

                                    if (pictureBox1.SelectionRegion.Y < downPoint.Y)
                                        rectSizeY = -1;
                                    else
                                        rectSizeY = 1;
                                }

                                if (rectSizeX > 0 && rectSizeY < 0)
                                {
                                    cropRect.Y = downPoint.Y - sizeY;
                                }
                                else if (rectSizeX < 0 && rectSizeY > 0)
                                {
                                    cropRect.X = downPoint.X - sizeX;
                                }
                                else if (rectSizeX < 0 && rectSizeY < 0)
                                {
                                    cropRect.Y = downPoint.Y - sizeY;
                                    cropRect.X = downPoint.X - sizeX;
                                }
                            }
                        }
                        // The first selection is written back with the clamped size.
                        pictureBox1.SelectionRegion = new RectangleF(cropRect.X, cropRect.Y, sizeX, sizeY);
                    }
                }
                else // 셀렉션 확대
                {
                    // This path handles selections thinner than minSizeX (for example a plain
                    // click). They are enlarged only for the first box and only after MouseMove
                    // has set isFirstRect.
                    if (AOIList.Count == 0)
                    {
                        if (isFirstRect)
                        {
                            // A thin side is raised to minSizeX and the other side is capped at
                            // maxSizeX. When both are thin, the later check overrides both sides
                            // to minSizeX.
                            if (cropRect.Width < minSizeX)
                            {
                                if (cropRect.Height > maxSizeX)
                                {
                                    cropRect.Height = maxSizeX;
                                }
                                sizeX = minSizeX;
                                sizeY = (int)cropRect.Height;

                            }
                            if (cropRect.Height < minSizeX)
                            {
                                if (cropRect.Width > maxSizeX)
                                {
                                    cropRect.Width = maxSizeX;
                                }
                                sizeX = (int)cropRect.Width;
                                sizeY = minSizeX;
                            }
                            if (cropRect.Width < minSizeX && cropRect.Height < minSizeX)
                            {
                                // A zero-width selection means a click, so a minimum square is
                                // centred on it. Example with minSizeX 32: a click at (200,150)
                                // gives origin (184,134).
                                if (cropRect.Width == 0)
                                {
                                    cropRect.X = x - minSizeX / 2;
                                    cropRect.Y = y - minSizeX / 2;

                                }
                                sizeX = minSizeX;
                                sizeY = minSizeX;

                            }

                            // After a rubber-band drag, the sizes are rounded up to multiples of 4
                            // (33 becomes 36). An origin negative on both axes falls back to
                            // downPoint. The box is then pushed back inside ViewSizePictureBox.
                            if (isDragDraw)
                            {
                                while (sizeX % 4 != 0)
                                {
                                    sizeX += 1;
                                }
                                while (sizeY % 4 != 0)
                                {
                                    sizeY += 1;
                                }

                                if(cropRect.X < 0 && cropRect.Y < 0)
                                {
                                    cropRect.X = downPoint.X;
                                    cropRect.Y = downPoint.Y;
                                }

                                if (cropRect.X + sizeX > pictureBox1.ViewSizePictureBox.Width)
                                {
                                    cropRect.X = pictureBox1.ViewSizePictureBox.Width - sizeX;
                                }
                                if (cropRect.Y + sizeY > pictureBox1.ViewSizePictureBox.Height)
                                {
                                    cropRect.Y = pictureBox1.ViewSizePictureBox.Height - sizeY;
                                }

                            }

                            pictureBox1.SelectionRegion = new RectangleF(cropRect.X, cropRect.Y, sizeX, sizeY);
                        }

                    }
                    else
                    {
                        // With boxes already stored, a thin selection is ignored and isFirstRect
                        // is cleared.
                        isFirstRect = false;
                    }
                }

                // A drag-draw that ends more than 120 image pixels from the press on either axis
                // jumps to RETURN. The adjusted selection is kept but no box is added.
                if (Math.Abs(x - downPoint.X) > 120 || Math.Abs(y - downPoint.Y) > 120)
                {
                    if (isDragDraw)
                    {
                        isDragDraw = false;
                        goto RETURN;
                    }
                }

                // A shorter drag-draw ends the same way: the first selection becomes hold-movable,
                // nothing is added, and the method returns.
                if (isDragDraw)
                {
                    if (AOIList.Count == 0)
                    {
                        if (pictureBox1.SelectionRegion.IsEmpty == false) pictureBox1.isMouseHoldMove = true;
                    }
                    else
                        pictureBox1.isMouseHoldMove = false;
                    pictureBox1.Refresh();
                    isDragDraw = false;
                    Cursor.Current = Cursors.Default;
                    return;
                }

                int posNeg = 1;
                #region 너비 체크
                // Outside a resize or move, the click becomes the centre of the box and is clamped
                // so the box fits in the view. The box uses the default size with no boxes yet, or
                // the current selection's size (or the first box's size when the selection has no
                // width). Example with default 64 and view width 640: x=620 becomes 608.
                if (!pictureBox1.isChangeSizeOrMove)
                {

                    if (AOIList.Count == 0)
                    {
                        if ((x + defaultSizeX / 2) >= pictureBox1.ViewSizePictureBox.Width)
                            x = pictureBox1.ViewSizePictureBox.Width - defaultSizeX / 2;
                        else if ((x - defaultSizeX / 2) < 0)
                            x = defaultSizeX / 2;

                        if ((y + defaultSizeY / 2) >= pictureBox1.ViewSizePictureBox.Height)
                            y = pictureBox1.ViewSizePictureBox.Height - defaultSizeY / 2;
                        else if ((y - defaultSizeY / 2) < 0)
                            y = defaultSizeY / 2;


                    }
                    else
                    {
                        int SizeX = pictureBox1.SelectionRegion.Width == 0 ? AOIList[0].reg.Width : (int)pictureBox1.SelectionRegion.Width;
                        int SizeY = pictureBox1.SelectionRegion.Height == 0 ? AOIList[0].reg.Height : (int)pictureBox1.SelectionRegion.Height;
                        if ((x + SizeX / 2) >= pictureBox1.ViewSizePictureBox.Width)
                            x = pictureBox1.ViewSizePictureBox.Width - SizeX / 2;
                        else if ((x - SizeX / 2) < 0)
                            x = SizeX / 2;

                        if ((y + SizeY / 2) >= pictureBox1.ViewSizePictureBox.Height)
                            y = pictureBox1.ViewSizePictureBox.Height - SizeY / 2;
                        else if ((y - SizeY / 2) < 0)
                            y = SizeY / 2;
                    }

                }
                else
                {
                    // During a resize or move, x and y become the selection origin. pointInRect
                    // includes edges, so an origin equal to the selection's own origin counts as
                    // inside, and finishing such an edit returns here without adding a box.
                    x = (int)cropRect.X;
                    y = (int)cropRect.Y;

                    int rx = (int)pictureBox1.SelectionRegion.X;
                    int ry = (int)pictureBox1.SelectionRegion.Y;
                    int pwidth = (int)pictureBox1.SelectionRegion.Width;
                    int pheight = (int)pictureBox1.SelectionRegion.Height;

                    if (pointInRect(x, y, rx, ry, pwidth, pheight))
                    {
                        pictureBox1.isChangeSizeOrMove = false;
                        Cursor.Current = Cursors.Default;
                        return;
                    }
                }
                #endregion

                // Width and height are rounded up to multiples of 4, for example 130 becomes 132.
                while (cropRect.Width % 4 != 0)
                    cropRect.Width += 1;
                while (cropRect.Height % 4 != 0)
                    cropRect.Height += 1;

                // In free-size mode, a side under minSizeX (but above zero) turns the selection
                // into a minSizeX square. A width over maxSizeX is cut to maxSizeX, and the height
                // is trimmed to the image bottom through maxSizeY.
                if (!pictureBox1.isFixedSizeRec)
                {
                    if (0 < cropRect.Width && cropRect.Width < minSizeX || 0 < cropRect.Height && cropRect.Height < minSizeX)
                    {
                        pictureBox1.SelectionRegion = new RectangleF(cropRect.X, cropRect.Y, minSizeX, minSizeX);
                    }
                    else if(cropRect.Width > maxSizeX)
                    {
                        if(cropRect.Y + maxSizeX > pictureBox1.Image.Height)
                        {
                            maxSizeY = pictureBox1.Image.Height - (int)cropRect.Y;
                            pictureBox1.SelectionRegion = new RectangleF(cropRect.X, cropRect.Y, maxSizeX, maxSizeY);
                        }
                        else
                            pictureBox1.SelectionRegion = new RectangleF(cropRect.X, cropRect.Y, maxSizeX, cropRect.Height);
                    }
                }
                // The stored rectangle is taken from the picture box's current selection, so it
                // carries whatever the clamps above assigned there.
                cropRect = pictureBox1.SelectionRegion;
                Rectangle rectTmp = new Rectangle((int)cropRect.X, (int)cropRect.Y, (int)cropRect.Width, (int)cropRect.Height);

                pictureBox1.Invalidate();

                // A centre at or left of, or above, the image origin adds nothing.
                if (x <= 0 || y <= 0)
                {
                    Cursor.Current = Cursors.Default;
                    return;
                }

                // isDuplicatePos compares the centre point with each box's top-left corner, so
                // only an exact corner match blocks the add.
                if (isDuplicatePos(x,y))
                {
                    MessageBox.Show(MultilingualOperation.GetTransText("Duplicate position"));
                    Cursor.Current = Cursors.Default;
                    return;
                }

                AOIObject Ao = null;
                if (e.Button == MouseButtons.Left)
                {
                    // drawNega flips the status passed to the constructor to -1. The status
                    // actually stored is reassigned below from the selection colour.
                    Ao = new AOIObject(rectTmp, false, ShapeType.RECTANGLE, drawNega?-1:1, -1, -1);
                }
                else
                {
                    Ao = new AOIObject(rectTmp, false, ShapeType.RECTANGLE, drawNega ?  1 : -1, -1, -1);
                }


                // 셀렉션이 생성되면
                if (rectTmp.Width > 0 && rectTmp.Height > 0 && !pictureBox1.isChangeSizeOrMove)
                {
                    // posNeg is +1 for the positive colour and -1 for any other colour.
                    if (pictureBox1.SelectionColor == positiveColor)
                        posNeg = 1;
                    else
                        posNeg = -1;

                    // The new box is labelled with the third column of the selected lvObj row, or
                    // "New Object" when no row is selected. labelLastObj keeps that label.
                    if (Ao != null)
                    {
                        string folderLabel;

                        if (lvObj.SelectedItems.Count > 0)
                            folderLabel = lvObj.SelectedItems[0].SubItems[2].Text;
                        else
                            folderLabel = "New Object";

                        Ao.folderLabel = folderLabel;
                        labelLastObj = folderLabel;
                        Ao.statusObject = posNeg;
                        AOIList.Add(Ao);
                    }
                }


                // Once a box exists, later boxes are fixed-size.
                if (AOIList.Count > 0)
                {
                    pictureBox1.isFixedSizeRec = true;
                }

                // This prepares the selection for the next box. With no boxes, it is a
                // default-size box centred on the click and isFirstRect is set, or it is cleared
                // when both the click and the release map to (0,0).
                if (AOIList.Count < 1)
                {
                    if (!pictureBox1.isChangeSizeOrMove)
                    {
                        if (pt.X == 0 && pt.Y == 0 && upPoint.X == 0 && upPoint.Y == 0)
                        {
                            pictureBox1.SelectionRegion = new RectangleF();
                        }
                        else
                        {
                            pictureBox1.SelectionRegion = new RectangleF(x - defaultSizeX / 2, y - defaultSizeY / 2, defaultSizeX, defaultSizeY);
                            isFirstRect = true;
                        }
                    }
                }
                else
                {
                    int lastIndex = AOIList.Count - 1;
                    // A last box with no area falls back to the default size for the next
                    // selection.
                    if (AOIList[lastIndex].reg.Width <= 0 || AOIList[lastIndex].reg.Height <= 0)
                    {
                        pictureBox1.SelectionRegion = new RectangleF(x - defaultSizeX / 2, y - defaultSizeY / 2, defaultSizeX, defaultSizeY);
                    }
                    else
                    {
                        // 크롭 사이즈가 화면을 벗어나지 않게
                        if (x + AOIList[lastIndex].reg.Width / 2 > pictureBox1.Image.Width)
                            x -= x + AOIList[lastIndex].reg.Width / 2 - pictureBox1.Image.Width;
                        if (x - AOIList[lastIndex].reg.Width / 2 < 0)
                            x += AOIList[lastIndex].reg.Width / 2 - x;

                        if (y + AOIList[lastIndex].reg.Height / 2 > pictureBox1.Image.Height)
                            y -= y + AOIList[lastIndex].reg.Height / 2 - pictureBox1.Image.Height;

                        if (y - AOIList[lastIndex].reg.Height / 2 < 0)
                            y += AOIList[lastIndex].reg.Height / 2 - y;

                        float oX = x - AOIList[lastIndex].reg.Width / 2;
                        float oY = y - AOIList[lastIndex].reg.Height / 2;

                        if (oX == 0 && oY == 0 && upPoint.X == 0 && upPoint.Y == 0)
                        {
                            pictureBox1.SelectionRegion = new RectangleF();
                        }
                        else
                        {
                            pictureBox1.SelectionRegion = new RectangleF(oX, oY, AOIList[lastIndex].reg.Width, AOIList[lastIndex].reg.Height);
                        }
                    }
                }


                // color
                if (!pictureBox1.isChangeSizeOrMove && e.Button == MouseButtons.Left)
                    if(drawNega)
                        pictureBox1.SelectionColor = negativeColor;
                    else
                        pictureBox1.SelectionColor = positiveColor;

            // Both the normal path and the long drag-draw jump end here. Hold-move is on only
            // while there are no boxes and a selection exists, so the first selection can be
            // dragged whole; once boxes exist it is off.
            RETURN:
                if (AOIList.Count == 0)
                {
                    if (pictureBox1.SelectionRegion.IsEmpty == false) pictureBox1.isMouseHoldMove = true;
                }
                else
                    pictureBox1.isMouseHoldMove = false;
                pictureBox1.Refresh();
            }
            else if (isSelect && !isDrawing && e.Button == MouseButtons.Left)
            {
                // In select mode, ObjectsBeingSelected marks hits. Without Ctrl it returns the
                // first hit's index, and the selection region and colour are copied from the
                // selected box: status 1 is positive, any other value is negative.
                if (AOIList.Count > 0)
                {
                    pictureBox1.isFixedSizeRec = true;
                }

                objAt = ObjectsBeingSelected(x, y);
                if (objAt >= 0 && !pictureBox1.isChangeSizeOrMove)
                {
                    objAtTmp = objAt;
                    pictureBox1.Invalidate();

                    foreach (AOIObject ao in AOIList)
                    {
                        if (ao.IsSelected)
                        {
                            pictureBox1.SelectionRegion = new RectangleF(ao.reg.X, ao.reg.Y, ao.reg.Width, ao.reg.Height);
                            if (ao.statusObject == 1)
                            {
                                pictureBox1.SelectionColor = positiveColor;
                            }
                            else
                            {
                                pictureBox1.SelectionColor = negativeColor;
                            }
                            break;
                        }
                    }
                }
                else
                {
                    // A miss with Ctrl held clears the selection. A miss while resizing or moving
                    // commits the edited selection, rounded up to multiples of 4.
                    if (pictureBox1.isCtrlKeyPress)
                    {
                        pictureBox1.SelectionRegion = new RectangleF();
                    }
                    else if (pictureBox1.isChangeSizeOrMove)
                    {
                        RectangleF cropRectTmp = pictureBox1.SelectionRegion;

                        int posNeg = 1;
                        if (pictureBox1.SelectionColor == positiveColor)
                            posNeg = 1;
                        else
                            posNeg = -1;

                        #region 너비 체크
                        while (cropRectTmp.Width % 4 != 0)
                            cropRectTmp.Width += 1;
                        while (cropRectTmp.Height % 4 != 0)
                            cropRectTmp.Height += 1;
                        #endregion

                        Rectangle rectTmp = new Rectangle((int)cropRectTmp.X, (int)cropRectTmp.Y, (int)cropRectTmp.Width, (int)cropRectTmp.Height);

                        AOIObject newAo = new AOIObject(rectTmp, true, ShapeType.RECTANGLE, posNeg, -1, -1);

                        if (objAtTmp > -1)
                        {
                            ObjectsDefaultState();

                            newAo.statusObject = AOIList[objAtTmp].statusObject;
                            newAo.indexObject = AOIList.Count;
                            newAo.folderLabel = AOIList[objAtTmp].folderLabel;
                            AOIList[objAtTmp] = newAo;
                        }

                        // at holds the index of the box that receives the edited rectangle. All
                        // selections are cleared first, only that box is marked selected, and at
                        // returns to -1 so the update applies once.
                        if (at > -1)
                        {
                            // 이전 인덱스를 오브젝트를 값을 변경 하기 전에 처리
                            ObjectsDefaultState();

                            AOIList[at].reg = rectTmp;
                            AOIList[at].IsSelected = true;
                            at = -1;
                        }
                    }
                }
                // Repaints so the selection change and any committed rectangle show at once.
                pictureBox1.Refresh();
            }
            else if (isSelect && !isDrawing && e.Button == MouseButtons.Right)
            {
                // 이미 셀렉션이 생성된 렉 틀(RectTrackers) 이 있으면
                if (AOIList.Count > 0)
                {
                    pictureBox1.isFixedSizeRec = true;
                }

                // 이미 그려진 AOIObject 가 선택되었는가(클릭했는가?)
                objAt = ObjectsBeingSelected(x, y);
                if (objAt >= 0 && !pictureBox1.isChangeSizeOrMove)
                {
                    objAtTmp = objAt;
                    pictureBox1.Invalidate();
                    foreach (AOIObject ao in AOIList)
                    {
                        if (ao.IsSelected)
                        {
                            while (ao.reg.Width % 4 != 0)
                                ao.reg.Width += 1;
                            while (ao.reg.Height % 4 != 0)
                                ao.reg.Height += 1;
                            pictureBox1.SelectionRegion = new RectangleF(ao.reg.X, ao.reg.Y, ao.reg.Width, ao.reg.Height);
                            if (ao.statusObject == 1)
                            {
                                pictureBox1.SelectionColor = positiveColor;
                            }
                            else
                            {
                                pictureBox1.SelectionColor = negativeColor;
                            }
                            break;
                        }
                    }
                }
                else
                {
                    // 다른 셀렉션 틀을 클릭하면
                    if (pictureBox1.isChangeSizeOrMove)
                    {

                        RectangleF cropRectTmp = pictureBox1.SelectionRegion;

                        int posNeg = 1;
                        if (pictureBox1.SelectionColor == positiveColor)
                            posNeg = 1;
                        else
                            posNeg = -1;

                        #region 너비 체크
                        while (cropRectTmp.Width % 4 != 0)
                            cropRectTmp.Width += 1;
                        while (cropRectTmp.Height % 4 != 0)
                            cropRectTmp.Height += 1;
                        #endregion

                        Rectangle rectTmp = new Rectangle((int)cropRectTmp.X, (int)cropRectTmp.Y, (int)cropRectTmp.Width, (int)cropRectTmp.Height);

                        // 셀렉션이 생성되면 
                        AOIObject newAo = new AOIObject(rectTmp, true, ShapeType.RECTANGLE, posNeg, -1, -1);

                        if (objAtTmp > -1)
                        {
                            ObjectsDefaultState();

                            newAo.statusObject = AOIList[objAtTmp].statusObject;
                            newAo.indexObject = AOIList.Count;
                            newAo.folderLabel = AOIList[objAtTmp].folderLabel;
                            AOIList[objAtTmp] = newAo;
                        }
                    }
                }

                if (objAt < 0)
                {
                    pictureBox1.SelectionRegion = new RectangleF();
                }

                pictureBox1.Refresh();

                btn_AllInvert_Click(sender, e);
            }

            // Every path that reaches this point ends the resize or move state and restores the
            // cursor.
            pictureBox1.isChangeSizeOrMove = false;
            Cursor.Current = Cursors.Default;
        }

        /// <summary>
        /// Nothing happens while button_pause shows the translated "Snapshot" text. Each time
        /// guidePoint changes, the counter restarts. After 5 ticks with the pointer still and a
        /// guide box shown, Refresh runs and the counter restarts, so a resting pointer repaints
        /// every fifth tick.
        /// </summary>
        private void MouseTimer_Tick(object sender, EventArgs e)
        {
            if (button_pause.Text == MultilingualOperation.GetTransText("Snapshot")) return;

            #region 잔상처리
            if (guidePoint != guidePoint_back)
            {
                guide_cnt = 0;
                guidePoint_back = guidePoint;
                return;
            }
            if (++guide_cnt >= 5)
            {
                guide_cnt = 0;
                if (guidePoint == guidePoint_back && isGuideRect == true)
                {
                    pictureBox1.Refresh();
                }
            }
            #endregion
        }

        /// <summary>
        /// Uses the same guards as MouseUp plus the "Snapshot" check. guidePoint is updated on
        /// every move so MouseMove and MouseMove's timer counterpart can detect a resting pointer.
        /// </summary>
        private void pictureBox_MouseMove(object sender, MouseEventArgs e)
        {
            if (ImageimportTimeCheck()) return;

            if (!btn_AllDelete.Visible) return;

            if (button_pause.Text == MultilingualOperation.GetTransText("Snapshot")) return;

            Point pt = pictureBox1.PointToImage(e.Location);
            guidePoint = pt;
            int x = pt.X;
            int y = pt.Y;

            bool objTouch = false;
            // The guide box appears only when the feature is enabled, no button is held, and some
            // size source exists. Refresh runs first to erase the previous guide drawing.
            if (isGuideRectUse == true && e.Button == MouseButtons.None)
            {
                if (pictureBox1.isFixedSizeRec == true
                    || lvPositive.Items.Count > 0
                    || AOIList.Count > 0
                    || isFirstRect == true)
                {
                    isGuideRect = true;

                    pictureBox1.Refresh();

                    if (pt.X > 0 && pt.Y > 0)
                    {
                        for (int i = 0; i < AOIList.Count; i++)
                        {
                            // Hovering over a box, or showing a resize or move cursor, suppresses
                            // the guide so it does not cover the box being edited.
                            if (x != 0 && y != 0 && pointInRect(x, y, AOIList[i].reg.X, AOIList[i].reg.Y, AOIList[i].reg.Width, AOIList[i].reg.Height))
                                objTouch = true;
                        }

                        if (Cursor.Current == Cursors.SizeNS || Cursor.Current == Cursors.SizeWE || Cursor.Current == Cursors.SizeNESW || Cursor.Current == Cursors.SizeNWSE || Cursor.Current == Cursors.SizeAll)
                            objTouch = true;

                        if (!objTouch)
                        {
                            RectangleF _Rectangle = RectangleF.Empty;
                            int sx = 0;
                            int sy = 0;
                            // The guide size is taken in priority order: the last box's size, then
                            // the saved crop size of the selected object, then the first
                            // selection's size. HasObjectCrop reads the object's JSON file on each
                            // evaluation and updates defaultSizeX/Y.
                            if (AOIList.Count > 0)
                            {
                                sx = AOIList[AOIList.Count - 1].reg.Width;
                                sy = AOIList[AOIList.Count - 1].reg.Height;
                            }
                            else if (lvPositive.Items.Count > 0 && HasObjectCrop())
                            {
                                sx = defaultSizeX;
                                sy = defaultSizeY;
                            }
                            else if (pictureBox1.SelectionRegion != RectangleF.Empty && isFirstRect == true)
                            {
                                sx = (int)pictureBox1.SelectionRegion.Width;
                                sy = (int)pictureBox1.SelectionRegion.Height;
                            }


                            // The centre is clamped so the guide stays inside the image, using the
                            // same arithmetic as the next-selection placement in MouseUp.
                            if (sx > 0 && sy > 0)
                            {
                                if (x + sx / 2 > pictureBox1.Image.Width)
                                    x -= x + sx / 2 - pictureBox1.Image.Width;
                                if (x - sx / 2 < 0)
                                    x += sx / 2 - x;

                                if (y + sy / 2 > pictureBox1.Image.Height)
                                    y -= y + sy / 2 - pictureBox1.Image.Height;

                                if (y - sy / 2 < 0)
                                    y += sy / 2 - y;


                                float oX = x - sx / 2;
                                float oY = y - sy / 2;

                                _Rectangle = new RectangleF(oX, oY, sx, sy);


                                // The guide is drawn straight onto the control through
                                // CreateGraphics after GetOffsetRectangle, outside the Paint
                                // event. The next Refresh erases it, which is why the timer
                                // repaints.
                                using (var gc = pictureBox1.CreateGraphics())
                                using (var pen = new Pen(Color.DarkGreen, 2))
                                {
                                    _Rectangle = pictureBox1.GetOffsetRectangle(_Rectangle);
                                    gc.DrawRectangle(pen, _Rectangle.X, _Rectangle.Y, _Rectangle.Width, _Rectangle.Height);
                                }
                            }
                        }
                    }
                }
                else
                {
                    isGuideRect = false;
                }
            }
            else
            {
                isGuideRect = false;
            }

            if (e.Button == MouseButtons.Left)
            {
                // The drag point is kept at least 1 on each axis, so neither coordinate becomes
                // zero or negative. EndPoint stores it.
                Point p = pictureBox1.PointToImage(e.Location);
                if (p.X <= 0)
                    p.X = 1;
                if (p.Y <= 0)
                    p.Y = 1;
                EndPoint = p;

                // The first selection is rubber-banded only when there are no boxes, no hold-move,
                // no learned state and no saved crop size. Example: press (100,100) and current
                // (60,180) give (60,100,40,80). A zero offset on either axis matches no case and
                // leaves the selection as it was.
                if (AOIList.Count == 0 && !pictureBox1.isMouseHoldMove && !isLearned && !HasObjectCrop())
                {
                    int sizeX = p.X - downPoint.X;
                    int sizeY = p.Y - downPoint.Y;


                    if (pictureBox1.IsPointInImage(e.Location.X, e.Location.Y))
                    {
                        if (sizeX > 0 && sizeY > 0)
                        {
                            pictureBox1.SelectionRegion = new RectangleF(downPoint.X, downPoint.Y, Math.Abs(sizeX), Math.Abs(sizeY));
                        }
                        else if (sizeX > 0 && sizeY < 0)
                        {
                            pictureBox1.SelectionRegion = new RectangleF(downPoint.X, downPoint.Y + sizeY, Math.Abs(sizeX), Math.Abs(sizeY));
                        }
                        else if (sizeX < 0 && sizeY > 0)
                        {
                            pictureBox1.SelectionRegion = new RectangleF(downPoint.X + sizeX, downPoint.Y, Math.Abs(sizeX), Math.Abs(sizeY));
                        }
                        else if (sizeX < 0 && sizeY < 0)
                        {
                            pictureBox1.SelectionRegion = new RectangleF(downPoint.X + sizeX, downPoint.Y + sizeY, Math.Abs(sizeX), Math.Abs(sizeY));
                        }
                    }
                    // isFirstRect and isDragDraw tell MouseUp that this release ends a first-box
                    // drag.
                    isFirstRect = true;
                    // color
                    if (!pictureBox1.isChangeSizeOrMove)
                    {
                        if (e.Button == MouseButtons.Left)
                        {
                            if (drawNega)
                                pictureBox1.SelectionColor = negativeColor;
                            else
                                pictureBox1.SelectionColor = positiveColor;
                        }
                        else
                        {
                            if (drawNega)
                                pictureBox1.SelectionColor = positiveColor;
                            else
                                pictureBox1.SelectionColor = negativeColor;
                        }
                    }
                    pictureBox1.Refresh();
                    isDragDraw = true;
                }
            }
            return;
        }

        /// <summary>
        /// With a selected lvObj item this reads folder/folder.json under objectDirPath; with none
        /// it returns false. When the last ModelDatas entry has SeletImage, its crop size becomes
        /// the default size and the result is true. With no entries it recomputes minSizeX and
        /// maxSizeX from the image width and returns false. A missing file returns false and
        /// changes nothing.
        /// </summary>
        public bool HasObjectCrop()
        {
            // A missing lvObj selection returns false before any file access. The third column
            // names both the folder and the JSON file.
            if (lvObj.SelectedItems.Count == 0) return false;
            var folder = lvObj.SelectedItems[0].SubItems[2].Text;
            var fi = new FileInfo(Path.Combine(objectDirPath, folder, folder + ".json"));
            if (fi.Exists)
            {
                var sJson = File.ReadAllText(fi.FullName);
                var data = new LearnData();
                // PopulateObject fills a fresh LearnData, so properties absent from the JSON keep
                // their initial values.
                JsonConvert.PopulateObject(sJson, data);
                if (data.ModelDatas != null)
                {
                    // nLen is the last index and is -1 for an empty list. A last entry with a null
                    // SeletImage returns false without recomputing the size limits.
                    var nLen = data.ModelDatas.Count - 1;
                    if (nLen >= 0)
                    {
                        if (data.ModelDatas[nLen].SeletImage != null)
                        {
                            defaultSizeX = data.ModelDatas[nLen].SeletImage.Crop.Width;
                            defaultSizeY = data.ModelDatas[nLen].SeletImage.Crop.Height;
                            return true;
                        }
                    }
                    else
                    {
                        determineObjectSize(pictureBox1.Image.Width, ref minSizeX, ref maxSizeX);
                    }
                }
                else
                {
                    // A null ModelDatas is handled like an empty list.
                    determineObjectSize(pictureBox1.Image.Width, ref minSizeX, ref maxSizeX);
                }
            }
            return false;
        }

        /// <summary>
        /// The test includes all edges, so a box at X=10 with W=20 covers x from 10 to 30
        /// inclusive.
        /// </summary>
        private bool pointInRect(int pX, int pY, int rX, int rY, int rW, int rH)
        {
            if (rX <= pX && pX <= rX + rW && rY <= pY && pY <= rY + rH)
                return true;
            return false;
        }

        /// <summary>
        /// Counts boxes whose status lies in -1..1 and whose width and height are positive. A null
        /// or empty list gives 0.
        /// </summary>
        private int validObjects()
        {
            if (AOIList == null || AOIList.Count == 0)
                return 0;
            int nValid = 0;

            foreach (AOIObject ao in AOIList)
            {
                if (-1 <= ao.statusObject && ao.statusObject <= 1 && ao.reg.Width > 0 && ao.reg.Height > 0)
                    nValid++;
            }
            return nValid;
        }

        /// <summary>
        /// Only an exact top-left corner match counts. A null list gives false, because the
        /// null-conditional yields null and null == true is false.
        /// </summary>
        private bool isDuplicatePos(int x, int y) => AOIList?.Any(o => o.reg.X == x && o.reg.Y == y) == true;


        // It resets the selected AOIObject in the List<AOIObject> of the current image
        // 모든 셀렉션 상태 초기화
        private void ObjectsDefaultState()
        {
            if (AOIList == null || AOIList.Count == 0)
                return;

            // Clears IsSelected on every box.
            int i = 0, n = AOIList.Count;
            for (; i < n; i++)
                AOIList[i].IsSelected = false;
        }

        // 그려진 박스를 선택했는지 여부
        // 마우스 선택 박스로 인식
        private int ObjectsBeingSelected(int x, int y)
        {
            // Boxes with no area are never hit. Without Ctrl, all selections are cleared and the
            // first hit in list order is selected and returned, so the earliest box wins where
            // boxes overlap. With Ctrl, every hit box toggles and the result is -1; a Ctrl click
            // that hits nothing clears all selections.
            if (AOIList == null || AOIList.Count == 0)
                return -1;

            if (!pictureBox1.isCtrlKeyPress) ObjectsDefaultState();

            int i = 0, n = AOIList.Count;
            bool start = true;
            for (; i < n; i++)
            {
                if (AOIList[i].reg.Width > 0 && AOIList[i].reg.Height > 0 &&
                    pointInRect(x, y, AOIList[i].reg.X, AOIList[i].reg.Y, AOIList[i].reg.Width, AOIList[i].reg.Height))
                {
                    if (pictureBox1.isCtrlKeyPress)
                    {
                        start = false;
                        AOIList[i].IsSelected = !AOIList[i].IsSelected;
                    }
                    else
                    {
                        AOIList[i].IsSelected = true;
                        return i;
                    }
                }
            }
            if (pictureBox1.isCtrlKeyPress & start) ObjectsDefaultState();

            return -1;
        }
        #region UI Click

        /// <summary>
        /// Acts only when switching into select mode. It sets the mode flags, updates the buttons,
        /// calls AddSelectionObjectToAOList, and clears the selection region. MouseUp also calls it
        /// when a release lands inside a box.
        /// </summary>
        private void btn_Select_Click(object sender, EventArgs e)
        {

            if (isSelect == false)
            {
                isSelect = true;
                isDrawing = false;
                SetButtonLayout();
                AddSelectionObjectToAOList();

                pictureBox1.SelectionRegion = default(RectangleF);
            }
        }

        /// <summary>
        /// Acts only when switching into drawing mode. It deselects every box and clears the
        /// selection region. MouseUp also calls it when a release misses all boxes.
        /// </summary>
        private void btn_Drawing_Click(object sender, EventArgs e)
        {
            if (isDrawing == false)
            {
                isDrawing = true;
                isSelect = false;
                ObjectsDefaultState();
                SetButtonLayout();
                pictureBox1.SelectionRegion = default(RectangleF);
            }
        }

        /// <summary>
        /// Toggles negative drawing, which decides whether new boxes get the negative or positive
        /// colour and status. Clearing isFirstRect stops the pending first selection from being
        /// enlarged in MouseUp or used as the guide size in MouseMove.
        /// </summary>
        private void button_nega_draw_Click(object sender, EventArgs e)
        {
            isFirstRect = false;
            drawNega = !drawNega;

            if (drawNega)
            {
                // The button colours show the toggle state: red text on the active-border colour
                // when negative drawing is on, black on the window colour when it is off.
                button_nega_draw.BackColor = SystemColors.ActiveBorder;
                button_nega_draw.ForeColor = Color.Red;
            }
            else
            {
                button_nega_draw.BackColor = SystemColors.Window;
                button_nega_draw.ForeColor = Color.Black;
            }

            isFirstRect = false;
        }
        #endregion
    }
}
