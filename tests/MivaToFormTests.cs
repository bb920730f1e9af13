/*
 * Runs MivaToForm's private jobs through reflection: opening files as the loading thread does,
 * marking and deleting scan pages, importing into the editing column, scanning, camera capture,
 * and the editor's edits, undo, commit and apply. The helpers find private fields and methods by
 * name, and handlers get a null sender with EventArgs.Empty. Input files come from the data folder
 * next to the test assembly, and generated pictures go to the temporary folder.
 */
using System;
using System.Collections;
using System.Drawing;
using System.IO;
using System.Reflection;
using System.Windows.Forms;
using MivaTo;
using Xunit;

namespace MivaTo.Tests
{
    /// <summary>The main window's jobs, run on the window as Main builds it (behind the licence gate).</summary>
    public class MivaToFormTests
    {
        private static readonly string Data = Path.Combine(AppDomain.CurrentDomain.BaseDirectory, "data");

        /// <summary>
        /// xUnit builds a new instance for every test, so each test works on a fresh window.
        /// </summary>
        private readonly MivaToForm form = new MivaToForm();

        private object Field(string name)
        {
            // GetField returns null for a name that does not exist, so a wrong name fails here
            // with a NullReferenceException.
            return typeof(MivaToForm).GetField(name, BindingFlags.NonPublic | BindingFlags.Instance | BindingFlags.Static).GetValue(form);
        }

        private void SetField(string name, object value)
        {
            typeof(MivaToForm).GetField(name, BindingFlags.NonPublic | BindingFlags.Instance | BindingFlags.Static).SetValue(form, value);
        }

        private object Call(string name, params object[] arguments)
        {
            foreach (MethodInfo method in typeof(MivaToForm).GetMethods(BindingFlags.NonPublic | BindingFlags.Instance | BindingFlags.Static))
            {
                // Only the name and the argument count are compared, and the first match is
                // invoked, so two overloads with the same number of parameters are not told apart.
                if (method.Name == name && method.GetParameters().Length == arguments.Length)
                {
                    return method.Invoke(form, arguments);
                }
            }
            throw new MissingMethodException(name);
        }

        private void Handle(string handler)
        {
            Call(handler, null, EventArgs.Empty);
        }

        /// <summary>Opens the files the way the open command's loading thread does.</summary>
        private void Open(params string[] files)
        {
            // Path.Combine returns the second path when it is absolute, so the temporary files
            // from Picture pass through unchanged.
            SetField("filesToLoad", Array.ConvertAll(files, file => Path.Combine(Data, file)));
            SetField("stopLoading", false);
            Call("LoadBitmaps");
            // UpdateButtons runs after loading, so the button states match the pages that are now
            // in the panel.
            Call("UpdateButtons");
        }

        private CustomPictureBox[] Boxes(string panel)
        {
            Control.ControlCollection controls = ((Panel)Field(panel)).Controls;
            CustomPictureBox[] boxes = new CustomPictureBox[controls.Count];
            controls.CopyTo(boxes, 0);
            return boxes;
        }

        private string Pages(IEnumerable infos)
        {
            string pages = "";
            foreach (BitmapInfo info in infos)
            {
                // Builds text such as "three.tif#1 three.tif#2"; Trim drops the trailing space.
                pages += Path.GetFileName(info.FileName) + "#" + info.Page + " ";
            }
            return pages.Trim();
        }

        private bool Enabled(string button)
        {
            return ((Button)Field(button)).Enabled;
        }

        /// <summary>A 40 by 30 picture: its left half (200, 100, 50), its right half blue.</summary>
        private static string Picture()
        {
            string file = Path.Combine(Path.GetTempPath(), Guid.NewGuid() + ".png");
            using (Bitmap picture = new Bitmap(40, 30))
            {
                using (Graphics graphics = Graphics.FromImage(picture))
                {
                    graphics.Clear(Color.FromArgb(200, 100, 50));
                    // The left half, x 0 to 19, keeps (200, 100, 50) and the right half, x 20 to
                    // 39, is blue, so (5, 5) always lies in the coloured half.
                    graphics.FillRectangle(Brushes.Blue, 20, 0, 20, 30);
                }
                picture.Save(file);
            }
            return file;
        }

