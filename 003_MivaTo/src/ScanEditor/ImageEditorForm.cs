/*
 * Runs a modal picture editor that keeps the untouched original as a BMP in a memory stream, a
 * committed working bitmap in 32bpp ARGB, and a list of pending filters that are only previewed.
 * Each tool control found in the action container replaces the pending list and re-renders the
 * preview from the working bitmap. Committing hands the pending filters to the history object and
 * makes the preview the new working bitmap. Undo runs on a background worker behind a wait dialog:
 * it drops the last history entry, rebuilds the working bitmap by replaying the remaining steps
 * over the stored original, then switches back to the UI thread to refresh the view. Crop
 * selections can be saved to and restored from the profile margins in the configuration, which
 * exists only after the Load event.
 */
using System;
using System.Collections.Generic;
using System.ComponentModel;
using System.Drawing;
using System.Drawing.Imaging;
using System.IO;
using System.Threading;
using System.Windows.Forms;
using App.Configuration;
using Colors;
using ImageFilters;
using Localization;
using Messages;
using BelreTo.Controls;
using BelreTo.Forms;
using BelreTo.Utils;
using MivaToMain.Dialogs;
using ColorMode = Colors.ColorMode;

namespace ScanEditor
{
    internal class ImageEditorForm : TwForm
    {
        /// <summary>
        /// Created in FormLoad, not in the constructor, so every handler that reads the profile
        /// margins depends on the form having been loaded first.
        /// </summary>
        private ConfigStore config;
        private BelreTo.Styles.ITwStyle style;
        /// <summary>
        /// Receives each committed batch of filters through bog. When boc returns zero, the code
        /// treats that as nothing left to undo, and boe supplies the steps replayed by undo.
        /// </summary>
        private Filters.ImageFilter history;
        /// <summary>
        /// Holds filters shown in the preview but not yet committed. Most tools clear it and add a
        /// single filter, so moving a slider replaces the previous preview rather than stacking on
        /// it.
        /// </summary>
        private List<ImageFilter> pendingFilters;
        private TwTrackBar adjustmentTrackBar1;
        private TwTrackBar adjustmentTrackBar2;
        private TwTrackBar adjustmentTrackBar3;
        private MivaToMain.Editor.Controls.DeskewControl deskewControl;
        private TwComboBox filterComboBox;
        private TwTrackBar filterTrackBar;
        private MivaToMain.Editor.Controls.ColorsControl colorsControl;
        private MivaToMain.Editor.Controls.RotateControl rotateControl;
        private MivaToMain.Editor.Controls.ResizeControl resizeControl;
        private MivaToMain.Editor.Controls.CensorControl censorControl;
        private MivaToMain.Editor.Controls.CropControl cropControl;
        /// <summary>
        /// Holds the original picture as a BMP written once by the constructor; undo always
        /// rebuilds from it.
        /// </summary>
        private MemoryStream imageStream;
        /// <summary>
        /// Holds the last committed state; while it is still null, GetWorkingImage decodes the
        /// stored original instead.
        /// </summary>
        private Image workingImage;
        private IContainer components;
        private TableLayoutPanel tblMain;
        private TwImageView imageView;
        private Panel pnlOptions;
        private Label lblTitle;
        private TwCheckBox chkFitToPage;
        private TwButton btnCancel;
        private TwButton btnUndo;
        private TwButton btnDone;
        private TwTrackBar trkLevel;
        private PictureBox picZoomIn;
        private PictureBox picZoomOut;
        private TwLanguageComponent languageComponent;
        private MivaToMain.Editor.Controls.ActionContainer actionContainer;

        /// <summary>
        /// Edits a copy of the picture: it is kept in a stream, shown, and the tools are joined to
        /// their steps.
        /// </summary>
        internal ImageEditorForm(Image image)
        {
            InitializeComponent();
            history = new Filters.ImageFilter();
            pendingFilters = new List<ImageFilter>();
            imageStream = new MemoryStream();
            // The stream must be filled before GetWorkingImage runs, because with no working
            // bitmap yet the preview is decoded from it.
            StoreImage(image);
            // BindToolControls looks up the tool controls that the wiring below dereferences, so
            // it has to run first.
            BindToolControls();
            imageView.PreviewImage = GetWorkingImage();
            resizeControl.DisplaySize(imageView.PreviewImage.Size);
            cropControl.CropEnabled = UpdateCropSelection;
            cropControl.Controls[StringTable.dnq(15806)].Click += CropSelection;
            cropControl.Controls[StringTable.dnq(34006)].Click += StoreSelection;
            cropControl.Controls[StringTable.dnq(15830)].Click += RestoreSelection;
            rotateControl.RotationChanged = ApplyRotation;
            resizeControl.ImageSizeChanged = ApplyResize;
            deskewControl.ValueChangedAction = ScaleValueChanged;
            colorsControl.ColorChanged = FilterSettingsChanged;
            censorControl.CensorEnabled = SetCensorMode;
            imageView.OnCropPerformed += CropPerformed;
            imageView.OnBrushApplied += CensorBrushApplied;
            chkFitToPage.CheckedChanged += FitToPageChanged;
            // Starts from the checkbox value, which the designer sets to true.
            imageView.FitToPanel = chkFitToPage.Value;
            // Undo becomes available only after the first commit.
            btnUndo.Enabled = false;
        }

