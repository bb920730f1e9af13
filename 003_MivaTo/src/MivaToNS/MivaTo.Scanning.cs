/*
 * Runs the scanning side of the main form. Tab commands stop the active backend, and one of them
 * starts scanner discovery on a BackgroundWorker behind a modal wait dialog; the discovered names
 * fill the source combo. Starting a scan saves the chosen source, then either fills the setting
 * combos from ScannerRegistry and saved batch values, or runs SelectSource on a new thread.
 * Incoming images become a centered preview and a thumbnail. When called off the UI thread,
 * several methods pass their argument to a small helper object and queue its method on the UI
 * thread.
 */
namespace MivaToNS
{
	using a;
	using App.Configuration;
	using App.Filtering;
	using Colors;
	using Diagnostics2;
	using Localization;
	using Messages;
	using Panels;
	using ScanEditor;
	using MivaToMain.Scanning;
	using ScanSnapAutomation;
	using System;
	using System.ComponentModel;
	using System.Drawing;
	using System.Linq;
	using System.Runtime.CompilerServices;
	using System.Threading;
	using System.Windows.Forms;
	using BelreTo.Controls;
	using BelreTo.Forms;
	using MivaToMain.Dialogs;

	public partial class MivaTo : TwTabForm
	{
		[MethodImpl(MethodImplOptions.NoInlining)]
		private void HandleTabCommand(string action)
		{
			// Every command is logged first, including ones ignored by the check below.
			Logger.GetInstance().WriteMessage(StringTable.dnq(18302) + action, LogLevel.Info, true);
			// SetupTabPage adds indexes to hiddenTabIndexes, so commands arriving while such a tab
			// is selected are only logged.
			if (hiddenTabIndexes.Contains(FlatTabControl.SelectedIndex))
			{
				Logger.GetInstance().WriteMessage(StringTable.dnq(18334) + action, LogLevel.Info, true);
				return;
			}
			// Every branch except the popup one stops the active backend first, and an
			// unrecognized action only stops it.
			if (action == StringTable.dnq(17642))
			{
				GetActiveBackend().Stop();
				ShowWaitDialogAsync();
			}
			else if (action == StringTable.dnq(17112))
			{
				CreatePopup();
			}
			else if (action == StringTable.dnq(17654))
			{
				GetActiveBackend().Stop();
				WarnIfUnsupported();
			}
			else
			{
				GetActiveBackend().Stop();
			}
		}

		[MethodImpl(MethodImplOptions.NoInlining)]
		private void WarnIfUnsupported()
		{
			// The warning appears only when DocumentOpener.sw() returns false.
			if (!DocumentOpener.sw())
				TwMessageBox.Show(ResourceStrings.LocalizedText27084 + StringTable.dnq(11846) + ResourceStrings.LocalizedText27152, Application.ProductName, MessageBoxButtons.OK, MessageBoxIcon.Exclamation);
		}

		[MethodImpl(MethodImplOptions.NoInlining)]
		private void ShowWaitDialogAsync()
		{
			// The worker's fields hand this form and the wait dialog to DiscoverScanners, which
			// runs on the background thread.
			var discovery = new ScannerDiscoveryWorker();
			discovery.Owner = this;
			if (age != null)
			{
				age.Hide();
			}
			discovery.mainForm = this;
			discovery.waitDialog = new WaitDialog();
			discovery.waitDialog.ProgressStyle = ProgressBarStyle.Marquee;
			discovery.waitDialog.SetMessage(ResourceStrings.LocalizedText30830);
			// A zero maximum with the Marquee style gives an indeterminate progress bar, since
			// discovery has no known length.
			discovery.waitDialog.SetMaximum(0);

			BackgroundWorker backgroundWorker = new BackgroundWorker();
			backgroundWorker.DoWork += discovery.DiscoverScanners;
			// The worker must start before ShowDialog, because ShowDialog blocks this method until
			// the dialog is closed.
			backgroundWorker.RunWorkerAsync();

			discovery.waitDialog.StartPosition = FormStartPosition.CenterParent;
			discovery.waitDialog.ShowDialog(discovery.mainForm);
		}

		[MethodImpl(MethodImplOptions.NoInlining)]
		private void LoadScannerList(String[] scanners)
		{
			var assigner = new ScannerListAssigner();
			assigner.Owner = this;
			assigner.scannerList = scanners;

			// From another thread, the list is queued through BeginInvoke on the assigner, and
			// this call returns without waiting.
			if (InvokeRequired)
			{
				BeginInvoke(new MethodInvoker(assigner.ApplyScannerListDirect));
				return;
			}

			// A combo that already has entries is left untouched, so a later list is ignored until
			// the combo is emptied.
			if (cropCombo.Items.Count != 0)
				return;

			cropCombo.Items.Clear();
			brightnessInput.Value = -1;
			cropCombo.Items.AddRange(assigner.scannerList);

			// The prefix that StartScan saved is reselected if it is still offered. Otherwise the
			// first entry is selected, and an empty list leaves no selection.
			if (appConfig.Layout.GetPrefix() != null && cropCombo.Items.Contains(appConfig.Layout.GetPrefix()))
			{
				cropCombo.SelectedItem = appConfig.Layout.GetPrefix();
			}
			else
			{
				if (cropCombo.Items.Count > 0)
				{
					cropCombo.SelectedIndex = 0;
				}
			}
		}

