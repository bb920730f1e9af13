/*
 * Helpers for the MivaTo form that connect worker threads with the form's controls. Small methods
 * hand their work to RunPostScanProcessing, ProcessImages or ImageList.ScrollToEnd. Nested state
 * classes hold values for the delegates they expose, and reach the form through chained Owner
 * references. Their fields must be set before the method is handed to a delegate, since the
 * methods read them without null checks. The background workers wait 200 ms, move list and dialog
 * updates onto the form thread with Invoke or BeginInvoke, and finish by closing their WaitDialog.
 */
using System;
using System.ComponentModel;
using System.Drawing;
using System.IO;
using System.Runtime.CompilerServices;
using System.Threading;
using System.Windows.Forms;
using a;
using Colors;
using Messages;
using ScanEditor;
using MivaToMain.Scanning;
using BelreTo.Controls;
using BelreTo.Forms;
using MivaToMain.Dialogs;

namespace MivaToNS
{
    public partial class MivaTo : TwTabForm
    {
        /// <summary>
        /// Reload, refresh and rebuild requests all run the same RunPostScanProcessing; nothing
        /// here differs between them.
        /// </summary>
        [MethodImpl(MethodImplOptions.NoInlining)]
        private void RequestReload()
        {
            RunPostScanProcessing();
        }

        [MethodImpl(MethodImplOptions.NoInlining)]
        private void RequestRefresh()
        {
            RunPostScanProcessing();
        }

        /// <summary>
        /// Invoke runs AddAllImages on the thread that owns ImageList, so this can be called from a
        /// worker thread; it blocks until ProcessImages returns.
        /// </summary>
        [MethodImpl(MethodImplOptions.NoInlining)]
        private void InvokeAddAllImages()
        {
            ImageList.Invoke(new MethodInvoker(AddAllImages));
        }

        [MethodImpl(MethodImplOptions.NoInlining)]
        private void AddAllImages()
        {
            // Passes the whole item collection, whereas AddSelectedImages passes only
            // SelectedItems to the same ProcessImages.
            ProcessImages(ImageList.Items);
        }

        [MethodImpl(MethodImplOptions.NoInlining)]
        private void InvokeAddSelectedImages()
        {
            ImageList.Invoke(new MethodInvoker(AddSelectedImages));
        }

        [MethodImpl(MethodImplOptions.NoInlining)]
        private void AddSelectedImages()
        {
            ProcessImages(ImageList.SelectedItems);
        }

        [MethodImpl(MethodImplOptions.NoInlining)]
        private void RequestRebuild()
        {
            RunPostScanProcessing();
        }

        /// <summary>
        /// Adds the preview only when there is one and both of its dimensions are positive;
        /// otherwise it returns and nothing is added.
        /// </summary>
        [MethodImpl(MethodImplOptions.NoInlining)]
        private void AddPreviewImage()
        {
            if (previewBox.BackgroundImage == null)
            {
                return;
            }

            if (previewBox.BackgroundImage.Width <= 0)
            {
                return;
            }

            if (previewBox.BackgroundImage.Height <= 0)
            {
                return;
            }

            ImageList.AddImage(previewBox.BackgroundImage);
        }

        /// <summary>
        /// This helper and the other scroll helpers below all do the same thing: move the image
        /// list to its last entry.
        /// </summary>
        [MethodImpl(MethodImplOptions.NoInlining)]
        private void ScrollToLatestImage()
        {
            ImageList.ScrollToEnd();
        }

        [MethodImpl(MethodImplOptions.NoInlining)]
        private void ScrollToLastItem()
        {
            ImageList.ScrollToEnd();
        }

        [MethodImpl(MethodImplOptions.NoInlining)]
        private void ScrollToNewest()
        {
            ImageList.ScrollToEnd();
        }

        [MethodImpl(MethodImplOptions.NoInlining)]
        private void ScrollToFinal()
        {
            ImageList.ScrollToEnd();
        }

        [MethodImpl(MethodImplOptions.NoInlining)]
        private void SelectSecondTab()
        {
            TabStrip.SelectTab(1);
        }

        [MethodImpl(MethodImplOptions.NoInlining)]
        private void ScrollListToEnd()
        {
            ImageList.ScrollToEnd();
        }

