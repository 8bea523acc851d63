/*
 * Drives the image box of the running program through its protected mouse handlers to check how
 * selection boxes are drawn, sized, resized, moved, stored and deleted on a frozen blank snapshot.
 * Each test gets a new instance. The constructor waits for live video, adds and selects a list
 * item for the object, and calls Freeze, which stops the video, resets the drawing state and
 * copies the size limits from determineObjectSize into the form. Mouse turns image-pixel points
 * into control coordinates, so every expected rectangle is in image pixels. Dispose restores the
 * buttons, selection, list, status label and playback flags, and deletes the object's folder.
 */
using System;
using System.Collections.Generic;
using System.Drawing;
using System.IO;
using System.Reflection;
using System.Windows.Forms;
using WiseDetector.CustomUI;
using Xunit;

namespace WiseDetector.Tests
{
    /// <summary>
    /// Boxes on a 640x480 snapshot of the object "BoxTest", drawn through the image box's own mouse
    /// handling (its handles, then the screen's handlers). Points are in image pixels.
    /// </summary>
    [Collection("Program")]
    public class BoxTests : IDisposable
    {
        private const string Name = "BoxTest";
        private readonly ProgramFixture fixture;
        private readonly ImageBoxEx box;
        /// <summary>
        /// Sub-item 2 holds the object name; stored boxes carry Name as their folder label, as the
        /// tests assert.
        /// </summary>
        private readonly ListViewItem item = new ListViewItem(new[] { "", "1", Name, "" });
        /// <summary>
        /// Only the saved-crop test creates this folder; Dispose deletes it if it exists.
        /// </summary>
        private readonly string folder = Path.Combine(Application.StartupPath, "WD_Objects", Name);
        /// <summary>
        /// Captured before Freeze so that Dispose can put the label text back.
        /// </summary>
        private readonly string status;

        public BoxTests(ProgramFixture fixture)
        {
            this.fixture = fixture;
            box = fixture.Get<ImageBoxEx>("pictureBox1");
            // The snapshot is taken from live video, once the "Connecting..." panel is gone.
            ProgramFixture.WaitFor(() => box.Image != null && !fixture.Get<Panel>("panel_inform").Visible, 60000);
            status = fixture.Run(() => fixture.Get<Label>("connectStatusLabel").Text);
            ListView objects = fixture.Get<ListView>("lvObj");
            fixture.Run(() => objects.Items.Add(item).Selected = true);
            Freeze(640, 480);
            // With a zoom of 1 or more, each image pixel spans at least one control pixel, so the
            // rounded centre that Mouse computes falls inside the intended image pixel.
            Assert.True(fixture.Run(() => box.ZoomFactor) >= 1);
        }

        /// <summary>
        /// A blank snapshot of the given size on screen, zoomed to fit, with the box sizes for it.
        /// </summary>
        private void Freeze(int width, int height)
        {
            // Dispose sets both playback flags back, so later tests see live video again.
            fixture.Set("isVideoStop", true);
            fixture.Set("pic2Playing", false);
            fixture.Call("InitWiseDetector");
            fixture.Set("drawNega", false);
            fixture.Run(() =>
            {
                fixture.Get<Button>("button_pause").Text = "Play";
                fixture.Get<Button>("btn_AllDelete").Visible = true;
                // Each call sets a new blank bitmap, so no drawing from an earlier test remains,
                // and ZoomToFit fixes the scale that Mouse converts through.
                box.Image = new Bitmap(width, height);
                box.ZoomToFit();
            });
            // The results come back written into sizes[1] and sizes[2] as the minimum and maximum
            // side, as the theory below asserts; for width 640 they are 64 and 128.
            object[] sizes = { width, 0, 0 };
            fixture.Call("determineObjectSize", sizes);
            fixture.Set("minSizeX", sizes[1]);
            fixture.Set("maxSizeX", sizes[2]);
        }

        /// <summary>
        /// Undoes the constructor and Freeze on the UI thread, so the next test in the shared
        /// program starts with no selection and no leftover list item.
        /// </summary>
        public void Dispose()
        {
            fixture.Run(() =>
            {
                fixture.Get<Button>("button_pause").Text = "Snapshot";
                fixture.Get<Button>("btn_AllDelete").Visible = false;
                box.SelectionRegion = RectangleF.Empty;
                item.Remove();
                fixture.Get<Label>("connectStatusLabel").Text = status;
            });
            fixture.Set("isVideoStop", false);
            fixture.Set("pic2Playing", true);
            if (Directory.Exists(folder))
            {
                Directory.Delete(folder, true);
            }
        }