		[MethodImpl(MethodImplOptions.NoInlining)]
		private void HandleImageReady(object sender, ImageEventArgs args)
		{
			this.ShowPreview(args.Image);
		}

		[MethodImpl(MethodImplOptions.NoInlining)]
		private void ShowPreview(Image image)
		{
			// Only the first child is disposed, so the panel is treated as holding a single
			// preview box.
			if (cameraPanel.Controls.Count > 0)
				cameraPanel.Controls[0].Dispose();

			var pbox = new TwSelectablePictureBox();
			pbox.Size = ImageHelpers.CalculateFitSize(cameraPanel.Size, image.Size, 10);
			pbox.Location = ImageHelpers.CalculateCenteredOffset(cameraPanel.Size, pbox.Size);
			// The image must be a Bitmap, or this cast throws and the preview is not added.
			Bitmap resized = ImageHelpers.ResizeBitmap((Bitmap)image, 1024, 1024, true);
			pbox.BackgroundImageLayout = ImageLayout.Stretch;
			pbox.BackgroundImage = resized;
			pbox.Invalidate();
			cameraPanel.Controls.Add(pbox);

			// LayoutPreview refits the box whenever the panel is resized.
			cameraPanel.Resize += LayoutPreview;
		}

		[MethodImpl(MethodImplOptions.NoInlining)]
		private void LoadImageFile(string thumbnailpath)
		{
			var context = new FileOpenContext();
			context.Owner = this;
			context.filePath = thumbnailpath;
			Logger.GetInstance().WriteMessage(StringTable.dnq(18390) + context.filePath, LogLevel.Info, true);
			// Invoke blocks until the UI thread has shown the file, and only then is the list
			// scrolled.
			Invoke(new Action(context.ShowImageFile));
			ImageList.Invoke((MethodInvoker)ScrollListToEnd);
		}

		[MethodImpl(MethodImplOptions.NoInlining)]
		private void LayoutPreview(object sender, EventArgs e)
		{
			// The sender is the preview panel, and the box is refit from the size of the
			// background image that ShowPreview stored.
			var control = ((Control)sender);
			if (control.Controls.Count > 0)
			{
				control.Controls[0].Size = ImageHelpers.CalculateFitSize(control.Size, control.Controls[0].BackgroundImage.Size, 10);
				control.Controls[0].Location = ImageHelpers.CalculateCenteredOffset(control.Size, control.Controls[0].Size);
			}
		}

		[MethodImpl(MethodImplOptions.NoInlining)]
		private void AddThumbnail(object Sender, ImageEventArgs Args)
		{
			Logger.GetInstance().WriteMessage(StringTable.dnq(18442), LogLevel.Info, true);
			try
			{
				ShowPreview(Args.Image);
				ImageList.AddImage(Args.Image);
				// The image is disposed only after both the preview and the thumbnail have used
				// it; disposing it earlier would hand them a dead image.
				Args.Image.Dispose();
				ImageList.Invoke((MethodInvoker)ScrollTailIntoView);
			}
			catch (Exception ex)
			{
				// Failures are logged at Info level and swallowed, so an exception never escapes
				// this event handler.
				Logger.GetInstance().WriteMessage(StringTable.dnq(18484) + ex.Message, LogLevel.Info, true);
			}
		}

		[MethodImpl(MethodImplOptions.NoInlining)]
		private void StartScan(object sender, EventArgs e)
		{
			var context = new ScanStartContext();
			context.Owner = this;
			context.source = (string)cropCombo.SelectedItem;
			// The source is written to the configuration before branching, so LoadScannerList can
			// reselect it next time.
			appConfig.Layout.SetPrefix(context.source);
			appConfig.Save();

			// Tab names are compared upper-cased. A source that matches a tab is applied directly,
			// and any other source is selected on a new thread, so this handler returns at once.
			if (GetTabNames().Contains(context.source.ToUpper()))
			{
				ApplyScannerSelection(context.source);
			}
			else
			{
				new Thread(new ThreadStart(context.SelectSource)).Start();
			}
		}

