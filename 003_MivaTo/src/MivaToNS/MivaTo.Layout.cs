/*
 * Handles the main form's layout and the floating scan-options window kept in `age`. Combo boxes
 * are first filled with fixed choices and the paper-size enum names, set to defaults, and then
 * overwritten from saved scan settings. Resize, tab, layout and popup-state events all go through
 * PositionPopup, so the popup stays pinned near the form's top-right corner. Side-bar toggles and
 * resizes give the camera and left panels the same width, computed by CalculateContentWidth. Scans
 * run on a BackgroundWorker while a modal wait dialog blocks the calling method.
 */
using System;
using System.ComponentModel;
using System.Diagnostics;
using System.Drawing;
using System.Drawing.Drawing2D;
using System.Drawing.Text;
using System.IO;
using System.Windows.Forms;
using App.Filtering;
using Diagnostics2;
using Messages;
using ScanEditor;
using ScanSnapAutomation;
using Startup;
using BelreTo.Forms;
using BelreTo.Utils;
using MivaToMain.Dialogs;
using MivaToMain.Scanning;
using Filters;

namespace MivaToNS
{
    public partial class MivaTo : TwTabForm
    {
        /// <summary>
        /// Uses the icon associated with the configured output path, but only when the path is
        /// non-empty, exists and yields an icon wider than 32 pixels; otherwise the current icon
        /// stays.
        /// </summary>
        private void UpdateWindowIcon()
        {
            if (appConfig.Layout.outputPath != null)
            {
                if (appConfig.Layout.outputPath.Length > 0)
                {
                    if (File.Exists(appConfig.Layout.outputPath))
                    {
                        try
                        {
                            Icon icon = Icon.ExtractAssociatedIcon(appConfig.Layout.outputPath);
                            Size iconSize = icon.Size;
                            if (iconSize.Width > 32)
                            {
                                Icon = icon;
                            }
                        }
                        catch (System.Exception exception)
                        {
                            // Extraction failures are logged rather than thrown, so a bad file
                            // never stops the form from loading.
                            Logger.GetInstance().WriteMessage("Setting icon error : " + exception.Message, LogLevel.Error, true);
                        }
                    }
                }
            }
        }

        private void PopulateCombos()
        {
            formatCombo.Items.Clear();
            colorModeCombo.Items.Clear();
            paperSizeCombo.Items.Clear();
            resolutionCombo.Items.Clear();
            formatCombo.Items.Add("Front");
            formatCombo.Items.Add("Long Edge");
            colorModeCombo.Items.Add("Gray");
            colorModeCombo.Items.Add("Color");
            resolutionCombo.Items.Add("150");
            resolutionCombo.Items.Add("200");
            resolutionCombo.Items.Add("300");
            resolutionCombo.Items.Add("600");
            // The paper-size list is built from the TwSS enum's member names, so its items follow
            // the enum declaration order.
            string[] paperSizes = Enum.GetNames(typeof(TwSS));
            for (int i = 0; i < paperSizes.Length; i++)
            {
                string item = paperSizes[i];
                paperSizeCombo.Items.Add(item);
            }
            // Defaults are applied before the saved settings, so any control the saved values
            // don't set still shows index 0.
            ResetSelections();
            LoadSettingsToControls();
        }

        private void LoadSettingsToControls()
        {
            ScanSettings2 settings = new ScanSettings2();
            settings.LoadSettings();
            formatCombo.Text = settings.Side;
            colorModeCombo.Text = settings.ColorMode;
            paperSizeCombo.Text = settings.PaperSize;
            resolutionCombo.Text = settings.Resolution;
            // TryParse leaves 0 or false in its out value when parsing fails, so a missing or
            // malformed saved value gives 0 or unchecked instead of an exception.
            int value;
            int.TryParse(settings.Compression, out value);
            brightnessTrack.Value = value;
            bool flag;
            bool.TryParse(settings.ContinueScan, out flag);
            autoCropCheck.Value = flag;
            bool flag2;
            bool.TryParse(settings.SkipBlankPages, out flag2);
            duplexCheck.Value = flag2;
            bool flag3;
            bool.TryParse(settings.AutomaticRotation, out flag3);
            autoRotateBox.Value = flag3;
        }

