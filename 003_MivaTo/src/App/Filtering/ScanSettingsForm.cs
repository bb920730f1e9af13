/*
 * Keeps one set of scan options in a static field shared by every instance of this settings
 * dialog, and moves it between the dialog's controls, a caller's ScanOptions object and the stored
 * configuration profile. Each new dialog either seeds the shared options from its control defaults
 * or, if they already exist, loads them into its controls. OK writes the controls back, and Cancel
 * leaves the shared options unchanged. LoadFromProfile and SaveToProfile read and write the
 * profile only in batch mode, and CopySettingsTo hands the current values to a caller. Because
 * LoadFromProfile replaces the shared object, calling it before a dialog opens decides what that
 * dialog shows.
 */
using System;
using System.Collections.Generic;
using System.ComponentModel;
using System.Drawing;
using System.Runtime.CompilerServices;
using System.Windows.Forms;
using a;
using App.Configuration;
using q;
using BelreTo.Controls;
using BelreTo.Forms;
using BelreTo.Styles;
using TwLanguage;

namespace App.Filtering
{
	internal class ScanSettingsForm : TwForm
	{
		/// <summary>
		/// Shared by all dialogs and static callers. It stays null until the first dialog is built
		/// or LoadFromProfile runs, and every later reader depends on that.
		/// </summary>
		private static ScanOptions options;

		private IContainer components;

		private TwPageView pageView;

		private TwTrackBar thresholdTrackBar;

		private System.Windows.Forms.Label thresholdLabel;

		private TwRadioButton flatbedRadioButton;

		private System.Windows.Forms.Label imageHeaderLabel;

		private TwRadioButton feederRadioButton;

		private System.Windows.Forms.Label brightnessLabel;

		private System.Windows.Forms.Label sourceHeaderLabel;

		private System.Windows.Forms.Label optionsHeaderLabel;

		private TwCheckBox autoRotateCheckBox;

		private System.Windows.Forms.Label contrastLabel;

		private TwCheckBox invertCheckBox;

		private TwCheckBox ignoreBlankPagesCheckBox;

		private TwCheckBox duplexCheckBox;

		private TwTrackBar contrastTrackBar;

		private TwCheckBox deskewCheckBox;

		private TwTrackBar brightnessTrackBar;

		private TwCheckBox autoCropCheckBox;

		private System.Windows.Forms.Label jpegQualityLabel;

		private TwTrackBar jpegQualityTrackBar;

		private TwButton cancelButton;

		private TwButton okButton;

		private TwLanguageComponent languageComponent;

		/// <summary>The scan options of the session, with the controls of the colour mode chosen for the scan.</summary>
		[MethodImpl(MethodImplOptions.NoInlining)]
		internal ScanSettingsForm(string colorMode)
		{
			// Must run first, because ApplyColorMode reads and sets the controls it creates.
			this.InitializeComponent();
			this.ApplyColorMode(colorMode);
		}

		[MethodImpl(MethodImplOptions.NoInlining)]
		private void ApplyColorMode(string colorMode)
		{
			// A null mode, or one equal to that table string, shows only the threshold slider and
			// label. Any other mode shows brightness and contrast instead. The sets overlap on
			// screen (threshold slider at 38,193, contrast slider at 39,192), and the visibility
			// flags are complementary, so only one set is visible.
			bool colorImage = colorMode != null && !colorMode.Equals(StringTable.dnq(10026));
			this.brightnessLabel.Visible = colorImage;
			this.contrastLabel.Visible = colorImage;
			this.thresholdLabel.Visible = !colorImage;
			this.brightnessTrackBar.Visible = colorImage;
			this.contrastTrackBar.Visible = colorImage;
			this.thresholdTrackBar.Visible = !colorImage;
			// Runs after the visibility change. Hidden sliders still receive the shared values, so
			// switching modes later keeps them in step.
			this.SyncOptions();
		}