        /// <summary>
        /// The form's stored boxes, read again on each use so that asserts see the current list.
        /// </summary>
        private List<LearnAndSetupControl.AOIObject> Boxes => fixture.Get<List<LearnAndSetupControl.AOIObject>>("AOIList");

        private RectangleF Selection => fixture.Run(() => box.SelectionRegion);

        /// <summary>
        /// Maps image pixel (x, y) to control coordinates by offsetting a 1x1 rectangle and taking
        /// its rounded centre. It then calls the protected Control.OnMouse plus kind (Down, Move or
        /// Up) by reflection on the UI thread, so the box's overrides and its subscribers run as
        /// they would for a real event.
        /// </summary>
        private void Mouse(string kind, MouseButtons button, int x, int y)
        {
            fixture.Run(() =>
            {
                RectangleF at = box.GetOffsetRectangle(new RectangleF(x, y, 1, 1));
                MouseEventArgs e = new MouseEventArgs(button, 1, (int)Math.Round(at.X + at.Width / 2), (int)Math.Round(at.Y + at.Height / 2), 0);
                typeof(Control).GetMethod("OnMouse" + kind, BindingFlags.Instance | BindingFlags.NonPublic).Invoke(box, new object[] { e });
            });
        }

        /// <summary>
        /// Sends a single Move straight to the end point, then the release at that point.
        /// </summary>
        private void Drag(int x, int y, int toX, int toY)
        {
            Mouse("Down", MouseButtons.Left, x, y);
            Mouse("Move", MouseButtons.Left, toX, toY);
            Mouse("Up", MouseButtons.Left, toX, toY);
        }

        /// <summary>
        /// Press and release at the same point, with no Move between them.
        /// </summary>
        private void Click(int x, int y)
        {
            Mouse("Down", MouseButtons.Left, x, y);
            Mouse("Up", MouseButtons.Left, x, y);
        }

        /// <summary>
        /// The first click centres a box of the smallest side (64 at width 640) on the point: 200 -
        /// 32 = 168 and 150 - 32 = 118. The second click stores that box as positive (status 1) for
        /// the object and draws a new box of the same size centred at (400, 300).
        /// </summary>
        [Fact]
        public void ClickDrawsASmallestBoxAndTheNextClickStoresItAndDrawsOneOfItsSize()
        {
            Click(200, 150);
            Assert.Equal(new RectangleF(168, 118, 64, 64), Selection);
            Assert.Empty(Boxes);

            Click(400, 300);
            LearnAndSetupControl.AOIObject stored = Assert.Single(Boxes);
            Assert.Equal(new Rectangle(168, 118, 64, 64), stored.reg);
            Assert.Equal(1, stored.statusObject);
            Assert.Equal(Name, stored.folderLabel);
            Assert.Equal(new RectangleF(368, 268, 64, 64), Selection);
        }

        /// <summary>
        /// 700 / 10 = 70 is raised to 72, while 700 / 5 = 140 is already a multiple of 4. A width
        /// of 1920 gives 192 and 384.
        /// </summary>
        [Theory]
        [InlineData(640, 64, 128)]
        [InlineData(700, 72, 140)]
        [InlineData(1000, 100, 200)]
        [InlineData(1920, 192, 384)]
        public void BoxSidesRangeFromATenthToAFifthOfTheImageWidthInMultiplesOfFour(int width, int min, int max)
        {
            object[] sizes = { width, 0, 0 };
            fixture.Call("determineObjectSize", sizes);
            Assert.Equal(new object[] { width, min, max }, sizes);
        }

        /// <summary>
        /// Second row: dragging up from (300, 300) to (460, 100) spans 160 by 200, both capped at
        /// 128, and the box ends at the press point, so y = 300 - 128 = 172. Last row: a 15 by 10
        /// drag is raised to 64 by 64, and since x = 620 would reach 684, the box is pulled back to
        /// 640 - 64 = 576.
        /// </summary>
        [Theory]
        [InlineData(100, 100, 300, 260, 100, 100, 128, 128)] // capped at the largest side
        [InlineData(300, 300, 460, 100, 300, 172, 128, 128)] // capped and kept at the press point
        [InlineData(100, 100, 130, 120, 100, 100, 64, 64)] // raised to the smallest side
        [InlineData(100, 100, 190, 110, 100, 100, 92, 64)] // rounded up to a multiple of 4
        [InlineData(620, 100, 635, 110, 576, 100, 64, 64)] // pushed back inside the image
        public void DragDrawsTheFirstBoxWithinTheSizeRules(int x, int y, int toX, int toY, int boxX, int boxY, int width, int height)
        {
            Drag(x, y, toX, toY);
            Assert.Equal(new RectangleF(boxX, boxY, width, height), Selection);
        }