        /// <summary>Takes the pictures into the editing column and opens the first in the editor, as its double click does.</summary>
        private void Edit(params string[] files)
        {
            Open(files);
            // stopLoading is reset again before nk moves the loaded pages into the editing column.
            SetField("stopLoading", false);
            Call("nk");
            Call("OnPictureDoubleClick", Boxes("editingColumn")[0].PictureBox, EventArgs.Empty);
        }

        private Bitmap Preview
        {
            get { return (Bitmap)((PictureBox)Field("hw")).BackgroundImage; }
        }

        private void Slide(string trackBar, int value, string handler)
        {
            ((TrackBar)Field(trackBar)).Value = value;
            // The handler is called directly after the value is set, as a change of the slider
            // would call it.
            Handle(handler);
        }

        [Fact]
        public void OpeningFilesShowsEveryPageAsAThumbnailFourToARow()
        {
            // Each page becomes one box, in the order the files are given: 1 + 3 + 2 + 3 = 9
            // boxes, with three.tif shown twice.
            Open("one.png", "three.tif", "two.pdf", "three.tif");

            CustomPictureBox[] boxes = Boxes("pagesPanel");
            Assert.Equal("one.png#0 three.tif#0 three.tif#1 three.tif#2 two.pdf#0 two.pdf#1 three.tif#0 three.tif#1 three.tif#2", Pages(Array.ConvertAll(boxes, box => box.BitmapInfo)));
            Assert.Equal(150, boxes[4].BitmapInfo.Thumbnail.Width);
            // With four boxes to a row, box 4 starts the second row and box 5 is its second box at
            // (180, 220); box 8 starts the third row at (10, 430), so columns step by 170 and rows
            // by 210.
            Assert.Equal(new Point(180, 220), boxes[5].Location);
            Assert.Equal(new Point(10, 430), boxes[8].Location);

            // A PDF named in capitals opens page by page too. A file that cannot be loaded shows
            // a message box, which the timer closes.
            string upperCase = Path.Combine(Path.GetTempPath(), Guid.NewGuid() + ".PDF");
            // The capital extension checks that PDFs are recognised regardless of case.
            File.Copy(Path.Combine(Data, "two.pdf"), upperCase);
            Timer closer = MivaToFormSettingsTests.StartClosingOpenForms();
            Open(upperCase);
            closer.Stop();
            // EndsWith is used because opening adds to the pages already in the panel.
            Assert.EndsWith(" " + Path.GetFileName(upperCase) + "#0 " + Path.GetFileName(upperCase) + "#1", Pages(Array.ConvertAll(Boxes("pagesPanel"), box => box.BitmapInfo)));
        }

        [Fact]
        public void MarkingAndDeletingScanPagesDriveTheButtons()
        {
            Open("one.png", "three.tif");

            Handle("btnSelectNone_Click");
            Assert.False(Enabled("button5"));
            Assert.True(Enabled("button6"));
            // Box 2 is three.tif#1; double-clicking marks it, which enables button5.
            Call("Pic_MouseDoubleClick", Boxes("pagesPanel")[2].PictureBox, EventArgs.Empty);
            Assert.True(Enabled("button5"));
            Handle("ni");
            // Only the marked page is removed, and the others keep their order.
            Assert.Equal("one.png#0 three.tif#0 three.tif#2", Pages(Array.ConvertAll(Boxes("pagesPanel"), box => box.BitmapInfo)));

            Handle("btnSelectAll_Click");
            Assert.All(Boxes("pagesPanel"), box => Assert.True(box.SelectionShape.Visible));
            Handle("nh");
            Assert.Empty(Boxes("pagesPanel"));
            // With no pages left, button6 is disabled again.
            Assert.False(Enabled("button6"));
        }

        [Fact]
        public void ImportTakesTheMarkedScanPagesIntoTheEditingColumn()
        {
            Open("three.tif");
            Handle("btnSelectNone_Click");
            Call("Pic_MouseDoubleClick", Boxes("pagesPanel")[1].PictureBox, EventArgs.Empty);

            Handle("button7_Click");
            ((System.Threading.Thread)Field("loadThread")).Join();

            // Only the marked page, box 1 (three.tif#1), is imported.
            Assert.Equal("three.tif#1", Pages((IList)Field("editingPages")));
            Assert.Single(Boxes("editingColumn"));
        }

