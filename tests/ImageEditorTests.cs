/*
 * Drives ImageEditorForm through its non-public handlers by reflection, as its controls would.
 * Checks the preview image, the number of committed steps in the history, and what the history
 * yields when replayed on a fresh picture. Further tests undo a step and apply TextOverlayFilter
 * and AdjustmentFilter directly.
 */
using System;
using System.Collections.Generic;
using System.Drawing;
using System.Drawing.Imaging;
using System.Reflection;
using BelreTo.Controls;
using ImageFilters;
using ScanEditor;
using Xunit;

namespace MivaTo.Tests
{
    /// <summary>The second window's image editor: its tools, its history, undo, and the filters it builds.</summary>
    public class ImageEditorTests
    {
        /// <summary>A 40 by 30 picture: its left half (200, 100, 50), its right half blue.</summary>
        private static Bitmap Picture()
        {
            Bitmap picture = new Bitmap(40, 30);
            using (Graphics graphics = Graphics.FromImage(picture))
            {
                graphics.Clear(Color.FromArgb(200, 100, 50));
                graphics.FillRectangle(Brushes.Blue, 20, 0, 20, 30);
            }
            return picture;
        }

        /// <summary>
        /// xUnit makes a new instance of this class for each test, so every test starts with its
        /// own editor on a fresh picture.
        /// </summary>
        private readonly ImageEditorForm editor = new ImageEditorForm(Picture());

        private object Call(string name, params object[] arguments)
        {
            // Looks up a private instance method by name; if it is renamed, GetMethod returns null
            // and the call fails with NullReferenceException.
            return typeof(ImageEditorForm).GetMethod(name, BindingFlags.NonPublic | BindingFlags.Instance).Invoke(editor, arguments);
        }

        private Bitmap Edited
        {
            get { return (Bitmap)editor.GetPreviewImage(); }
        }

        [Fact]
        public void EachToolCommitsAStepAndTheHistoryReplaysThemOnAnotherPicture()
        {
            Call("ApplyRotation", true);
            Assert.Equal(new Size(30, 40), Edited.Size);
            Call("CropPerformed", null, new TALBEVANCropEventArgs(new RectangleF(0, 20, 30, 20)));
            Assert.Equal(new Size(30, 20), Edited.Size);
            // Blue at (15, 10), after keeping rows 20 to 39, shows the rotation moved the blue
            // right half to the bottom.
            Assert.Equal(Color.FromArgb(0, 0, 255), Edited.GetPixel(15, 10));
            Call("ApplyResize", new Size(15, 10));
            Call("ApplyButtonClick", null, EventArgs.Empty);
            Assert.Equal(new Size(15, 10), Edited.Size);
            Call("CensorBrushApplied", null, new TALBEVANBrushEventArgs(new KeyValuePair<Point, Point>(new Point(0, 0), new Point(5, 5))));
            Call("ApplyButtonClick", null, EventArgs.Empty);
            // Replaying rotation, crop, resize and brush on a fresh picture must leave (2, 2)
            // black, since the brush ran from (0, 0) to (5, 5).
            Assert.Equal(Color.FromArgb(0, 0, 0), editor.GetHistory().boh(Picture()).GetPixel(2, 2));
            TwNumInputBoxNew angle = new TwNumInputBoxNew();
            angle.Value = 90;
            // After 90 is sent through ScaleValueChanged and applied, the replayed picture must be
            // 10 by 15: the 15 by 10 result with its sides swapped.
            Call("ScaleValueChanged", angle, EventArgs.Empty);
            Call("ApplyButtonClick", null, EventArgs.Empty);

            Assert.Equal(5, editor.GetHistory().boc());
            Assert.Equal(new Size(10, 15), editor.GetHistory().boh(Picture()).Size);
        }

        [Fact]
        public void UndoReplaysTheStepsThatRemainFromTheOriginal()
        {
            // Reading Handle creates the form's window handle before the steps and the undo run.
            IntPtr handle = editor.Handle;
            Call("ApplyRotation", true);
            Call("CropPerformed", null, new TALBEVANCropEventArgs(new RectangleF(0, 0, 30, 20)));

            Call("UndoClick", null, EventArgs.Empty);

            // Of rotation and crop only the rotation remains, so the preview is the rotated 30 by
            // 40 picture.
            Assert.Equal(1, editor.GetHistory().boc());
            Assert.Equal(new Size(30, 40), Edited.Size);
        }

        [Fact]
        public void TheColourAndAdjustmentFiltersChangeThePicture()
        {
            // With first argument 1 the pixel must come out grey (equal channels). With 2 the
            // result is 1 bpp and the blue at (30, 5) turns black. With 0 the pixel is unchanged.
            Color grey = ((Bitmap)new TextOverlayFilter(1, 0).Apply(Picture())).GetPixel(5, 5);
            Assert.True(grey.R == grey.G && grey.G == grey.B, grey.ToString());
            Bitmap blackAndWhite = (Bitmap)new TextOverlayFilter(2, 0).Apply(Picture());
            Assert.Equal(PixelFormat.Format1bppIndexed, blackAndWhite.PixelFormat);
            Assert.Equal(Color.FromArgb(0, 0, 0), blackAndWhite.GetPixel(30, 5));
            Assert.Equal(Color.FromArgb(200, 100, 50), ((Bitmap)new TextOverlayFilter(0, 0).Apply(Picture())).GetPixel(5, 5));

            // The arguments (100, -50, 0) must halve each channel: (200, 100, 50) becomes (100,
            // 50, 25).
            Color darker = ((Bitmap)new AdjustmentFilter(100, -50, 0).Apply(Picture())).GetPixel(5, 5);
            Assert.Equal(Color.FromArgb(100, 50, 25), darker);
        }
    }
}