		[MethodImpl(MethodImplOptions.NoInlining)]
		private void SyncOptions()
		{
			// First dialog of the session: the shared options are built from the designer
			// defaults. For example, JPEG quality is 85, brightness and contrast are 0, threshold
			// is 128, every box is unchecked and the feeder is off, so flatbed is chosen.
			if (ScanSettingsForm.options == null)
			{
				ScanSettingsForm.options = new ScanOptions();
				ScanSettingsForm.options.JpegQuality = this.jpegQualityTrackBar.Value;
				ScanSettingsForm.options.Brightness = this.brightnessTrackBar.Value;
				ScanSettingsForm.options.Contrast = this.contrastTrackBar.Value;
				ScanSettingsForm.options.SetThreshold(this.thresholdTrackBar.Value);
				ScanSettingsForm.options.IgnoreBlankPages = this.ignoreBlankPagesCheckBox.Value;
				ScanSettingsForm.options.AutoCrop = this.autoCropCheckBox.Value;
				ScanSettingsForm.options.InvertImage = this.invertCheckBox.Value;
				ScanSettingsForm.options.SetAutoRotate(this.autoRotateCheckBox.Value);
				ScanSettingsForm.options.Deskew = this.deskewCheckBox.Value;
				ScanSettingsForm.options.Duplex = this.duplexCheckBox.Value;
				ScanSettingsForm.options.SetUseFeeder(this.feederRadioButton.Checked);
				return;
			}
			// Otherwise the shared values are pushed into the controls, overwriting the designer
			// defaults.
			this.jpegQualityTrackBar.Value = ScanSettingsForm.options.JpegQuality;
			this.brightnessTrackBar.Value = (int)ScanSettingsForm.options.Brightness;
			this.contrastTrackBar.Value = (int)ScanSettingsForm.options.Contrast;
			this.thresholdTrackBar.Value = (int)ScanSettingsForm.options.GetThreshold();
			this.ignoreBlankPagesCheckBox.Value = ScanSettingsForm.options.IgnoreBlankPages;
			this.autoCropCheckBox.Value = ScanSettingsForm.options.AutoCrop;
			this.invertCheckBox.Value = ScanSettingsForm.options.InvertImage;
			this.autoRotateCheckBox.Value = ScanSettingsForm.options.GetAutoRotate();
			this.deskewCheckBox.Value = ScanSettingsForm.options.Deskew;
			this.duplexCheckBox.Value = ScanSettingsForm.options.Duplex;
			// The radio buttons are set as a complementary pair, so exactly one ends up checked.
			bool useFeeder = ScanSettingsForm.options.GetUseFeeder();
			this.feederRadioButton.Checked = useFeeder;
			this.flatbedRadioButton.Checked = !useFeeder;
		}

		[MethodImpl(MethodImplOptions.NoInlining)]
		public static void LoadFromProfile()
		{
			ConfigStore store = ConfigStore.Create();
			// The shared object is replaced even when batch mode is off. Earlier dialog edits are
			// then dropped and the ScanOptions defaults apply.
			ScanSettingsForm.options = new ScanOptions();
			if (!store.Paths.batchMode)
			{
				return;
			}
			// Only settings whose key appears in the profile's page list are taken. The others
			// keep the ScanOptions defaults.
			List<string> keys = new List<string>(store.Paths.pageList);
			if (keys.Contains(StringTable.dnq(34836)))
			{
				ScanSettingsForm.options.JpegQuality = store.Paths.JpegQuality;
			}
			if (keys.Contains(StringTable.dnq(7224)))
			{
				ScanSettingsForm.options.Brightness = store.Paths.Brightness;
			}
			if (keys.Contains(StringTable.dnq(34776)))
			{
				ScanSettingsForm.options.Contrast = store.Paths.Contrast;
			}
			if (keys.Contains(StringTable.dnq(34862)))
			{
				ScanSettingsForm.options.SetThreshold(store.Paths.Threshold);
			}
			if (keys.Contains(StringTable.dnq(34884)))
			{
				ScanSettingsForm.options.IgnoreBlankPages = store.Paths.IgnoreBlankPages;
			}
			if (keys.Contains(StringTable.dnq(34920)))
			{
				ScanSettingsForm.options.AutoCrop = store.Paths.AutoCrop;
			}
			if (keys.Contains(StringTable.dnq(34940)))
			{
				ScanSettingsForm.options.InvertImage = store.Paths.InvertImage;
			}
			if (keys.Contains(StringTable.dnq(34966)))
			{
				// Auto-rotate is read from ShowScannerDialog, the same field SaveToProfile writes
				// it to, so the value round-trips.
				ScanSettingsForm.options.SetAutoRotate(store.Paths.ShowScannerDialog);
			}
			if (keys.Contains(StringTable.dnq(35004)))
			{
				ScanSettingsForm.options.Deskew = store.Paths.UseDeskew;
			}
			if (keys.Contains(StringTable.dnq(35026)))
			{
				ScanSettingsForm.options.Duplex = store.Paths.UseDuplex;
			}
			if (keys.Contains(StringTable.dnq(35048)))
			{
				// Any transfer mode other than Feeder loads as flatbed.
				ScanSettingsForm.options.SetUseFeeder(store.Paths.Transfer == TransferMode.Feeder);
			}
		}