        [Fact]
        public void MovingAndDeletingInTheEditingColumnKeepThePagesInItsOrder()
        {
            Open("three.tif");
            SetField("stopLoading", false);
            Call("nk");
            CustomPictureBox[] boxes = Boxes("editingColumn");

            boxes[0].CheckBox.Checked = true;
            // Moving the checked first page down swaps it with the second page.
            Handle("OnMoveDownClick");
            Assert.Equal("three.tif#1 three.tif#0 three.tif#2", Pages((IList)Field("editingPages")));

            Handle("OnDeleteSelectedClick");
            Assert.Equal("three.tif#1 three.tif#2", Pages((IList)Field("editingPages")));
            // The remaining boxes are laid out again from the top, 225 apart.
            Assert.Equal(new[] { 0, 225 }, Array.ConvertAll(Boxes("editingColumn"), box => box.Location.Y));
        }
        [Fact]
        public void ScanningTakesTheChosenNumberOfPagesInTheChosenPixelType()
        {
            // Reading Handle creates the window handle before ScanImages runs.
            IntPtr window = form.Handle;
            SetField("mn", new Colors.DeviceOptions());
            ((ComboBox)Field("jk")).Text = "Virtual Scanner";
            ((ComboBox)Field("jg")).DataSource = new[] { "BW", "Gray", "RGB" };
            ((ComboBox)Field("jg")).SelectedIndex = 1;
            ((ComboBox)Field("comboBox4")).DataSource = new[] { 100.0 };
            ((NumericUpDown)Field("numericUpDown2")).Value = 2;
            SetField("stopLoading", false);

            Call("ScanImages");

            CustomPictureBox[] boxes = Boxes("pagesPanel");
            Assert.Equal(2, boxes.Length);
            using (Bitmap page = new Bitmap(boxes[1].BitmapInfo.FileName))
            {
                Assert.Equal(827, page.Width);
                // The Gray choice gives an 8-bit indexed page.
                Assert.Equal(System.Drawing.Imaging.PixelFormat.Format8bppIndexed, page.PixelFormat);
                Assert.Equal(Color.FromArgb(64, 64, 64), page.GetPixel(page.Width / 2, 105));
            }
        }

        [Fact]
        public void TakingAPictureWithTheCameraAddsItToTheEditingColumn()
        {
            // The window's thread runs Windows Forms, as under Application.Run: the frames come to it.
            System.Threading.SynchronizationContext.SetSynchronizationContext(new WindowsFormsSynchronizationContext());
            Call("FindAvailableCams");
            MivaToNSWindowTests.WaitFor(() => Field("latestFrame") != null);

            Handle("OnCaptureClick");
            Call("StopCamera");

            Assert.Single(Boxes("editingColumn"));
            // The captured page has the size of the latest frame.
            Assert.Equal(((Bitmap)Field("latestFrame")).Size, ((BitmapInfo)((IList)Field("editingPages"))[0]).BitmapImage.Size);
        }
        [Fact]
        public void BrightnessContrastAndSaturationEachReplayTheEditsOnTheOriginal()
        {
            Edit(Picture());

            Slide("trackBar3", -50, "OpenMenuItem_Click");
            // Brightness -50 halves every channel: (200, 100, 50) becomes (100, 50, 25).
            Assert.Equal(Color.FromArgb(100, 50, 25), Preview.GetPixel(5, 5));
            Slide("trackBar4", 50, "SaveMenuItem_Click");
            Color contrasted = Preview.GetPixel(5, 5);
            Assert.True(contrasted.R < 100 && contrasted.B < 25, contrasted.ToString());
            Slide("trackBar2", 50, "SaveAsMenuItem_Click");
            // Setting saturation to 50 and then to 0 leaves a grey pixel, and only one saturation
            // entry stays in the action list, so the second change replaced the first.
            Slide("trackBar2", 0, "SaveAsMenuItem_Click");

            Color grey = Preview.GetPixel(5, 5);
            Assert.True(grey.R == grey.G && grey.G == grey.B, grey.ToString());
            Assert.Equal(new[] { ActionType.Brightness, ActionType.Contrast, ActionType.Saturation }, ((System.Collections.Generic.List<Action>)Field("pictureActions")).ConvertAll(action => action.ActionType).ToArray());
        }