        private void ResetSelections()
        {
            formatCombo.SelectedIndex = 0;
            colorModeCombo.SelectedIndex = 0;
            resolutionCombo.SelectedIndex = 0;
            paperSizeCombo.SelectedIndex = 0;
            // The track bar's default is 1, while the combos fall back to their first item.
            brightnessTrack.Value = 1;
        }

        private void OnTabPaint(object sender, PaintEventArgs e)
        {
            Control control = (Control)sender;
            // Only tabs with no child controls get their caption drawn, so tabs that hold content
            // are painted as usual.
            if (!control.HasChildren)
            {
                DrawCenteredText(e, control, control.Text);
            }
        }

        private void DrawCenteredText(PaintEventArgs e, Control control, string text)
        {
            e.Graphics.SmoothingMode = SmoothingMode.AntiAlias;
            e.Graphics.TextRenderingHint = TextRenderingHint.SingleBitPerPixelGridFit;
            SizeF sizeF = e.Graphics.MeasureString(text, Font);
            // The text is centred and then moved 5 pixels left; for example, a 200-wide control
            // and 60-wide text give x = 100 - 30 - 5 = 65.
            int x = control.Width / 2 - (int)(sizeF.Width / 2f) - 5;
            int y = control.Height / 2 - (int)(sizeF.Height / 2f);
            TextRenderer.DrawText(e.Graphics, text, Font, new Point(x, y), Color.Black, control.BackColor);
        }

        private void OnPopupChanged(object sender, FlagEventArgs e)
        {
            PositionPopup();
        }

        private void OnSelectedTabChanged(object sender, EventArgs e)
        {
            PositionPopup();
            if (FlatTabControl.SelectedTab != null)
            {
                // The options popup is opened automatically only when the summary tab is selected
                // while the form is visible.
                if (FlatTabControl.SelectedTab.Name.Equals("TabSummary"))
                {
                    if (Visible)
                    {
                        CreatePopup();
                    }
                }
            }
        }

        private void OnLayoutChanged(object sender, EventArgs e)
        {
            PositionPopup();
        }

        private void OnFormResized(object sender, EventArgs e)
        {
            PositionPopup();
            ResizeRightPanel(sender, e);
            ResizeLeftPanel(sender, e);
        }

        private void OnActionClicked(object sender, EventArgs e)
        {
            // The sender must be a string naming the action; any other object throws
            // InvalidCastException.
            string value = (string)sender;
            if (value == "TabSummary")
            {
                CreatePopup();
            }
            else if (value == "Report")
            {
                // The active backend is stopped before the report dialog receives it.
                GetActiveBackend().Stop();
                ReportDialog reportDialog = new ReportDialog();
                reportDialog.SetBackend(GetActiveBackend());
                reportDialog.StartPosition = FormStartPosition.CenterParent;
                reportDialog.ShowDialog(this);
            }
            else if (value == "About")
            {
                new AboutForm
                {
                    StartPosition = FormStartPosition.CenterParent
                }.ShowDialog(this);
            }
            else if (value == "Licensing")
            {
                OpenHomepage();
            }
            else if (value == "Register")
            {
                RegistrationDialog registrationDialog = RegistrationDialogFactory.CreateRegistrationDialog();
                registrationDialog.StartPosition = FormStartPosition.CenterParent;
                registrationDialog.ShowDialog(this);
            }
            else if (age != null)
            {
                age.Hide();
            }
        }

        private void OpenHomepage()
        {
            try
            {
                Process.Start(ResourceStrings.LocalizedText30582);
            }
            catch (Exception exception)
            {
                Logger.GetInstance().WriteMessage("Error 660" + exception.Message, LogLevel.Error, true);
            }
        }