		[MethodImpl(MethodImplOptions.NoInlining)]
		internal static ScanOptions CopySettingsTo(ScanOptions target)
		{
			// Without shared options, the target is returned untouched. Otherwise all eleven
			// settings are copied into it and the same object is returned, so the call can be
			// chained.
			if (ScanSettingsForm.options == null)
			{
				return target;
			}
			target.SetAutoRotate(ScanSettingsForm.options.GetAutoRotate());
			target.Duplex = ScanSettingsForm.options.Duplex;
			target.Brightness = ScanSettingsForm.options.Brightness;
			target.Contrast = ScanSettingsForm.options.Contrast;
			target.SetThreshold(ScanSettingsForm.options.GetThreshold());
			target.JpegQuality = ScanSettingsForm.options.JpegQuality;
			target.Deskew = ScanSettingsForm.options.Deskew;
			target.AutoCrop = ScanSettingsForm.options.AutoCrop;
			target.IgnoreBlankPages = ScanSettingsForm.options.IgnoreBlankPages;
			target.InvertImage = ScanSettingsForm.options.InvertImage;
			target.SetUseFeeder(ScanSettingsForm.options.GetUseFeeder());
			return target;
		}

		[MethodImpl(MethodImplOptions.NoInlining)]
		internal static void SaveToProfile()
		{
			ConfigStore store = ConfigStore.Create();
			// Writes nothing outside batch mode. Unlike LoadFromProfile, it writes every setting
			// regardless of the page list, then saves once at the end.
			if (!store.Paths.batchMode)
			{
				return;
			}
			store.Paths.JpegQuality = ScanSettingsForm.options.JpegQuality;
			store.Paths.Brightness = (int)ScanSettingsForm.options.Brightness;
			store.Paths.Contrast = (int)ScanSettingsForm.options.Contrast;
			store.Paths.Threshold = (int)ScanSettingsForm.options.GetThreshold();
			store.Paths.IgnoreBlankPages = ScanSettingsForm.options.IgnoreBlankPages;
			store.Paths.AutoCrop = ScanSettingsForm.options.AutoCrop;
			store.Paths.InvertImage = ScanSettingsForm.options.InvertImage;
			store.Paths.ShowScannerDialog = ScanSettingsForm.options.GetAutoRotate();
			store.Paths.UseDeskew = ScanSettingsForm.options.Deskew;
			store.Paths.UseDuplex = ScanSettingsForm.options.Duplex;
			// The feeder flag becomes a two-way transfer mode, which matches the test in
			// LoadFromProfile.
			if (ScanSettingsForm.options.GetUseFeeder())
			{
				store.Paths.Transfer = TransferMode.Feeder;
			}
			else
			{
				store.Paths.Transfer = TransferMode.Flatbed;
			}
			store.Save();
		}