        /// <summary>
        /// Rewinds the stream before decoding, since the earlier Save left the position at its end;
        /// each call returns a new Image decoded from the same bytes.
        /// </summary>
        private Image GetStoredImage()
        {
            imageStream.Position = 0;
            return Image.FromStream(imageStream);
        }

        private void StoreImage(Image image)
        {
            image.Save(imageStream, ImageFormat.Bmp);
        }

        /// <summary>
        /// Returns the committed bitmap, or before any commit a 32bpp ARGB conversion of the stored
        /// original. That fallback is not cached, so until a commit each call decodes again.
        /// </summary>
        private Bitmap GetWorkingImage()
        {
            var preview = (Bitmap)workingImage;

            if (preview == null)
                preview = (Bitmap)TwUtil.Indexed2Image(GetStoredImage(), PixelFormat.Format32bppArgb);

            return preview;
        }

        /// <summary>
        /// Normalises every committed bitmap to 32bpp ARGB so filters always receive the same pixel
        /// format.
        /// </summary>
        private void SetWorkingImage(Bitmap image)
        {
            workingImage = TwUtil.Indexed2Image(image, PixelFormat.Format32bppArgb);
        }

        /// <summary>
        /// Saves the current selection as the four profile margins and writes the configuration.
        /// For a selection at X=10, Y=20 with size 100 by 200 it stores 10, 20, 110 and 220, with
        /// any fractions dropped by the int casts.
        /// </summary>
        private void StoreSelection(object sender, EventArgs e)
        {
            var selection = imageView.GetSelection();

            config.Profile.marginTop = (int)selection.X;
            config.Profile.marginLeft = (int)selection.Y;
            config.Profile.marginRight = (int)(selection.X + selection.Width);
            config.Profile.marginBottom = (int)(selection.Y + selection.Height);
            config.Save();
        }

        /// <summary>
        /// Rebuilds the rectangle from the stored margins, so the 10, 20, 110, 220 example gives
        /// back X=10, Y=20, width 100, height 200.
        /// </summary>
        private void RestoreSelection(object sender, EventArgs e)
        {
            var rf = new RectangleF((float)config.Profile.marginTop,
                                    (float)config.Profile.marginLeft,
                                    (float)(config.Profile.marginRight - config.Profile.marginTop),
                                    (float)(config.Profile.marginBottom - config.Profile.marginLeft));

            imageView.SetSelection(rf);
        }

        private void CropSelection(object sender, EventArgs e)
        {
            imageView.PerformCrop();
        }

        /// <summary>
        /// Called by the crop control when the crop tool is turned on or off. An existing selection
        /// is kept; otherwise the stored margins seed it.
        /// </summary>
        private void UpdateCropSelection(bool cropToolActive)
        {
            if (!cropToolActive)
            {
                /* Cancel the selection if user has switched to a non-crop tool */
                imageView.SetSelection(Rectangle.Empty);
                return;
            }

            if (imageView.GetSelection() != Rectangle.Empty)
                return;

            var crop = new RectangleF((float)config.Profile.marginTop, (float)config.Profile.marginLeft, (float)(config.Profile.marginRight - config.Profile.marginTop), (float)(config.Profile.marginBottom - config.Profile.marginLeft));

            // All-zero margins give a rectangle equal to RectangleF.Empty, so a fixed 100 by 120
            // box at (100, 100) is offered instead.
            if (crop == RectangleF.Empty)
                crop = new RectangleF(100f, 100f, 100f, 120f);

            imageView.SetSelection(crop);
        }