        private void CreatePopup()
        {
            // The popup is created and wired to its events only once; later calls reuse it and
            // only reposition it and show it again.
            if (age == null)
            {
                Logger.GetInstance().WriteMessage("BasicInitializationFailed" + 661, LogLevel.Error, true);
                age = new ScanOptions();
                age.SetBackend(GetActiveBackend());
                age.StateChanged += OnPopupChanged;
                age.RunPostScanClick += OnRunPostScanClick;
                age.DataReceived += HandleDataReceived;
                age.PreviewRequested += ShowPreviewAsync;
                age.PreviewCleared += ClearPreview;
            }
            PositionPopup();
            UpdatePreviewMode();
            // Show is skipped if the popup is already visible, which avoids showing it a second
            // time.
            if (!age.Visible)
            {
                age.Show(this);
            }
        }

        private void UpdatePreviewMode()
        {
            // Exactly one of the camera control and the preview box is made visible and docked to
            // fill, depending on the display setting.
            bool flag = appConfig.Display.IsVisible;
            if (flag)
            {
                cameraControl.Dock = DockStyle.Fill;
                cameraControl.Visible = true;
                previewBox.Visible = false;
            }
            else
            {
                cameraControl.Visible = false;
                previewBox.Dock = DockStyle.Fill;
                previewBox.Visible = true;
            }
        }

        private void PositionPopup()
        {
            if (age != null)
            {
                if (age.Visible)
                {
                    // Puts the popup's right edge 10 scaled pixels inside the form's right edge
                    // and 40 scaled pixels below the form's top.
                    Point location = Location;
                    age.Location = new Point(location.X + Width - age.Width - TwUtil.GetDPIScaledValue(10), location.Y + TwUtil.GetDPIScaledValue(40));
                }
                // BringToFront runs even when the popup is hidden, as long as it exists.
                age.BringToFront();
            }
        }

        private void OnSideBarToggled(object sender, EventArgs e)
        {
            ResizeRightPanel(sender, e);
            ResizeLeftPanel(sender, e);
            // The collapsed state is stored in the filters setting and saved at once, so it
            // persists after every toggle.
            appConfig.Filters.IsEnabled = IsSideBarCollapsed;
            appConfig.Save();
        }

        private int CalculateContentWidth()
        {
            // Width left after the first table column, the action button and a scaled margin; for
            // example, 1000 - (150 + 80 + 40) = 730 when the margin scales to 40.
            int result = Width - ((int)flatTabTableLayout.ColumnStyles[0].Width + actionButton.Width + TwUtil.GetDPIScaledValue(40));
            return result;
        }

        private void ResizeRightPanel(object sender, EventArgs e)
        {
            // Only the width changes; the panel keeps its current height.
            cameraPanel.Size = new Size(CalculateContentWidth(), cameraPanel.Height);
        }

        private void ResizeLeftPanel(object sender, EventArgs e)
        {
            leftPanel.Size = new Size(CalculateContentWidth(), leftPanel.Height);
        }

        private void OnScanRequested(object sender, EventArgs e)
        {
            RunScanAsync(false);
        }

        private void RunScanAsync(bool preview)
        {
            PreviewScanWorker previewScanWorker = new PreviewScanWorker();
            previewScanWorker.Owner = this;
            previewScanWorker.preview = preview;
            previewScanWorker.mainForm = this;
            previewScanWorker.waitDialog = new MivaToMain.Dialogs.WaitDialog();
            previewScanWorker.waitDialog.ProgressStyle = ProgressBarStyle.Marquee;
            previewScanWorker.waitDialog.SetMessage(ResourceStrings.LocalizedText30830);
            previewScanWorker.waitDialog.SetMaximum(0);
            // The worker starts before the wait dialog opens, so scanning runs while ShowDialog
            // blocks this method until the dialog is closed.
            BackgroundWorker backgroundWorker = new BackgroundWorker();
            backgroundWorker.DoWork += previewScanWorker.DoPreviewScan;
            backgroundWorker.RunWorkerAsync();
            previewScanWorker.waitDialog.StartPosition = FormStartPosition.CenterParent;
            previewScanWorker.waitDialog.ShowDialog(previewScanWorker.mainForm);
        }
    }
}