        [Fact]
        public void RotateResizeAndDeskewChangeTheSizeOfThePageInTheirOrder()
        {
            Edit(Picture());

            Handle("cmd_Right_Clicked");
            // A right turn makes the 40 by 30 picture 30 by 40 and moves the blue half to the
            // bottom, so (15, 35) is blue.
            Assert.Equal(new Size(30, 40), Preview.Size);
            Assert.Equal(Color.FromArgb(0, 0, 255), Preview.GetPixel(15, 35));
            ((TextBox)Field("hj")).Text = "";
            using (MivaToFormSettingsTests.StartClosingOpenForms())
            {
                // An empty width shows a message, which the timer closes, and the size stays the
                // same.
                Handle("scanMenuItem_Click");
            }
            Assert.Equal(new Size(30, 40), Preview.Size);
            ((TextBox)Field("hj")).Text = "15";
            Handle("scanMenuItem_Click");
            // A width of 15 keeps the 30:40 ratio, so the height becomes 20.
            Assert.Equal(new Size(15, 20), Preview.Size);
            ((TextBox)Field("hj")).Text = "";
            Handle("scaleInButton_Click");
            // Committing writes the new width into the page's BitmapInfo.
            Assert.Equal(15, Boxes("editingColumn")[0].BitmapInfo.Width);
            ((NumericUpDown)Field("numericUpDown1")).Value = 90;

            // A deskew of 90 turns the 15 by 20 page into 20 by 15.
            Assert.Equal(new Size(20, 15), ((Bitmap)Call("rd")).Size);
        }

        [Fact]
        public void UndoDropsTheLastEditAndRebuildsThePreview()
        {
            Edit(Picture());
            Slide("trackBar3", -50, "OpenMenuItem_Click");
            Handle("cmd_Left_Clicked");

            Handle("selectSourceMenuItem_Click");
            // The first undo drops the rotation, so the size is back to 40 by 30 and the halved
            // colour stays.
            Assert.Equal(new Size(40, 30), Preview.Size);
            Assert.Equal(Color.FromArgb(100, 50, 25), Preview.GetPixel(5, 5));
            Handle("selectSourceMenuItem_Click");

            Assert.Equal(Color.FromArgb(200, 100, 50), Preview.GetPixel(5, 5));
            // The second undo drops the brightness, which leaves nothing to undo, so button11 is
            // disabled.
            Assert.False(Enabled("button11"));
        }

        [Fact]
        public void CommittingPaintsTheThumbnailAndApplyingCopiesTheEditsToTheMarkedPictures()
        {
            Edit(Picture(), Picture(), Picture());
            Slide("trackBar3", -50, "OpenMenuItem_Click");
            Handle("scaleInButton_Click");
            // Committing paints the edited picture into the first thumbnail.
            Assert.Equal(Color.FromArgb(100, 50, 25), ((Bitmap)Boxes("editingColumn")[0].PictureBox.BackgroundImage).GetPixel(5, 5));

            Call("OnPictureDoubleClick", Boxes("editingColumn")[1].PictureBox, EventArgs.Empty);
            Slide("trackBar3", -100, "OpenMenuItem_Click");
            Boxes("editingColumn")[2].CheckBox.Checked = true;
            Handle("ApplyToMarked_Click");

            Assert.Equal(Color.FromArgb(200, 100, 50), ((Bitmap)Boxes("editingColumn")[1].PictureBox.BackgroundImage).GetPixel(5, 5));
            // The second picture's own -100 edit was never committed, so its thumbnail keeps the
            // original colour; the marked third picture received that edit and turned black.
            Assert.Equal(Color.FromArgb(0, 0, 0), ((Bitmap)Boxes("editingColumn")[2].PictureBox.BackgroundImage).GetPixel(5, 5));
            Assert.Null(Field("mb"));
        }
    }
}