		[MethodImpl(MethodImplOptions.NoInlining)]
		private void ApplyScannerSelection(string scannerName)
		{
			var context = new ScannerSelectionContext();
			context.Owner = this;
			context.selectedScannerName = scannerName;

			// The same pattern applies here: a call from off the UI thread is queued on the
			// context object and returns immediately.
			if (InvokeRequired)
			{
				BeginInvoke(new MethodInvoker(context.SelectScanner));
				return;
			}

			// All four combos are cleared so that no entries from the previous scanner remain.
			dpiCombo.Items.Clear();
			orientationCombo.Items.Clear();
			colorTypeBox.Items.Clear();
			colorModeCombo2.Items.Clear();

			ScanBatch settings = ScannerRegistry.azf().azh(context.selectedScannerName);
			dpiCombo.Items.AddRange(settings.GetFiles().ToArray());
			orientationCombo.Items.AddRange(settings.GetPages().ToArray());
			colorTypeBox.Items.AddRange(settings.GetWarnings().ToArray());
			colorModeCombo2.Items.AddRange(settings.GetTags().ToArray());

			// A stored index is applied only when it is in range. For example, a width of 3
			// against two DPI entries leaves that combo unselected.
			if (dpiCombo.Items.Count > settings.GetWidth())
			{
				dpiCombo.SelectedIndex = settings.GetWidth();
			}
			if (orientationCombo.Items.Count > settings.GetHeight())
			{
				orientationCombo.SelectedIndex = settings.GetHeight();
			}
			if (colorModeCombo2.Items.Count > settings.GetCount())
			{
				colorModeCombo2.SelectedIndex = settings.GetCount();
			}
			if (colorTypeBox.Items.Count > settings.GetIndex())
			{
				colorTypeBox.SelectedIndex = settings.GetIndex();
			}

			// Saved batch values override the registry defaults above, and then the profile is
			// loaded.
			RestoreScanSettings();
			ScanSettingsForm.LoadFromProfile();
		}

		[MethodImpl(MethodImplOptions.NoInlining)]
		private void RestoreScanSettings()
		{
			var settings = ConfigStore.Create();

			// Nothing is restored unless batch mode is on.
			if (!settings.Paths.batchMode)
				return;

			// pageList names the fields to restore, and each key found sets exactly one control.
			var settingsList = new System.Collections.Generic.List<string>(settings.Paths.pageList);
			if (settingsList.Contains(StringTable.dnq(18552)))
			{
				dpiCombo.SelectedItem = settings.Paths.Source;
			}
			if (settingsList.Contains(StringTable.dnq(18568)))
			{
				brightnessInput.Value = settings.Paths.NumImagesToScan;
			}
			if (settingsList.Contains(StringTable.dnq(18602)))
			{
				orientationCombo.SelectedItem = settings.Paths.PageSize;
			}
			if (settingsList.Contains(StringTable.dnq(18622)))
			{
				colorTypeBox.SelectedItem = settings.Paths.ColorType;
			}
			if (settingsList.Contains(StringTable.dnq(13918)))
			{
				colorModeCombo2.SelectedItem = settings.Paths.Resolution;
			}
		}

		[MethodImpl(MethodImplOptions.NoInlining)]
		private void ApplyStartupTabs()
		{
			try
			{
				LoadLocalizedLabels();
				// Filters.Items lists the tabs to remove at startup.
				string[] tabList = appConfig.Filters.Items;
				for (int pageIndex = 0; pageIndex < tabList.Length; pageIndex++)
				{
					string tabName = tabList[pageIndex];
					FlatTabControl.RemoveTabePage(tabName);
				}

				// The saved tab label is preferred, and the first remaining tab is the fallback.
				if (FlatTabControl.TabPages.ContainsKey(appConfig.Filters.Label))
				{
					FlatTabControl.SelectTab(appConfig.Filters.Label);
				}
				else if (FlatTabControl.TabCount > 0)
				{
					FlatTabControl.SelectTab(0);
				}

				documentView.PDFResolution = appConfig.Filters.Limit;

				if (FlatTabControl.SelectedTab != null)
				{
					// Running the selected tab's name as a command makes startup follow the same
					// path as a tab switch.
					HandleTabCommand(FlatTabControl.SelectedTab.Name);
				}
				else
				{
					// If no tab remains after removal, an error is shown instead.
					TwMessageBox.Show(ResourceStrings.LocalizedText29944, Application.ProductName, MessageBoxButtons.OK, MessageBoxIcon.Hand);
				}

				CollapseSideBar(appConfig.Filters.IsEnabled);
			}
			catch (Exception exception)
			{
				Logger.GetInstance().WriteMessage(StringTable.dnq(18644) + exception.Message + StringTable.dnq(8972) + exception.StackTrace, LogLevel.Info, true);
				// The message and stack trace are logged before the exception propagates to the
				// caller.
				throw exception;
			}
		}

		[MethodImpl(MethodImplOptions.NoInlining)]
		private void SetupTabPage(int tabIndex, string tabId, string tabText)
		{
			TabPage currentTabPage;
			string title;
			FeaturePanel panel;

			currentTabPage = FlatTabControl.TabPages[tabIndex];
			title = tabText;
			// The title of the existing page view is kept, and tabText is used only when the first
			// control is neither view type.
			if (currentTabPage.Controls[0] is TwPageView || currentTabPage.Controls[0] is TwImagePageView)
			{
				title = ((TwPageView)currentTabPage.Controls[0]).TitleText;
			}
			currentTabPage.Controls.Clear();
			currentTabPage.Padding = new Padding(0);

			panel = new FeaturePanel();
			panel.Dock = DockStyle.Fill;
			panel.Title = title;
			panel.SetCaption(tabId);
			currentTabPage.Controls.Add(panel);
			// Recording the index makes HandleTabCommand ignore commands for this tab.
			hiddenTabIndexes.Add(tabIndex);
		}
	}
}