        [MethodImpl(MethodImplOptions.NoInlining)]
        private void ScrollTailIntoView()
        {
            ImageList.ScrollToEnd();
        }

        /// <summary>
        /// Applies the custom data stored on image imageId to each other image in the list, then
        /// removes that data and closes the wait dialog.
        /// </summary>
        private sealed class ImageLoadWorker
        {
            public Form mainForm;
            public int imageId;
            public WaitDialog waitDialog;
            public MivaTo Owner;

            [MethodImpl(MethodImplOptions.NoInlining)]
            internal void DoLoadImages(object sender, DoWorkEventArgs e)
            {
                Thread.Sleep(200);

                // A single ImageIndexState is reused for every pass. Invoke blocks until
                // ProcessImageItem has read Index, so the loop's increment cannot come first.
                var state = new ImageIndexState();
                state.Parent = this;
                // For example, with three items and imageId 1, items 0 and 2 receive the filter
                // and the dialog is set to 1, 2, then 3.
                for (state.Index = 0; state.Index < Owner.ImageList.Items.Count; state.Index++)
                {
                    mainForm.Invoke(new Action(state.ProcessImageItem));
                }

                // Runs after the loop, because each ProcessImageItem call reads imageId's custom
                // data again.
                mainForm.Invoke(new Action(FinishLoadImages));
            }

            [MethodImpl(MethodImplOptions.NoInlining)]
            internal void FinishLoadImages()
            {
                // The custom data can only be removed once every item has been filtered, since the
                // filter source is fetched per item.
                Owner.ImageList.RemoveImageCustomData(imageId);
                Owner.ImageList.UpdateImageControls();
                waitDialog.Close();
            }
        }

        private sealed class ImageIndexState
        {
            public int Index;
            public ImageLoadWorker Parent;

            [MethodImpl(MethodImplOptions.NoInlining)]
            internal void ProcessImageItem()
            {
                // Skips the image that holds the filter data, so it is not applied to itself.
                if (Index != Parent.imageId)
                {
                    Parent.Owner.ApplyImageFilter(Index, Parent.Owner.ImageList.GetImageCustomData(Parent.imageId));
                }

                // Index + 1 makes progress count completed items, from 1 up to Items.Count.
                Parent.waitDialog.SetValue(Index + 1);
            }
        }

        private sealed class ImageSelectionState
        {
            public ImageEventArgs Image;
            public MivaTo Owner;

            [MethodImpl(MethodImplOptions.NoInlining)]
            internal void AddScannedImage()
            {
                Owner.ImageList.AddImage(Image.Image);
            }
        }

        private sealed class BackgroundImageUpdater
        {
            public ImageEventArgs Image;
            public MivaTo Owner;

            [MethodImpl(MethodImplOptions.NoInlining)]
            internal void ApplyBackgroundImage()
            {
                // The layout from age is copied onto the preview box only when it differs.
                if (Owner.age.GetImageLayout() != Owner.previewBox.BackgroundImageLayout)
                {
                    Owner.previewBox.BackgroundImageLayout = Owner.age.GetImageLayout();
                }

                // An image taller or wider than the box switches to Zoom unless Stretch is set.
                // For example, an 800x600 image in a 640x480 box with Tile becomes Zoom, while a
                // 300x200 image keeps Tile.
                if (Owner.previewBox.BackgroundImageLayout != ImageLayout.Stretch)
                {
                    if (Image.Image.Height > Owner.previewBox.Height || Image.Image.Width > Owner.previewBox.Width)
                    {
                        Owner.previewBox.BackgroundImageLayout = ImageLayout.Zoom;
                    }
                }

                Owner.previewBox.BackgroundImage = Image.Image;
            }
        }

        private sealed class ImageBatchWorker
        {
            public ImagesEventArgs ImageArgs;
            public WaitDialog waitDialog;
            public MivaTo Owner;