        /// <summary>
        /// Turning the brush on clears pending filters so only new strokes are collected. Turning
        /// it off disables the apply button but leaves collected strokes in the list until they are
        /// cancelled or replaced.
        /// </summary>
        private void SetCensorMode(bool enabled)
        {
            imageView.UseCensorTool = enabled;

            if (enabled)
            {
                pendingFilters.Clear();
                imageView.SetCursor(Cursors.Cross);
            }
            else
            {
                imageView.SetCursor(Cursors.Default);
                censorControl.SetApplyEnabled(false);
            }
        }

        /// <summary>
        /// Unlike the other tools it does not call ApplyPendingFilters, so the list simply grows by
        /// one mask per stroke until the apply button commits it.
        /// </summary>
        private void CensorBrushApplied(object sender, TALBEVANBrushEventArgs e)
        {
            censorControl.SetApplyEnabled(true);
            pendingFilters.Add(new RectangleMaskFilter(e.Path));
        }

        /// <summary>
        /// The new size is only previewed; it reaches the working bitmap when the apply button
        /// commits it.
        /// </summary>
        private void ApplyResize(Size newSize)
        {
            pendingFilters.Clear();
            pendingFilters.Add(new ResizeFilter(newSize));
            ApplyPendingFilters();
            resizeControl.DisplaySize(newSize);
        }

        /// <summary>
        /// Rotation is committed at once, so each click becomes its own history entry and can be
        /// undone separately.
        /// </summary>
        private void ApplyRotation(bool clockwise)
        {
            pendingFilters.Clear();
            pendingFilters.Add(new RotateFilter(clockwise));
            ApplyPendingFilters();
            CommitPendingFilters();
        }

        /// <summary>
        /// Rebuilds the preview from the combo box index and the track bar value together,
        /// whichever of them changed.
        /// </summary>
        private void FilterSettingsChanged(object sender, EventArgs e)
        {
            pendingFilters.Clear();
            pendingFilters.Add(new TextOverlayFilter(filterComboBox.SelectedIndex, filterTrackBar.Value));
            ApplyPendingFilters();
        }

        /// <summary>
        /// The sender is cast to TwNumInputBoxNew, so this handler only works when raised by such a
        /// control.
        /// </summary>
        private void ScaleValueChanged(object sender, EventArgs e)
        {
            pendingFilters.Clear();
            pendingFilters.Add(new ScaleFilter(((TwNumInputBoxNew)sender).Value));
            ApplyPendingFilters();
        }

        /// <summary>
        /// Builds one filter from all three adjustment track bars, so the preview reflects their
        /// combined values.
        /// </summary>
        private void AdjustmentMouseUp(object sender, MouseEventArgs e)
        {
            pendingFilters.Clear();
            pendingFilters.Add(new AdjustmentFilter(adjustmentTrackBar1.Value, adjustmentTrackBar2.Value, adjustmentTrackBar3.Value));
            ApplyPendingFilters();
        }

        /// <summary>
        /// Looks controls up by name keys from StringTable. The as casts leave a field null when
        /// the control found has another type.
        /// </summary>
        private void BindToolControls()
        {
            HookActionButtons();
            // Cancelling through the container's bol event discards the pending preview the same
            // way the per-tool cancel buttons do.
            actionContainer.bol += CancelPendingFilters;

            adjustmentTrackBar1 = actionContainer.Controls[StringTable.dnq(15900)].Controls[StringTable.dnq(15940)] as TwTrackBar;
            adjustmentTrackBar2 = actionContainer.Controls[StringTable.dnq(15900)].Controls[StringTable.dnq(15968)] as TwTrackBar;
            adjustmentTrackBar3 = actionContainer.Controls[StringTable.dnq(15900)].Controls[StringTable.dnq(15992)] as TwTrackBar;
            deskewControl = actionContainer.Controls[StringTable.dnq(16020)] as MivaToMain.Editor.Controls.DeskewControl;
            filterComboBox = actionContainer.Controls[StringTable.dnq(16050)].Controls[StringTable.dnq(16080)] as TwComboBox;
            filterTrackBar = actionContainer.Controls[StringTable.dnq(16050)].Controls[StringTable.dnq(16106)] as TwTrackBar;
            colorsControl = actionContainer.Controls[StringTable.dnq(16050)] as MivaToMain.Editor.Controls.ColorsControl;
            rotateControl = actionContainer.Controls[StringTable.dnq(16134)] as MivaToMain.Editor.Controls.RotateControl;
            resizeControl = actionContainer.Controls[StringTable.dnq(16164)] as MivaToMain.Editor.Controls.ResizeControl;
            censorControl = actionContainer.Controls[StringTable.dnq(16194)] as MivaToMain.Editor.Controls.CensorControl;
            cropControl = actionContainer.Controls[StringTable.dnq(16224)] as MivaToMain.Editor.Controls.CropControl;
        }