		[MethodImpl(MethodImplOptions.NoInlining)]
		private void CancelButtonClick(object sender, EventArgs e)
		{
			// Closes without touching the shared options, so the next dialog shows the values as
			// they were before this one opened.
			base.Close();
		}

		[MethodImpl(MethodImplOptions.NoInlining)]
		private void OkButtonClick(object sender, EventArgs e)
		{
			// Copies every control into the shared options, which the constructor's SyncOptions
			// call has already created. Nothing reaches the profile here; SaveToProfile does that
			// separately.
			ScanSettingsForm.options.SetAutoRotate(this.autoRotateCheckBox.Value);
			ScanSettingsForm.options.Duplex = this.duplexCheckBox.Value;
			ScanSettingsForm.options.Brightness = this.brightnessTrackBar.Value;
			ScanSettingsForm.options.Contrast = this.contrastTrackBar.Value;
			ScanSettingsForm.options.SetThreshold(this.thresholdTrackBar.Value);
			ScanSettingsForm.options.JpegQuality = this.jpegQualityTrackBar.Value;
			ScanSettingsForm.options.Deskew = this.deskewCheckBox.Value;
			ScanSettingsForm.options.AutoCrop = this.autoCropCheckBox.Value;
			ScanSettingsForm.options.IgnoreBlankPages = this.ignoreBlankPagesCheckBox.Value;
			ScanSettingsForm.options.InvertImage = this.invertCheckBox.Value;
			ScanSettingsForm.options.SetUseFeeder(this.feederRadioButton.Checked);
			base.Close();
		}

		[MethodImpl(MethodImplOptions.NoInlining)]
		protected override void Dispose(bool disposing)
		{
			if (disposing && this.components != null)
			{
				this.components.Dispose();
			}
			base.Dispose(disposing);
		}

