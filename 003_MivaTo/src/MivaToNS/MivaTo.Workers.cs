/*
 * Background-work helpers for the form: ScanWorker collects the form's scan settings on the UI
 * thread, saves them, and passes them to DocumentOpener.tp with the form's LoadImageFile as a
 * callback. ImportWorker exports the items in an ImportContext and forwards progress to the wait
 * dialog. Each DoWork handler catches any exception and reports it with a log entry and a message
 * box. It then closes the wait dialog through Invoke on the main form.
 */
using System;
using System.Collections.Generic;
using System.ComponentModel;
using System.Runtime.CompilerServices;
using System.Windows.Forms;
using MivaToMain.Dialogs;
using BelreTo.Forms;
using BelreTo.Data;
using ScanSnapAutomation;
using Diagnostics2;
using Messages;
using Localization;

namespace MivaToNS
{
	public partial class MivaTo : TwTabForm
	{
		private sealed partial class PreviewScanWorker
		{
			[MethodImpl(MethodImplOptions.NoInlining)]
			internal void CloseWaitDialog()
			{
				waitDialog.Close();
			}
		}
		private sealed class ScanWorker
		{
			public Form mainForm;
			public WaitDialog waitDialog;
			public MivaTo Owner;
			[MethodImpl(MethodImplOptions.NoInlining)]
			internal void ScanInBackground(object sender, DoWorkEventArgs e)
			{
				System.Threading.Thread.Sleep(200);
				try
				{
					ScanOptionsBuilder optionsBuilder = new ScanOptionsBuilder();
					optionsBuilder.Parent = this;
					optionsBuilder.scanSnapUIOptions = new ScanSettings2();
					// ApplyUiOptions reads WinForms controls, so it runs through Invoke on the UI
					// thread. Invoke waits for it to return, so the settings are filled and saved
					// before tp receives them.
					mainForm.Invoke(new Action(optionsBuilder.ApplyUiOptions));
					// LoadImageFile is wrapped in a DocumentOpener.bp delegate and handed to tp
					// along with the saved settings.
					DocumentOpener.tp(optionsBuilder.scanSnapUIOptions, new DocumentOpener.bp(Owner.LoadImageFile), null);
				}
				catch (Exception ex)
				{
					Logger.GetInstance().WriteMessage(StringTable.dnq(26104) + ex.Message, LogLevel.Error, true);
					TwMessageBox.Show(ResourceStrings.LocalizedText27584, Application.ProductName, MessageBoxButtons.OK, MessageBoxIcon.Hand);
				}
				// This sits outside the try block, so the wait dialog closes after both success
				// and failure.
				mainForm.Invoke(new Action(CloseWaitDialog));
			}
			[MethodImpl(MethodImplOptions.NoInlining)]
			internal void CloseWaitDialog()
			{
				waitDialog.Close();
			}
		}
		private sealed class ScanOptionsBuilder
		{
			public ScanWorker Parent;
			public ScanSettings2 scanSnapUIOptions;
			[MethodImpl(MethodImplOptions.NoInlining)]
			internal void ApplyUiOptions()
			{
				// SelectedItem.ToString() throws when a combo has no selection. That exception
				// reaches the catch block in ScanInBackground and the scan is abandoned.
				scanSnapUIOptions.Side = Parent.Owner.formatCombo.SelectedItem.ToString();
				scanSnapUIOptions.ColorMode = Parent.Owner.colorModeCombo.SelectedItem.ToString();
				scanSnapUIOptions.ContinueScan = Parent.Owner.autoCropCheck.Value.ToString();
				scanSnapUIOptions.PaperSize = Parent.Owner.paperSizeCombo.SelectedItem.ToString();
				scanSnapUIOptions.Resolution = Parent.Owner.resolutionCombo.SelectedItem.ToString();
				scanSnapUIOptions.SkipBlankPages = Parent.Owner.duplexCheck.Value.ToString();
				scanSnapUIOptions.Compression = Parent.Owner.brightnessTrack.Value.ToString();
				scanSnapUIOptions.AutomaticRotation = Parent.Owner.autoRotateBox.Value.ToString();
				// SaveSettings runs only after every property has been assigned, so the saved
				// state matches the current controls.
				scanSnapUIOptions.SaveSettings();
			}
		}
		/// <summary>
		/// Holds the color type, the items and the form that one import run needs; ImportWorker
		/// reaches the form through it.
		/// </summary>
		private sealed class ImportContext
		{
			public ImageExport.ColorType colorType;
			public List<StorageItem> itemsToImport;
			public MivaTo Owner;
		}
		private sealed class ImportWorker
		{
			public Form mainForm;
			public WaitDialog waitDialog;
			public MivaTo.ImportContext Owner;
			[MethodImpl(MethodImplOptions.NoInlining)]
			internal void ImportInBackground(object sender, DoWorkEventArgs e)
			{
				System.Threading.Thread.Sleep(200);
				try
				{
					// ReportProgress is given to the exporter as its Action<int> progress
					// callback.
					ImageExport.ImageExporter exporter = new ImageExport.ImageExporter(Owner.colorType, new Action<int>(ReportProgress));
					exporter.ExportImages(Owner.itemsToImport);
				}
				catch (Exception ex)
				{
					TwMessageBox.Show(StringTable.dnq(68870) + ex.Message, Application.ProductName, MessageBoxButtons.OK, MessageBoxIcon.Asterisk);
					Logger.GetInstance().WriteMessage(StringTable.dnq(68914) + ex.Message, LogLevel.Error, true);
					Logger.GetInstance().WriteMessage(StringTable.dnq(68914) + ex.StackTrace, LogLevel.Error, true);
				}
				// Runs after success or failure, so the dialog is closed and NotifyImportFolder is called
				// in both cases.
				mainForm.Invoke(new Action(CloseAndComplete));
			}
			[MethodImpl(MethodImplOptions.NoInlining)]
			internal void ReportProgress(int progress)
			{
				// Each call builds its own reporter, so the value marshalled to the UI thread is
				// the one passed in this call.
				MivaTo.ProgressReporter2 reporter = new MivaTo.ProgressReporter2();
				reporter.Owner = this;
				reporter.progress = progress;
				// Invoke runs UpdateProgress on the dialog's thread and blocks until SetValue
				// returns.
				waitDialog.Invoke(new Action(reporter.UpdateProgress));
			}
			[MethodImpl(MethodImplOptions.NoInlining)]
			internal void CloseAndComplete()
			{
				// The dialog is closed before NotifyImportFolder runs.
				waitDialog.Close();
				Owner.Owner.NotifyImportFolder();
			}
		}
		private sealed class ProgressReporter2
		{
			public MivaTo.ImportWorker Owner;
			public int progress;
			[MethodImpl(MethodImplOptions.NoInlining)]
			internal void UpdateProgress()
			{
				Owner.waitDialog.SetValue(progress);
			}
		}
	}
}