        /// <summary>
        /// Every BasicActionControl in the container is expected to hold the options child; its
        /// apply and cancel buttons are wired only when present.
        /// </summary>
        private void HookActionButtons()
        {
            foreach (Control control in actionContainer.Controls)
            {
                if (!(control is MivaToMain.Editor.Controls.BasicActionControl))
                    continue;

                var options = control.Controls[StringTable.dnq(16250)];

                if (options.Controls.ContainsKey(StringTable.dnq(16276)))
                    options.Controls[StringTable.dnq(16276)].Click += ApplyButtonClick;

                if (options.Controls.ContainsKey(StringTable.dnq(16302)))
                    options.Controls[StringTable.dnq(16302)].Click += CancelPendingFilters;
            }
        }

        /// <summary>
        /// Restarts from the committed bitmap and applies the pending filters in list order, each
        /// one taking the previous result. After a rotation or crop, the resize control is given
        /// the new dimensions.
        /// </summary>
        private void ApplyPendingFilters()
        {
            imageView.PreviewImage = GetWorkingImage();

            foreach (var filter in pendingFilters)
            {
                imageView.PreviewImage = filter.Apply((Bitmap)imageView.PreviewImage);

                if (filter is RotateFilter || filter is CropFilter)
                    resizeControl.DisplaySize(imageView.PreviewImage.Size);
            }
        }

        /// <summary>
        /// Restores the preview only when something was pending, then forces a garbage collection,
        /// as commit and closing also do.
        /// </summary>
        private void CancelPendingFilters(object sender, EventArgs e)
        {
            if (pendingFilters.Count > 0)
            {
                imageView.PreviewImage = GetWorkingImage();
                pendingFilters.Clear();
            }

            GC.Collect();
        }

        private void ApplyButtonClick(object sender, EventArgs e)
        {
            CommitPendingFilters();
        }

        /// <summary>
        /// Order matters here: the history receives the list before it is cleared, and the preview
        /// becomes the working bitmap only after its filters have been applied.
        /// </summary>
        private void CommitPendingFilters()
        {
            history.bog(pendingFilters);
            SetWorkingImage((Bitmap)imageView.PreviewImage);
            pendingFilters.Clear();
            btnUndo.Enabled = true;
            GC.Collect();
        }

        /// <summary>
        /// A crop from the image view is committed at once, like rotation, and ApplyPendingFilters
        /// updates the resize control to the cropped size.
        /// </summary>
        private void CropPerformed(object sender, TALBEVANCropEventArgs e)
        {
            pendingFilters.Clear();
            pendingFilters.Add(new CropFilter(e.Data));
            ApplyPendingFilters();
            CommitPendingFilters();
        }

        /// <summary>
        /// Draws a one-pixel light gray frame; subtracting one keeps the right and bottom edges
        /// inside the control.
        /// </summary>
        private void DrawControlBorder(object sender, PaintEventArgs e)
        {
            var control = (Control)sender;

            e.Graphics.DrawRectangle(new Pen(Brushes.LightGray), 0, 0, control.Size.Width - 1, control.Size.Height - 1);
        }

        /// <summary>
        /// Maps the detected color mode to combo indexes 0, 1 and 2; any other mode leaves the
        /// selection unchanged.
        /// </summary>
        private void SelectFilterForPixelFormat(PixelFormat format)
        {
            switch (ImageHelpers.ClassifyPixelFormat(format))
            {
                case ColorMode.Color:
                    filterComboBox.SelectedIndex = 0;
                    break;
                case ColorMode.Grayscale:
                    filterComboBox.SelectedIndex = 1;
                    break;
                case ColorMode.BlackWhite:
                    filterComboBox.SelectedIndex = 2;
                    break;
            }
        }

        private void FitToPageChanged(object sender, EventArgs e)
        {
            imageView.FitToPanel = chkFitToPage.Value;
            imageView.PerformLayout();
            PositionZoomControls();
        }

        /// <summary>
        /// Returns the committed bitmap, so previewed but uncommitted filters are not included.
        /// </summary>
        internal Image GetPreviewImage()
        {
            return this.GetWorkingImage();
        }

        internal Filters.ImageFilter GetHistory()
        {
            return this.history;
        }