        /// <summary>
        /// After the snapshot is frozen again, the drag still gives 92 by 64, the same as with the
        /// object selected.
        /// </summary>
        [Fact]
        public void ADragWithNoObjectSelectedDrawsTheFirstBox()
        {
            // Leaving the object goes back to live video: the snapshot is taken again.
            fixture.Run(() => item.Selected = false);
            Freeze(640, 480);
            Drag(100, 100, 190, 110);
            Assert.Equal(new RectangleF(100, 100, 92, 64), Selection);
        }

        /// <summary>
        /// The form is shrunk to 1133 by 700 and a 1920 by 1080 snapshot is fitted into it, so the
        /// zoom is not a whole number. The smallest side there is 192, so a box centred on (500,
        /// 500) starts at 404. The form size is restored in finally.
        /// </summary>
        [Fact]
        public void StoredBoxesAreDrawnWhenTheZoomMakesTheirSidesFractional()
        {
            Size size = fixture.Run(() => fixture.Form.Size);
            fixture.Run(() => fixture.Form.Size = new Size(1133, 700));
            try
            {
                Freeze(1920, 1080);
                float side = fixture.Run(() => box.GetOffsetRectangle(new RectangleF(0, 0, 192, 192)).Width);
                Assert.NotEqual(Math.Floor(side), side);
                Click(500, 500);
                Click(1200, 600);
                Assert.Equal(new Rectangle(404, 404, 192, 192), Assert.Single(Boxes).reg);

                // The stored box is drawn with its sides rounded up to a multiple of 4 pixels.
                RectangleF at = fixture.Run(() => box.GetOffsetRectangle(new RectangleF(404, 404, 192, 192)));
                // Renders the box control into a bitmap on the UI thread, in control pixels like
                // at.
                Bitmap shot = fixture.Run(() =>
                {
                    Bitmap bitmap = new Bitmap(box.Width, box.Height);
                    box.DrawToBitmap(bitmap, new Rectangle(Point.Empty, box.Size));
                    return bitmap;
                });
                // Half way along the right and bottom edges, at the side rounded up to a multiple
                // of 4, the pixel must carry the positive colour.
                int right = (int)(at.X + Math.Ceiling(side / 4) * 4), bottom = (int)(at.Y + Math.Ceiling(side / 4) * 4);
                Color positive = fixture.Get<Color>("positiveColor");
                Assert.Equal(positive.ToArgb(), shot.GetPixel(right, (int)(at.Y + side / 2)).ToArgb());
                Assert.Equal(positive.ToArgb(), shot.GetPixel((int)(at.X + side / 2), bottom).ToArgb());
            }
            finally
            {
                fixture.Run(() => fixture.Form.Size = size);
            }
        }

        /// <summary>
        /// Hover points against the box at (168, 118, 64, 64), whose last pixel is (231, 181): the
        /// right or left edge gives SizeWE, the top gives SizeNS, the bottom-right corner SizeNWSE,
        /// the top-right corner SizeNESW, the inside SizeAll and the outside Default.
        /// </summary>
        [Theory]
        [InlineData(231, 150, "SizeWE")]
        [InlineData(168, 150, "SizeWE")]
        [InlineData(200, 118, "SizeNS")]
        [InlineData(231, 181, "SizeNWSE")]
        [InlineData(231, 118, "SizeNESW")]
        [InlineData(200, 150, "SizeAll")]
        [InlineData(300, 300, "Default")]
        public void HoveringTheSelectionShowsItsHandleCursor(int x, int y, string cursor)
        {
            Click(200, 150);
            Mouse("Move", MouseButtons.None, x, y);
            // The expected cursor is looked up on Cursors by its name and compared by reference.
            Assert.Same(typeof(Cursors).GetProperty(cursor).GetValue(null), fixture.Run(() => Cursor.Current));
        }

        /// <summary>
        /// Dragging the right edge from 231 to 271 widens the first box by 40 to 104. The next
        /// click stores it and draws a 104 by 64 box centred on (400, 300), at 348 = 400 - 52. With
        /// the size now locked, the same edge drag moves the box 20 to the right instead of
        /// resizing it, and nothing more is stored.
        /// </summary>
        [Fact]
        public void AnEdgeResizesTheFirstBoxAndOnlyMovesOnceItsSizeIsLocked()
        {
            Click(200, 150);
            Drag(231, 150, 271, 150);
            Assert.Equal(new RectangleF(168, 118, 104, 64), Selection);

            Click(400, 300);
            Assert.Equal(new RectangleF(348, 268, 104, 64), Selection);
            Assert.True(box.isFixedSizeRec);
            Drag(451, 300, 471, 300);
            Assert.Equal(new RectangleF(368, 268, 104, 64), Selection);
            Assert.Single(Boxes);
        }