            [MethodImpl(MethodImplOptions.NoInlining)]
            internal void LoadImagesInBackground(object sender, DoWorkEventArgs e)
            {
                var reporter = new ProgressReporter();
                reporter.Owner = this;
                // Starts at 1, so the first report after the first queued image shows 1.
                reporter.progress = 1;

                Thread.Sleep(200);

                foreach (IImageInfo imageInfo in ImageArgs.Data)
                {
                    var adder = new ImageItemAdder();
                    adder.Owner = reporter;
                    adder.imageInfo = imageInfo;
                    // A new ImageItemAdder is made for each item, so each call queued by
                    // BeginInvoke keeps its own imageInfo; the worker does not wait for the add.
                    Owner.ImageList.BeginInvoke(new Action(adder.AddImageItem));

                    // The progress delegate is created once and reused for every item.
                    if (reporter.ProgressAction == null)
                    {
                        reporter.ProgressAction = new Action(reporter.ReportProgress);
                    }

                    // Invoke blocks, so each progress update and its increment finish before the
                    // next item is queued.
                    waitDialog.Invoke(reporter.ProgressAction);
                }

                // Closing is queued with BeginInvoke, so the worker returns without waiting for
                // the dialog to close.
                waitDialog.BeginInvoke(new Action(CloseWaitDialog));
            }

            [MethodImpl(MethodImplOptions.NoInlining)]
            internal void CloseWaitDialog()
            {
                waitDialog.Close();
            }
        }

        private sealed class ImageItemAdder
        {
            public IImageInfo imageInfo;
            public ProgressReporter Owner;

            [MethodImpl(MethodImplOptions.NoInlining)]
            internal void AddImageItem()
            {
                // The Owner chain goes adder, then ProgressReporter, then ImageBatchWorker, then
                // the form.
                Owner.Owner.Owner.ImageList.AddImage(imageInfo);
            }
        }

        private sealed class ProgressReporter
        {
            public int progress;
            public ImageBatchWorker Owner;
            public Action ProgressAction;

            [MethodImpl(MethodImplOptions.NoInlining)]
            internal void ReportProgress()
            {
                // Shows the current value and then increments it; with three images the dialog
                // shows 1, 2, 3.
                Owner.waitDialog.SetValue(progress);
                progress++;
            }
        }

        private sealed class BitmapApplier
        {
            public ImageEventArgs Image;
            public MivaTo Owner;

            [MethodImpl(MethodImplOptions.NoInlining)]
            internal void ShowBitmap()
            {
                // The cast throws InvalidCastException if the event's image is not a Bitmap.
                Owner.StoreScannedImage((Bitmap)Image.Image);
            }
        }

        private sealed class ScannerDiscoveryWorker
        {
            public Form mainForm;
            public WaitDialog waitDialog;
            public MivaTo Owner;

            [MethodImpl(MethodImplOptions.NoInlining)]
            internal void DiscoverScanners(object sender, DoWorkEventArgs e)
            {
                Thread.Sleep(200);

                try
                {
                    var updater = new ScannerListUpdater();
                    updater.Owner = this;
                    // GetScannerNames runs on the worker thread; only applying the list to the
                    // form goes through Invoke.
                    updater.scannerList = ScannerRegistry.GetInstance().GetScannerNames();
                    mainForm.Invoke(new Action(updater.ApplyScannerList));
                }
                catch (Exception ex)
                {
                    Diagnostics2.Logger.GetInstance().WriteMessage(Localization.StringTable.GetString(26104) + ex.Message, Diagnostics2.LogLevel.Info, true);
                    TwMessageBox.Show(ResourceStrings.LocalizedText27584, Application.ProductName, MessageBoxButtons.OK, MessageBoxIcon.Error);
                }

                // Placed after try/catch, so the wait dialog closes whether discovery succeeded or
                // failed.
                mainForm.Invoke(new Action(CloseDialog));
            }

            [MethodImpl(MethodImplOptions.NoInlining)]
            internal void CloseDialog()
            {
                waitDialog.Close();
            }
        }

        private sealed class ScannerListUpdater
        {
            public string[] scannerList;
            public ScannerDiscoveryWorker Owner;

            [MethodImpl(MethodImplOptions.NoInlining)]
            internal void ApplyScannerList()
            {
                Owner.Owner.LoadScannerList(scannerList);
            }
        }

        /// <summary>
        /// Does the same as ScannerListUpdater but holds the form directly instead of going through
        /// a discovery worker.
        /// </summary>
        private sealed class ScannerListAssigner
        {
            public string[] scannerList;
            public MivaTo Owner;

            [MethodImpl(MethodImplOptions.NoInlining)]
            internal void ApplyScannerListDirect()
            {
                Owner.LoadScannerList(scannerList);
            }
        }