        /// <summary>
        /// The wait dialog is shown modally, so the form stays blocked until CompleteProcessing or
        /// the error handler closes it.
        /// </summary>
        private void UndoClick(object sender, EventArgs e)
        {
            var context = new ProcessingContext();
            context.owner = this;

            if (history.boc() == 0)
                return;

            context.mainForm = this;
            context.waitDialog = new WaitDialog();
            context.waitDialog.ProgressStyle = ProgressBarStyle.Marquee;
            context.waitDialog.SetMessage(ResourceStrings.LocalizedText30830);
            context.waitDialog.SetMaximum(1);

            var backgroundWorker = new BackgroundWorker();
            backgroundWorker.DoWork += context.ProcessImages;
            // Only a failed run closes the dialog here; on success CompleteProcessing closes it
            // after refreshing the view.
            backgroundWorker.RunWorkerCompleted += (s, args) => { if (args.Error != null) context.waitDialog.Close(); };
            backgroundWorker.RunWorkerAsync();

            context.waitDialog.StartPosition = FormStartPosition.CenterParent;
            context.waitDialog.ShowDialog(context.mainForm);
        }

        private void CancelClick(object sender, EventArgs e)
        {
            // Sets DialogResult so the caller of ShowDialog can read it after the form closes.
            base.DialogResult = DialogResult.Cancel;
            this.Close();
        }

        private void DoneClick(object sender, EventArgs e)
        {
            base.DialogResult = DialogResult.OK;
            this.Close();
        }

        private void picZoomIn_MouseEnter(object sender, EventArgs e)
        {
            this.picZoomIn.BackgroundImage = global::MivaToMain.Properties.Resources.ZoomInHover;
        }

        private void picZoomIn_MouseLeave(object sender, EventArgs e)
        {
            this.picZoomIn.BackgroundImage = global::MivaToMain.Properties.Resources.ZoomIn;
        }

        private void picZoomOut_MouseEnter(object sender, EventArgs e)
        {
            this.picZoomOut.BackgroundImage = global::MivaToMain.Properties.Resources.ZoomOutHover;
        }

        private void picZoomOut_MouseLeave(object sender, EventArgs e)
        {
            this.picZoomOut.BackgroundImage = global::MivaToMain.Properties.Resources.ZoomOut;
        }

        private void picZoomIn_Click(object sender, EventArgs e)
        {
            this.imageView.ZoomIn();
            this.PositionZoomControls();
        }

        private void picZoomOut_Click(object sender, EventArgs e)
        {
            this.imageView.ZoomOut();
            this.PositionZoomControls();
        }

        /// <summary>
        /// Hides the zoom icons while fit-to-page is on and centres the pair over the image view.
        /// With a view 548 wide and icons 60 wide, xOffset is 274 - 120 = 154, so zoom in sits at
        /// x=214 and zoom out at x=274, the view's centre.
        /// </summary>
        private void PositionZoomControls()
        {
            if (this.chkFitToPage.Value)
            {
                this.picZoomIn.Visible = false;
                this.picZoomOut.Visible = false;
            }
            else
            {
                this.picZoomIn.Visible = true;
                this.picZoomOut.Visible = true;
            }

            var xOffset = (this.imageView.Width / 2) - ((4 * this.picZoomOut.Width) / 2);
            var yCoord = TwUtil.GetDPIScaledValue(33);

            this.picZoomIn.Location = new Point(xOffset + this.picZoomOut.Width, yCoord);
            this.picZoomOut.Location = new Point(xOffset + (this.picZoomOut.Width * 2), yCoord);

            // The icons are children of the form itself, not of the image view, so they are
            // brought to the front to stay visible above it.
            this.picZoomIn.BringToFront();
            this.picZoomOut.BringToFront();
        }

        private void FormLoad(object sender, EventArgs e)
        {
            config = ConfigStore.Create();
            PositionZoomControls();
        }

        private void FormResize(object sender, EventArgs e)
        {
            PositionZoomControls();
        }

        private void FormSizeChanged(object sender, EventArgs e)
        {
            PositionZoomControls();
        }

        private void FormClosingHandler(object sender, FormClosingEventArgs e)
        {
            GC.Collect();
        }

        private void FormKeyDown(object sender, KeyEventArgs e)
        {
            e.Handled = false;

            // Ctrl+Z goes through the undo button, so it follows the same path as a click.
            if (e.Control && e.KeyCode == Keys.Z)
                btnUndo.PerformClick();
        }

        protected override void Dispose(bool disposing)
        {
            if (disposing && components != null)
            {
                components.Dispose();
            }

            base.Dispose(disposing);
        }