		/// <summary>
		/// Builds the page view that holds the sliders, checkboxes and source radio buttons, and
		/// places OK and Cancel beside it on the container form with their click handlers wired.
		/// The slider ranges set here bound what the dialog can write into the shared options: JPEG
		/// 0 to 100, brightness and contrast −1000 to 1000, and threshold 0 to 255.
		/// </summary>
		[MethodImpl(MethodImplOptions.NoInlining)]
		private void InitializeComponent()
		{
			this.components = new System.ComponentModel.Container();
			TwDefaultStyle twDefaultStyle = new BelreTo.Styles.TwDefaultStyle();
			TwDefaultStyle twDefaultStyle2 = new BelreTo.Styles.TwDefaultStyle();
			TwDefaultStyle twDefaultStyle3 = new BelreTo.Styles.TwDefaultStyle();
			TwDefaultStyle twDefaultStyle4 = new BelreTo.Styles.TwDefaultStyle();
			this.pageView = new BelreTo.Controls.TwPageView();
			this.thresholdTrackBar = new BelreTo.Controls.TwTrackBar();
			this.thresholdLabel = new System.Windows.Forms.Label();
			this.flatbedRadioButton = new BelreTo.Controls.TwRadioButton();
			this.imageHeaderLabel = new System.Windows.Forms.Label();
			this.feederRadioButton = new BelreTo.Controls.TwRadioButton();
			this.brightnessLabel = new System.Windows.Forms.Label();
			this.sourceHeaderLabel = new System.Windows.Forms.Label();
			this.optionsHeaderLabel = new System.Windows.Forms.Label();
			this.autoRotateCheckBox = new BelreTo.Controls.TwCheckBox();
			this.contrastLabel = new System.Windows.Forms.Label();
			this.invertCheckBox = new BelreTo.Controls.TwCheckBox();
			this.ignoreBlankPagesCheckBox = new BelreTo.Controls.TwCheckBox();
			this.duplexCheckBox = new BelreTo.Controls.TwCheckBox();
			this.contrastTrackBar = new BelreTo.Controls.TwTrackBar();
			this.deskewCheckBox = new BelreTo.Controls.TwCheckBox();
			this.brightnessTrackBar = new BelreTo.Controls.TwTrackBar();
			this.autoCropCheckBox = new BelreTo.Controls.TwCheckBox();
			this.jpegQualityLabel = new System.Windows.Forms.Label();
			this.jpegQualityTrackBar = new BelreTo.Controls.TwTrackBar();
			this.okButton = new BelreTo.Controls.TwButton();
			this.cancelButton = new BelreTo.Controls.TwButton();
			this.languageComponent = new BelreTo.Controls.TwLanguageComponent(this.components);
			base.ContainterForm.SuspendLayout();
			this.pageView.SuspendLayout();
			base.SuspendLayout();
			base.ContainterForm.ClientSize = new Size(650, 490);
			base.ContainterForm.Controls.Add(this.cancelButton);
			base.ContainterForm.Controls.Add(this.okButton);
			base.ContainterForm.Controls.Add(this.pageView);
			this.pageView.BackColor = Color.White;
			this.pageView.Controls.Add(this.thresholdTrackBar);
			this.pageView.Controls.Add(this.thresholdLabel);
			this.pageView.Controls.Add(this.flatbedRadioButton);
			this.pageView.Controls.Add(this.imageHeaderLabel);
			this.pageView.Controls.Add(this.feederRadioButton);
			this.pageView.Controls.Add(this.brightnessLabel);
			this.pageView.Controls.Add(this.sourceHeaderLabel);
			this.pageView.Controls.Add(this.optionsHeaderLabel);
			this.pageView.Controls.Add(this.autoRotateCheckBox);
			this.pageView.Controls.Add(this.contrastLabel);
			this.pageView.Controls.Add(this.invertCheckBox);
			this.pageView.Controls.Add(this.ignoreBlankPagesCheckBox);
			this.pageView.Controls.Add(this.duplexCheckBox);
			this.pageView.Controls.Add(this.contrastTrackBar);
			this.pageView.Controls.Add(this.deskewCheckBox);
			this.pageView.Controls.Add(this.brightnessTrackBar);
			this.pageView.Controls.Add(this.autoCropCheckBox);
			this.pageView.Controls.Add(this.jpegQualityLabel);
			this.pageView.Controls.Add(this.jpegQualityTrackBar);
			this.pageView.CustomButtonText = "";
			this.pageView.CustomButtonVisible = true;
			this.pageView.Dock = DockStyle.Top;
			this.pageView.FooterVisible = false;
			this.pageView.LoadingText = null;
			this.pageView.Location = new Point(0, 0);
			this.pageView.Margin = new Padding(0);
			this.pageView.Name = StringTable.dnq(35068);
			this.pageView.ShowLoadingBar = false;
			this.pageView.Size = new Size(650, 423);
			this.pageView.SubHeaderVisible = false;
			this.pageView.TabIndex = 0;
			this.pageView.TitleText = StringTable.dnq(35080);
			this.thresholdTrackBar.BackColor = Color.White;
			this.thresholdTrackBar.Location = new Point(38, 193);
			this.thresholdTrackBar.Margin = new Padding(4);
			this.thresholdTrackBar.MaxValue = 255;
			this.thresholdTrackBar.MinValue = 0;
			this.thresholdTrackBar.Name = StringTable.dnq(35128);
			this.thresholdTrackBar.Size = new Size(281, 32);
			this.thresholdTrackBar.Style = twDefaultStyle;
			this.thresholdTrackBar.TabIndex = 68;
			this.thresholdTrackBar.Value = 128;
			this.thresholdLabel.AutoSize = true;
			this.thresholdLabel.Location = new Point(36, 169);
			this.thresholdLabel.Name = StringTable.dnq(35162);
			this.thresholdLabel.Size = new Size(51, 13);
			this.thresholdLabel.TabIndex = 67;
			this.thresholdLabel.Text = StringTable.dnq(35188);
			this.flatbedRadioButton.AutoSize = true;
			this.flatbedRadioButton.BackColor = Color.White;
			this.flatbedRadioButton.Checked = true;
			this.flatbedRadioButton.Location = new Point(486, 375);
			this.flatbedRadioButton.Name = StringTable.dnq(35210);
			this.flatbedRadioButton.Size = new Size(71, 32);
			this.flatbedRadioButton.TabIndex = 66;
			this.flatbedRadioButton.TabStop = true;
			this.flatbedRadioButton.Text = StringTable.dnq(35238);
			this.flatbedRadioButton.UseVisualStyleBackColor = false;
			this.imageHeaderLabel.AutoSize = true;
			this.imageHeaderLabel.Font = new Font(StringTable.dnq(15126), 9.75f, FontStyle.Bold, GraphicsUnit.Point, 238);
			this.imageHeaderLabel.Location = new Point(33, 81);
			this.imageHeaderLabel.Name = StringTable.dnq(35254);
			this.imageHeaderLabel.Size = new Size(86, 17);
			this.imageHeaderLabel.TabIndex = 46;
			this.imageHeaderLabel.Text = StringTable.dnq(16754);
			this.feederRadioButton.AutoSize = true;
			this.feederRadioButton.BackColor = Color.White;
			this.feederRadioButton.Location = new Point(375, 375);
			this.feederRadioButton.Name = StringTable.dnq(35272);
			this.feederRadioButton.Size = new Size(80, 32);
			this.feederRadioButton.TabIndex = 65;
			this.feederRadioButton.Text = StringTable.dnq(35300);
			this.feederRadioButton.UseVisualStyleBackColor = false;
			this.brightnessLabel.AutoSize = true;
			this.brightnessLabel.Location = new Point(35, 227);
			this.brightnessLabel.Name = StringTable.dnq(35316);
			this.brightnessLabel.Size = new Size(59, 13);
			this.brightnessLabel.TabIndex = 49;
			this.brightnessLabel.Text = StringTable.dnq(35346);
			this.sourceHeaderLabel.AutoSize = true;
			this.sourceHeaderLabel.Font = new Font(StringTable.dnq(15126), 9.75f, FontStyle.Bold, GraphicsUnit.Point, 238);
			this.sourceHeaderLabel.Location = new Point(369, 350);
			this.sourceHeaderLabel.Name = StringTable.dnq(35372);
			this.sourceHeaderLabel.Size = new Size(89, 17);
			this.sourceHeaderLabel.TabIndex = 64;
			this.sourceHeaderLabel.Text = StringTable.dnq(35390);
			this.optionsHeaderLabel.AutoSize = true;
			this.optionsHeaderLabel.Font = new Font(StringTable.dnq(15126), 9.75f, FontStyle.Bold, GraphicsUnit.Point, 238);
			this.optionsHeaderLabel.Location = new Point(369, 81);
			this.optionsHeaderLabel.Name = StringTable.dnq(35420);
			this.optionsHeaderLabel.Size = new Size(153, 17);
			this.optionsHeaderLabel.TabIndex = 53;
			this.optionsHeaderLabel.Text = StringTable.dnq(35438);
			this.autoRotateCheckBox.BackColor = Color.White;
			this.autoRotateCheckBox.Font = new Font(StringTable.dnq(15126), 9f);
			this.autoRotateCheckBox.Location = new Point(372, 258);
			this.autoRotateCheckBox.Name = StringTable.dnq(35486);
			this.autoRotateCheckBox.Size = new Size(152, 32);
			this.autoRotateCheckBox.TabIndex = 63;
			this.autoRotateCheckBox.Text = StringTable.dnq(35516);
			this.autoRotateCheckBox.Value = false;
			this.contrastLabel.AutoSize = true;
			this.contrastLabel.Location = new Point(35, 169);
			this.contrastLabel.Name = StringTable.dnq(35558);
			this.contrastLabel.Size = new Size(49, 13);
			this.contrastLabel.TabIndex = 47;
			this.contrastLabel.Text = StringTable.dnq(35584);
			this.invertCheckBox.BackColor = Color.White;
			this.invertCheckBox.Font = new Font(StringTable.dnq(15126), 9f);
			this.invertCheckBox.Location = new Point(372, 220);
			this.invertCheckBox.Name = StringTable.dnq(35606);
			this.invertCheckBox.Size = new Size(108, 32);
			this.invertCheckBox.TabIndex = 62;
			this.invertCheckBox.Text = StringTable.dnq(35646);
			this.invertCheckBox.Value = false;
			this.ignoreBlankPagesCheckBox.BackColor = Color.White;
			this.ignoreBlankPagesCheckBox.Font = new Font(StringTable.dnq(15126), 9f);
			this.ignoreBlankPagesCheckBox.Location = new Point(372, 105);
			this.ignoreBlankPagesCheckBox.Name = StringTable.dnq(35674);
			this.ignoreBlankPagesCheckBox.Size = new Size(144, 32);
			this.ignoreBlankPagesCheckBox.TabIndex = 54;
			this.ignoreBlankPagesCheckBox.Text = StringTable.dnq(35724);
			this.ignoreBlankPagesCheckBox.Value = false;
			this.duplexCheckBox.BackColor = Color.White;
			this.duplexCheckBox.Font = new Font(StringTable.dnq(15126), 9f);
			this.duplexCheckBox.Location = new Point(372, 181);
			this.duplexCheckBox.Name = StringTable.dnq(35764);
			this.duplexCheckBox.Size = new Size(100, 32);
			this.duplexCheckBox.TabIndex = 61;
			this.duplexCheckBox.Text = StringTable.dnq(35800);
			this.duplexCheckBox.Value = false;
			this.contrastTrackBar.BackColor = Color.White;
			this.contrastTrackBar.Location = new Point(39, 192);
			this.contrastTrackBar.Margin = new Padding(4);
			this.contrastTrackBar.MaxValue = 1000;
			this.contrastTrackBar.MinValue = -1000;
			this.contrastTrackBar.Name = StringTable.dnq(35824);
			this.contrastTrackBar.Size = new Size(280, 32);
			this.contrastTrackBar.Style = twDefaultStyle2;
			this.contrastTrackBar.TabIndex = 55;
			this.contrastTrackBar.Value = 0;
			this.deskewCheckBox.BackColor = Color.White;
			this.deskewCheckBox.Font = new Font(StringTable.dnq(15126), 9f);
			this.deskewCheckBox.Location = new Point(372, 296);
			this.deskewCheckBox.Name = StringTable.dnq(35856);
			this.deskewCheckBox.Size = new Size(104, 32);
			this.deskewCheckBox.TabIndex = 60;
			this.deskewCheckBox.Text = StringTable.dnq(35892);
			this.deskewCheckBox.Value = false;
			this.brightnessTrackBar.BackColor = Color.White;
			this.brightnessTrackBar.Location = new Point(39, 250);
			this.brightnessTrackBar.Margin = new Padding(4);
			this.brightnessTrackBar.MaxValue = 1000;
			this.brightnessTrackBar.MinValue = -1000;
			this.brightnessTrackBar.Name = StringTable.dnq(35916);
			this.brightnessTrackBar.Size = new Size(281, 32);
			this.brightnessTrackBar.Style = twDefaultStyle3;
			this.brightnessTrackBar.TabIndex = 56;
			this.brightnessTrackBar.Value = 0;
			this.autoCropCheckBox.BackColor = Color.White;
			this.autoCropCheckBox.Font = new Font(StringTable.dnq(15126), 9f);
			this.autoCropCheckBox.Location = new Point(372, 143);
			this.autoCropCheckBox.Name = StringTable.dnq(35952);
			this.autoCropCheckBox.Size = new Size(94, 32);
			this.autoCropCheckBox.TabIndex = 59;
			this.autoCropCheckBox.Text = StringTable.dnq(35986);
			this.autoCropCheckBox.Value = false;
			this.jpegQualityLabel.AutoSize = true;
			this.jpegQualityLabel.Location = new Point(35, 109);
			this.jpegQualityLabel.Name = StringTable.dnq(36008);
			this.jpegQualityLabel.Size = new Size(69, 13);
			this.jpegQualityLabel.TabIndex = 57;
			this.jpegQualityLabel.Text = StringTable.dnq(4860);
			this.jpegQualityTrackBar.BackColor = Color.White;
			this.jpegQualityTrackBar.Location = new Point(39, 132);
			this.jpegQualityTrackBar.Margin = new Padding(4);
			this.jpegQualityTrackBar.MaxValue = 100;
			this.jpegQualityTrackBar.MinValue = 0;
			this.jpegQualityTrackBar.Name = StringTable.dnq(36026);
			this.jpegQualityTrackBar.Size = new Size(281, 32);
			this.jpegQualityTrackBar.Style = twDefaultStyle4;
			this.jpegQualityTrackBar.TabIndex = 58;
			this.jpegQualityTrackBar.Value = 85;
			this.okButton.BackColor = Color.FromArgb(0, 120, 215);
			this.okButton.ConfirmButtonStyle = true;
			this.okButton.FlatAppearance.BorderColor = Color.FromArgb(0, 120, 215);
			this.okButton.FlatAppearance.BorderSize = 0;
			this.okButton.FlatAppearance.MouseOverBackColor = Color.FromArgb(0, 120, 215);
			this.okButton.FlatStyle = FlatStyle.Flat;
			this.okButton.Font = new Font(StringTable.dnq(15126), 9f);
			this.okButton.ForeColor = Color.White;
			this.okButton.Location = new Point(509, 448);
			this.okButton.Name = StringTable.dnq(16602);
			this.okButton.Size = new Size(131, 32);
			this.okButton.TabIndex = 31;
			this.okButton.Text = StringTable.dnq(16628);
			this.okButton.UseVisualStyleBackColor = false;
			this.okButton.Click += new EventHandler(this.OkButtonClick);
			this.cancelButton.BackColor = Color.Silver;
			this.cancelButton.ConfirmButtonStyle = false;
			this.cancelButton.FlatAppearance.BorderColor = Color.Silver;
			this.cancelButton.FlatAppearance.BorderSize = 0;
			this.cancelButton.FlatAppearance.MouseOverBackColor = Color.Silver;
			this.cancelButton.FlatStyle = FlatStyle.Flat;
			this.cancelButton.Font = new Font(StringTable.dnq(15126), 9f);
			this.cancelButton.ForeColor = Color.Black;
			this.cancelButton.Location = new Point(372, 448);
			this.cancelButton.Name = StringTable.dnq(36064);
			this.cancelButton.Size = new Size(131, 32);
			this.cancelButton.TabIndex = 32;
			this.cancelButton.Text = StringTable.dnq(33078);
			this.cancelButton.UseVisualStyleBackColor = false;
			this.cancelButton.Click += new EventHandler(this.CancelButtonClick);
			this.languageComponent.RegistryId = (RegistryLanguageProductId)6;
			this.languageComponent.TranslationStringsTypes = null;
			base.AutoScaleDimensions = new SizeF(6f, 13f);
			base.AutoScaleMode = AutoScaleMode.Font;
			base.ClientSize = new Size(652, 524);
			base.FormBorderStyle = FormBorderStyle.FixedDialog;
			base.LanguageComponent = this.languageComponent;
			base.Name = StringTable.dnq(36090);
			base.ShowIcon = false;
			base.ShowInTaskbar = false;
			base.Text = StringTable.dnq(36146);
			base.ContainterForm.ResumeLayout(false);
			this.pageView.ResumeLayout(false);
			this.pageView.PerformLayout();
			base.ResumeLayout(false);
		}
	}
}