        private sealed class FileOpenContext
        {
            public string filePath;
            public MivaTo Owner;

            [MethodImpl(MethodImplOptions.NoInlining)]
            internal void ShowImageFile()
            {
                // Only the first child control is disposed, and this happens before the existence
                // check, so a missing file still clears the preview panel.
                if (Owner.leftPanel.Controls.Count > 0)
                {
                    Owner.leftPanel.Controls[0].Dispose();
                }

                if (!File.Exists(filePath))
                {
                    return;
                }

                // Image.FromFile keeps the file locked until the image is disposed.
                Image image = Image.FromFile(filePath);
                var pictureBox = new TwSelectablePictureBox();
                pictureBox.Size = ImageHelpers.CalculateFitSize(Owner.leftPanel.Size, image.Size, 10);
                pictureBox.Location = ImageHelpers.CalculateCenteredOffset(Owner.leftPanel.Size, pictureBox.Size);
                Diagnostics2.Logger.GetInstance().WriteMessage(Localization.StringTable.GetString(68702), Diagnostics2.LogLevel.Info, true);
                pictureBox.BackgroundImageLayout = ImageLayout.Zoom;
                pictureBox.BackgroundImage = image;
                pictureBox.Invalidate();
                Diagnostics2.Logger.GetInstance().WriteMessage(Localization.StringTable.GetString(68744), Diagnostics2.LogLevel.Info, true);
                Owner.leftPanel.Controls.Add(pictureBox);
                Owner.leftPanel.Resize += new EventHandler(Owner.LayoutPreview);
                Diagnostics2.Logger.GetInstance().WriteMessage(Localization.StringTable.GetString(68786), Diagnostics2.LogLevel.Info, true);
                // The path is added to the image list only after the preview picture box is in
                // place.
                Owner.ImageList.AddImage(filePath);
                Diagnostics2.Logger.GetInstance().WriteMessage(Localization.StringTable.GetString(68828), Diagnostics2.LogLevel.Info, true);
            }
        }

        /// <summary>
        /// This context and ScannerSelectionContext both forward a captured scanner name to
        /// ApplyScannerSelection.
        /// </summary>
        private sealed class ScanStartContext
        {
            public string source;
            public MivaTo Owner;

            [MethodImpl(MethodImplOptions.NoInlining)]
            internal void SelectSource()
            {
                Owner.ApplyScannerSelection(source);
            }
        }

        private sealed class ScannerSelectionContext
        {
            public string selectedScannerName;
            public MivaTo Owner;

            [MethodImpl(MethodImplOptions.NoInlining)]
            internal void SelectScanner()
            {
                Owner.ApplyScannerSelection(selectedScannerName);
            }
        }

        private sealed partial class PreviewScanWorker
        {
            public Form mainForm;
            /// <summary>
            /// Passed unchanged to StartScan to choose between a preview scan and a full scan.
            /// </summary>
            public bool preview;
            public WaitDialog waitDialog;
            public MivaTo Owner;

            [MethodImpl(MethodImplOptions.NoInlining)]
            internal void DoPreviewScan(object sender, DoWorkEventArgs e)
            {
                Thread.Sleep(200);

                try
                {
                    // The scan itself runs on the form thread. Invoke rethrows its exceptions on
                    // this worker thread, where the catch below logs them and shows an error box.
                    mainForm.Invoke(new Action(ScanAndPreview));
                }
                catch (Exception ex)
                {
                    Diagnostics2.Logger.GetInstance().WriteMessage(Localization.StringTable.GetString(26104) + ex.Message, Diagnostics2.LogLevel.Info, true);
                    TwMessageBox.Show(ResourceStrings.LocalizedText27584, Application.ProductName, MessageBoxButtons.OK, MessageBoxIcon.Error);
                }

                // Closes the wait dialog after the scan call returns or fails.
                mainForm.Invoke(new Action(CloseWaitDialog));
            }

            [MethodImpl(MethodImplOptions.NoInlining)]
            internal void ScanAndPreview()
            {
                // Options are built at call time, so they reflect the form's settings when the
                // scan starts.
                ScanOptions options = Owner.BuildScanOptions();
                ScannerRegistry.GetInstance().StartScan(options, preview);
            }
        }
    }
}