        /// <summary>
        /// Builds the designer layout: a table whose left column holds the image view and whose
        /// right column is a fixed 300-pixel options panel. The zoom icons are added to the form
        /// itself, and fit-to-page starts checked, so the positioning run by FormLoad hides them.
        /// </summary>
        private void InitializeComponent()
        {
            this.components = new Container();
            var componentResourceManager = new ComponentResourceManager(typeof(ImageEditorForm));
            this.tblMain = new TableLayoutPanel();
            this.imageView = new TwImageView();
            this.pnlOptions = new Panel();
            this.actionContainer = new MivaToMain.Editor.Controls.ActionContainer();
            this.btnDone = new TwButton();
            this.btnCancel = new TwButton();
            this.btnUndo = new TwButton();
            this.chkFitToPage = new TwCheckBox();
            this.lblTitle = new Label();
            this.picZoomOut = new PictureBox();
            this.picZoomIn = new PictureBox();
            this.trkLevel = new TwTrackBar();
            this.languageComponent = new TwLanguageComponent(this.components);
            this.ContainterForm.SuspendLayout();
            this.tblMain.SuspendLayout();
            this.pnlOptions.SuspendLayout();
            ((ISupportInitialize)(this.picZoomOut)).BeginInit();
            ((ISupportInitialize)(this.picZoomIn)).BeginInit();
            this.SuspendLayout();
            this.ContainterForm.Controls.Add(this.tblMain);
            this.ContainterForm.Size = new Size(848, 641);
            this.tblMain.BackColor = SystemColors.ActiveBorder;
            this.tblMain.ColumnCount = 2;
            this.tblMain.ColumnStyles.Add(new ColumnStyle(SizeType.Percent, 100F));
            this.tblMain.ColumnStyles.Add(new ColumnStyle(SizeType.Absolute, 300F));
            this.tblMain.Controls.Add(this.imageView, 0, 0);
            this.tblMain.Controls.Add(this.pnlOptions, 1, 0);
            this.tblMain.Dock = DockStyle.Fill;
            this.tblMain.Location = new Point(0, 0);
            this.tblMain.Margin = new Padding(0);
            this.tblMain.Name = StringTable.dnq(16330);
            this.tblMain.RowCount = 1;
            this.tblMain.RowStyles.Add(new RowStyle(SizeType.Percent, 100F));
            this.tblMain.Size = new Size(848, 641);
            this.tblMain.TabIndex = 1;
            this.imageView.AutoScroll = true;
            this.imageView.BackColor = SystemColors.AppWorkspace;
            this.imageView.BackgroundImageLayout = ImageLayout.Center;
            this.imageView.Dock = DockStyle.Fill;
            this.imageView.FitToPanel = false;
            this.imageView.Location = new Point(0, 0);
            this.imageView.Margin = new Padding(0);
            this.imageView.Name = StringTable.dnq(16368);
            this.imageView.PreviewImage = (Image)componentResourceManager.GetObject(StringTable.dnq(16408));
            this.imageView.SelectionRectangle = (RectangleF)componentResourceManager.GetObject(StringTable.dnq(16474));
            this.imageView.Size = new Size(548, 641);
            this.imageView.TabIndex = 0;
            this.imageView.UseCensorTool = false;
            this.pnlOptions.BackColor = SystemColors.ButtonFace;
            this.pnlOptions.Controls.Add(this.actionContainer);
            this.pnlOptions.Controls.Add(this.btnDone);
            this.pnlOptions.Controls.Add(this.btnCancel);
            this.pnlOptions.Controls.Add(this.btnUndo);
            this.pnlOptions.Controls.Add(this.chkFitToPage);
            this.pnlOptions.Controls.Add(this.lblTitle);
            this.pnlOptions.Dock = DockStyle.Fill;
            this.pnlOptions.Location = new Point(548, 0);
            this.pnlOptions.Margin = new Padding(0);
            this.pnlOptions.Name = StringTable.dnq(16552);
            this.pnlOptions.Size = new Size(300, 641);
            this.pnlOptions.TabIndex = 1;
            this.actionContainer.Location = new Point(8, 42);
            this.actionContainer.Name = StringTable.dnq(16568);
            this.actionContainer.Size = new Size(289, 470);
            this.actionContainer.TabIndex = 30;
            this.btnDone.Anchor = AnchorStyles.Bottom | AnchorStyles.Left;
            this.btnDone.BackColor = Color.FromArgb(0, 120, 215);
            this.btnDone.ConfirmButtonStyle = true;
            this.btnDone.FlatAppearance.BorderColor = Color.FromArgb(0, 120, 215);
            this.btnDone.FlatAppearance.BorderSize = 0;
            this.btnDone.FlatAppearance.MouseOverBackColor = Color.FromArgb(0, 120, 215);
            this.btnDone.FlatStyle = FlatStyle.Flat;
            this.btnDone.Font = new Font(StringTable.dnq(15126), 9F);
            this.btnDone.ForeColor = Color.White;
            this.btnDone.Location = new Point(17, 598);
            this.btnDone.Name = StringTable.dnq(16602);
            this.btnDone.Size = new Size(270, 32);
            this.btnDone.TabIndex = 24;
            this.btnDone.Text = StringTable.dnq(16628);
            this.btnDone.UseVisualStyleBackColor = false;
            this.btnDone.Click += DoneClick;
            this.btnCancel.Anchor = AnchorStyles.Bottom | AnchorStyles.Left;
            this.btnCancel.BackColor = Color.Silver;
            this.btnCancel.ConfirmButtonStyle = false;
            this.btnCancel.FlatAppearance.BorderColor = Color.Silver;
            this.btnCancel.FlatAppearance.BorderSize = 0;
            this.btnCancel.FlatAppearance.MouseOverBackColor = Color.Silver;
            this.btnCancel.FlatStyle = FlatStyle.Flat;
            this.btnCancel.Font = new Font(StringTable.dnq(15126), 9F);
            this.btnCancel.ForeColor = Color.Black;
            this.btnCancel.Location = new Point(157, 558);
            this.btnCancel.Name = StringTable.dnq(16642);
            this.btnCancel.Size = new Size(130, 32);
            this.btnCancel.TabIndex = 23;
            this.btnCancel.Text = StringTable.dnq(16672);
            this.btnCancel.UseVisualStyleBackColor = true;
            this.btnCancel.Click += CancelClick;
            this.btnUndo.Anchor = AnchorStyles.Bottom | AnchorStyles.Left;
            this.btnUndo.BackColor = Color.Silver;
            this.btnUndo.ConfirmButtonStyle = false;
            this.btnUndo.FlatAppearance.BorderColor = Color.Silver;
            this.btnUndo.FlatAppearance.BorderSize = 0;
            this.btnUndo.FlatAppearance.MouseOverBackColor = Color.Silver;
            this.btnUndo.FlatStyle = FlatStyle.Flat;
            this.btnUndo.Font = new Font(StringTable.dnq(15126), 9F);
            this.btnUndo.ForeColor = Color.Black;
            this.btnUndo.Location = new Point(17, 558);
            this.btnUndo.Name = StringTable.dnq(16690);
            this.btnUndo.Size = new Size(130, 32);
            this.btnUndo.TabIndex = 22;
            this.btnUndo.Text = StringTable.dnq(16714);
            this.btnUndo.UseVisualStyleBackColor = true;
            this.btnUndo.Click += UndoClick;
            this.chkFitToPage.Anchor = AnchorStyles.Bottom | AnchorStyles.Left;
            this.chkFitToPage.BackColor = SystemColors.ButtonFace;
            this.chkFitToPage.Font = new Font(StringTable.dnq(15126), 9F);
            this.chkFitToPage.Location = new Point(17, 515);
            this.chkFitToPage.Name = StringTable.dnq(16726);
            this.chkFitToPage.Size = new Size(101, 32);
            this.chkFitToPage.TabIndex = 10;
            this.chkFitToPage.Text = StringTable.dnq(15644);
            this.chkFitToPage.Value = true;
            this.lblTitle.AutoSize = true;
            this.lblTitle.Font = new Font(StringTable.dnq(15126), 9.75F, FontStyle.Bold, GraphicsUnit.Point, ((byte)(238)));
            this.lblTitle.Location = new Point(14, 19);
            this.lblTitle.Name = StringTable.dnq(15174);
            this.lblTitle.Size = new Size(86, 17);
            this.lblTitle.TabIndex = 0;
            this.lblTitle.Text = StringTable.dnq(16754);
            this.picZoomOut.BackColor = Color.White;
            this.picZoomOut.BackgroundImage = global::MivaToMain.Properties.Resources.ZoomOut;
            this.picZoomOut.BackgroundImageLayout = ImageLayout.Stretch;
            this.picZoomOut.Location = new Point(360, 658);
            this.picZoomOut.Name = StringTable.dnq(16780);
            this.picZoomOut.Size = new Size(60, 42);
            this.picZoomOut.TabIndex = 1;
            this.picZoomOut.TabStop = false;
            this.picZoomOut.Click += picZoomOut_Click;
            this.picZoomOut.MouseEnter += picZoomOut_MouseEnter;
            this.picZoomOut.MouseLeave += picZoomOut_MouseLeave;
            this.picZoomIn.BackColor = Color.White;
            this.picZoomIn.BackgroundImage = global::MivaToMain.Properties.Resources.ZoomIn;
            this.picZoomIn.BackgroundImageLayout = ImageLayout.Stretch;
            this.picZoomIn.Location = new Point(291, 658);
            this.picZoomIn.Name = StringTable.dnq(16810);
            this.picZoomIn.Size = new Size(60, 42);
            this.picZoomIn.TabIndex = 0;
            this.picZoomIn.TabStop = false;
            this.picZoomIn.Click += picZoomIn_Click;
            this.picZoomIn.MouseEnter += picZoomIn_MouseEnter;
            this.picZoomIn.MouseLeave += picZoomIn_MouseLeave;
            this.trkLevel.Location = new Point(21, 118);
            this.trkLevel.MaxValue = 128;
            this.trkLevel.MinValue = -128;
            this.trkLevel.Name = StringTable.dnq(16838);
            this.trkLevel.Size = new Size(221, 32);
            this.trkLevel.TabIndex = 4;
            this.trkLevel.Value = 0;
            this.languageComponent.RegistryId = TwLanguage.RegistryLanguageProductId.Utilize;
            this.languageComponent.TranslationStringsTypes = null;
            this.AutoScaleDimensions = new SizeF(6F, 13F);
            this.AutoScaleMode = AutoScaleMode.Font;
            this.ClientSize = new Size(850, 675);
            this.Controls.Add(this.picZoomOut);
            this.Controls.Add(this.picZoomIn);
            this.LanguageComponent = this.languageComponent;
            this.MaximizeBox = true;
            this.MinimizeBox = true;
            this.Name = StringTable.dnq(16868);
            this.ShowIcon = false;
            this.Text = StringTable.dnq(16894);
            this.FormClosing += FormClosingHandler;
            this.Load += FormLoad;
            this.SizeChanged += FormSizeChanged;
            this.KeyDown += FormKeyDown;
            this.Resize += FormResize;
            this.Controls.SetChildIndex(this.picZoomIn, 0);
            this.Controls.SetChildIndex(this.picZoomOut, 0);
            this.Controls.SetChildIndex(this.ContainterForm, 0);
            this.ContainterForm.ResumeLayout(false);
            this.tblMain.ResumeLayout(false);
            this.pnlOptions.ResumeLayout(false);
            this.pnlOptions.PerformLayout();
            ((ISupportInitialize)(this.picZoomOut)).EndInit();
            ((ISupportInitialize)(this.picZoomIn)).EndInit();
            this.ResumeLayout(false);
        }