        /// <summary>
        /// The click on the first stored box also stores the pending second box, so two are listed,
        /// and it makes the stored box the selection. Adding the selection again adds nothing
        /// because it is already stored. Dragging it by (50, 20) moves its stored rectangle to
        /// (218, 138), and a click on empty space ends the selection and returns to drawing.
        /// </summary>
        [Fact]
        public void ClickingAStoredBoxSelectsItAndDraggingMovesIt()
        {
            Click(200, 150);
            Click(400, 300);
            Click(200, 150);
            Assert.True(fixture.Get<bool>("isSelect"));
            Assert.Equal(2, Boxes.Count);
            Assert.Equal(new Rectangle(368, 268, 64, 64), Boxes[1].reg);
            Assert.True(Boxes[0].IsSelected);
            Assert.Equal(new RectangleF(168, 118, 64, 64), Selection);

            fixture.Call("AddSelectionObjectToAOList");
            Assert.Equal(2, Boxes.Count);

            Drag(200, 150, 250, 170);
            Assert.Equal(new Rectangle(218, 138, 64, 64), Boxes[0].reg);
            Assert.True(Boxes[0].IsSelected);
            Assert.True(fixture.Get<bool>("isSelect"));

            Click(600, 50);
            Assert.True(fixture.Get<bool>("isDrawing"));
            Assert.False(Boxes[0].IsSelected);
        }

        /// <summary>
        /// With negative drawing on, a click draws a box, and btn_Select_Click stores it with
        /// status -1 and clears the selection; the second add then finds nothing to store.
        /// </summary>
        [Fact]
        public void ANegativeSelectionIsStoredOnceAsNegative()
        {
            fixture.Call("button_nega_draw_Click", null, EventArgs.Empty);
            Click(200, 150);
            fixture.Call("btn_Select_Click", null, EventArgs.Empty);
            LearnAndSetupControl.AOIObject stored = Assert.Single(Boxes);
            Assert.Equal(-1, stored.statusObject);
            Assert.Equal(Name, stored.folderLabel);
            Assert.Equal(RectangleF.Empty, Selection);

            fixture.Call("AddSelectionObjectToAOList");
            Assert.Single(Boxes);
        }

        /// <summary>
        /// The 92 by 64 first box is stored, and all boxes are deleted after Yes is answered. The
        /// next click then draws 92 by 64 centred on (300, 300): 300 - 46 = 254 and 300 - 32 = 268.
        /// </summary>
        [Fact]
        public void AfterDeleteAllTheFirstBoxTakesTheSizeOfTheDeletedFirstBox()
        {
            Drag(100, 100, 190, 110);
            Click(400, 300);
            Assert.Equal(new Rectangle(100, 100, 92, 64), Assert.Single(Boxes).reg);

            var answer = fixture.AnswerNextDialog(DialogResult.Yes);
            fixture.Call("btn_AllDelete_Click", null, EventArgs.Empty);
            Assert.Contains("Are you sure to delete all?", answer.Result);
            Assert.Empty(Boxes);

            Click(300, 300);
            Assert.Equal(new RectangleF(254, 268, 92, 64), Selection);
        }

        /// <summary>
        /// The object's json gives a first model crop of 96 by 80, so the first click centres a box
        /// of that size on (200, 150): 152 = 200 - 48 and 110 = 150 - 40.
        /// </summary>
        [Fact]
        public void TheObjectsSavedCropSizesTheFirstBox()
        {
            Directory.CreateDirectory(folder);
            File.WriteAllText(Path.Combine(folder, Name + ".json"), "{\"ModelDatas\":[{\"SeletImage\":{\"Name\":\"0000\",\"Crop\":\"0, 0, 96, 80\"}}]}");
            Click(200, 150);
            Assert.Equal(new RectangleF(152, 110, 96, 80), Selection);
        }

        /// <summary>
        /// OnMouseDown gets the raw control coordinates (2, 2) rather than going through Mouse, and
        /// the test expects this point to lie outside the fitted image; the refusal box is answered
        /// with OK.
        /// </summary>
        [Fact]
        public void APressOutsideTheImageIsRefused()
        {
            var answer = fixture.AnswerNextDialog(DialogResult.OK);
            fixture.Run(() => typeof(Control).GetMethod("OnMouseDown", BindingFlags.Instance | BindingFlags.NonPublic).Invoke(box, new object[] { new MouseEventArgs(MouseButtons.Left, 1, 2, 2, 0) }));
            Assert.Contains("Cannot draw object outside of image", answer.Result);
        }
    }
}