        /// <summary>
        /// Carries the form, its wait dialog and the owning editor between the UI thread and the
        /// background worker that performs undo.
        /// </summary>
        private sealed class ProcessingContext
        {
            public Form mainForm;
            public WaitDialog waitDialog;
            public ImageEditorForm owner;

            internal void ProcessImages(object sender, DoWorkEventArgs e)
            {
                Thread.Sleep(150);
                // Removes the most recent entry before the rest are replayed, which is what makes
                // this an undo.
                owner.history.boe().Pop();

                var steps = owner.history.boe().ToArray();
                // The order returned by ToArray is reversed before replay.
                Array.Reverse(steps);
                // Reloads the stored original as the starting bitmap, so the replay does not build
                // on the state being undone.
                owner.SetWorkingImage((Bitmap)owner.GetStoredImage());

                foreach (ImageFilter filter in steps)
                {
                    // Each step takes the current working bitmap, and its result becomes the next
                    // working bitmap, normalised to 32bpp ARGB.
                    owner.SetWorkingImage((Bitmap)filter.Apply(owner.GetWorkingImage()));
                }

                // The view, resize control and undo button belong to the UI thread, so the rest is
                // marshalled back through Invoke.
                mainForm.Invoke(new Action(CompleteProcessing));
            }

            internal void CompleteProcessing()
            {
                owner.imageView.PreviewImage = owner.GetWorkingImage();
                owner.pendingFilters.Clear();
                owner.resizeControl.DisplaySize(owner.GetWorkingImage().Size);

                // Undo is disabled once the history reports no entries left.
                if (owner.history.boc() == 0)
                    owner.btnUndo.Enabled = false;

                waitDialog.Close();
            }
        }
    }
}
