/*
 * Handles the main form's lifecycle, menu and image events, and carries scanned or imported images
 * onto the UI controls. OnWindowLoad gates setup on configured filter keys, fills in localized
 * captions and builds the button context menus; WireUpPageEvents can subscribe to the session, and
 * UnsubscribeFromSession undoes that subscription. Worker-thread events are marshaled through
 * Invoke or BeginInvoke using small helper objects that carry the form and event data, because a
 * MethodInvoker takes no arguments. Most handlers catch exceptions and log them, or show them in a
 * message box, instead of letting them propagate.
 */
using System;
using System.Collections.Generic;
using System.ComponentModel;
using System.Drawing;
using System.Windows.Forms;
using App.Camera;
using App.Configuration;
using Colors;
using Diagnostics2;
using ImageExport;
using Input;
using Localization;
using m;
using Messages;
using ScanEditor;
using Scanning;
using ScanSnapAutomation;
using BelreTo.Controls;
using BelreTo.Data;
using BelreTo.Forms;
using BelreTo.Utils;
using MivaToMain.Dialogs;

namespace MivaToNS
{
    /// <summary>
    ///     Class MivaTo.
    /// </summary>
    public partial class MivaTo : TwTabForm
    {
        #region Override Event

        protected override void OnFormClosing(FormClosingEventArgs e)
        {
            // The base call raises FormClosing to any subscribers before the joystick devices are
            // released and the hotkey monitor is disposed.
            base.OnFormClosing(e);
            JoystickManager.GetInstance().ReleaseDevices();
            if (hotkeyMonitor != null)
            {
                hotkeyMonitor.Dispose();
            }

            // Only a close the user starts, while continuous mode is on, goes on to end the whole
            // application. Closes from code or from Windows only shut this form.
            if (e.CloseReason == CloseReason.UserClosing)
            {
                //Check Continue Mode Setting
                if (IsContinousMode)
                {
                    ApplicationHost.asu().asz();
                    Application.Exit();
                }
            }
        }
        #endregion

        #region Event Handler

        private void HandleFormClosing(object sender, FormClosingEventArgs e)
        {
            // All cleanup steps share one try, so an exception in any step skips every step after
            // it; the error is logged and the close goes ahead.
            try
            {
                if (age != null)
                {
                    age.aag();
                    age.Close();
                }
                PlatformInfo.ClearTempFiles();
                SimpleChat.NET.Utils.Utils.RemoveTempImage();
                DocumentOpener.to();
                documentView.CancelLoad();
            }
            catch (Exception exp)
            {
                Logger.GetInstance().WriteMessage(StringTable.dnq(17706) + exp.Message, LogLevel.Error, true);
            }
        }

        /// <summary>
        /// 畫面讀取事件
        /// </summary>
        /// <param name="sender">啟動者</param>
        /// <param name="e">EventArgs</param>
        private void OnWindowLoad(object sender, EventArgs e)
        {
            // Each setup block runs only when the filter list accepts its key. The key checked
            // before WireUpPageEvents is the same tab key that method looks up again.
            if (appConfig.Filters.CanAdd(StringTable.dnq(17654)))
            {
                PopulateCombos();
            }

            if (appConfig.Filters.CanAdd(StringTable.dnq(17626)))
            {
                WireUpPageEvents();
            }

            leftPanel.Text = ResourceStrings.LocalizedText30150;
            cameraPanel.Text = ResourceStrings.LocalizedText30240;
            SubTitle = ResourceStrings.LocalizedText22954;
            Title = ResourceStrings.LocalizedText22984;
            documentView.AddDocumentButtonText = ResourceStrings.LocalizedText19316;

            // The menus are built last, once the captions are set. Each builder checks its own
            // flag and may return without attaching a menu.
            BuildContextMenu();
            BuildAllItemsMenu();
            BuildSelectionMenu();
        }
        #endregion

        #region Initial

        private void BuildSelectionMenu()
        {
            // This guard returns when the flag is true, the opposite way round from the guards in
            // BuildAllItemsMenu and HandleImageImport.
            if (StringTable.dnp(148))
            {
                return;
            }

            var imageMenu = new ContextMenu();
            // MenuItems.Add(string) creates the item, puts it in the collection and returns it, so
            // the returned item can be wired to a handler.
            MenuItem firstItem = imageMenu.MenuItems.Add(StringTable.dnq(17754));
            MenuItem secondItem = imageMenu.MenuItems.Add(StringTable.dnq(17806));
            MenuItem thirdItem = imageMenu.MenuItems.Add(StringTable.dnq(17852));

            // Menu order maps to handlers in reverse letter order: the first item imports in
            // Color, the second in BlackWhite and the third in Gray.
            firstItem.Click += OnSelectedActionC;
            secondItem.Click += OnSelectedActionB;
            thirdItem.Click += OnSelectedActionA;

            imageMenu.MenuItems.Add(firstItem);
            imageMenu.MenuItems.Add(secondItem);
            imageMenu.MenuItems.Add(thirdItem);
            removeButton.ContextMenu = imageMenu;
        }

        private void BuildAllItemsMenu()
        {
            if (!StringTable.dnp(152))
            {
                return;
            }

            var imageMenu = new ContextMenu();
            MenuItem firstItem = imageMenu.MenuItems.Add(StringTable.dnq(17912));
            MenuItem secondItem = imageMenu.MenuItems.Add(StringTable.dnq(17954));
            MenuItem thirdItem = imageMenu.MenuItems.Add(StringTable.dnq(17990));

            // Same mapping as the selection menu, but these handlers pass every item in ImageList
            // rather than only the selected ones.
            firstItem.Click += OnAllActionC;
            secondItem.Click += OnAllActionB;
            thirdItem.Click += OnAllActionA;

            imageMenu.MenuItems.Add(firstItem);
            imageMenu.MenuItems.Add(secondItem);
            imageMenu.MenuItems.Add(thirdItem);
            allButton.ContextMenu = imageMenu;
        }

        #endregion Initial

        #region ContextMenu Action

        private void OnSelectedActionA(object sender, EventArgs e)
        {
            ImportImages(ImageList.SelectedItems, ColorType.Gray);
        }

        private void OnSelectedActionB(object sender, EventArgs e)
        {
            ImportImages(ImageList.SelectedItems, ColorType.BlackWhite);
        }

        private void OnSelectedActionC(object sender, EventArgs e)
        {
            ImportImages(ImageList.SelectedItems, ColorType.Color);
        }

        private void OnAllActionA(object sender, EventArgs e)
        {
            ImportImages(ImageList.Items, ColorType.Gray);
        }

        private void OnAllActionB(object sender, EventArgs e)
        {
            ImportImages(ImageList.Items, ColorType.BlackWhite);
        }

        private void OnAllActionC(object sender, EventArgs e)
        {
            ImportImages(ImageList.Items, ColorType.Color);
        }

        #endregion ContextMenu Action

        #region Post Scan Processing

        private void OnRunPostScanClick(object sender, EventArgs e)
        {
            RunPostScanProcessing();
        }

        private void RunPostScanProcessing()
        {
            // When the display setting is visible, the active backend processes the images.
            // Otherwise the preview and list are only refreshed on the UI thread.
            if (appConfig.Display.IsVisible)
            {
                ProcessImages();
            }
            else
            {
                UpdatePreviewAndList();
            }
        }

        private void ProcessImages()
        {
            try
            {
                ((ImageProcessor)GetActiveBackend()).cfs();
            }
            catch (Exception exp)
            {
                // If the active backend is not an ImageProcessor, the cast throws
                // InvalidCastException, which is logged here.
                Logger.GetInstance().WriteMessage(StringTable.dnq(18040) + exp.Message, LogLevel.Error, true);
            }
        }

        private void UpdatePreviewAndList()
        {
            try
            {
                // Invoke is synchronous, so the preview image is added before the list scrolls to
                // the newest entry.
                previewBox.Invoke(new MethodInvoker(AddPreviewImage));
                ImageList.Invoke(new MethodInvoker(ScrollToLatestImage));
            }
            catch (Exception exp)
            {
                Logger.GetInstance().WriteMessage(StringTable.dnq(18088) + exp.Message, LogLevel.Error, true);
            }
        }

        private void HandleDataReceived(object sender, ImageEventArgs e)
        {
            // The state object carries this form and the event data into AddScannedImage, because
            // a MethodInvoker delegate cannot take parameters.
            var state = new ImageSelectionState();
            state.Owner = this;
            state.Image = e;
            try
            {
                // Both calls run in turn on the list's UI thread and block the caller until each
                // finishes. The image is added first, then the list scrolls to the last item.
                ImageList.Invoke(new MethodInvoker(state.AddScannedImage));
                ImageList.Invoke(new MethodInvoker(ScrollToLastItem));
            }
            catch (Exception exp)
            {
                Logger.GetInstance().WriteMessage(StringTable.dnq(18132) + exp.Message, LogLevel.Error, true);
            }
        }

        private void ClearPreview()
        {
            previewBox.BackgroundImage = null;
        }

        private void ShowPreviewAsync(object sender, ImageEventArgs e)
        {
            var updater = new BackgroundImageUpdater();
            updater.Owner = this;
            updater.Image = e;
            try
            {
                // The lock is held only while BeginInvoke posts the update. ApplyBackgroundImage
                // runs later on the UI thread, outside the lock.
                lock (pendingResult)
                {
                    previewBox.BeginInvoke(new Action(updater.ApplyBackgroundImage));
                }
            }
            catch (Exception exp)
            {
                // Unlike the other handlers, this log entry also includes the stack trace.
                Logger.GetInstance().WriteMessage(StringTable.dnq(18212) + exp.Message + StringTable.dnq(8972) + exp.StackTrace, LogLevel.Error, true);
            }
        }

        private void HandleImageImport(object sender, ImagesEventArgs e)
        {
            if (!StringTable.dnp(156))
            {
                return;
            }

            var worker = new ImageBatchWorker();
            worker.Owner = this;
            worker.ImageArgs = e;
            // An empty batch returns here, before any dialog or worker is created. For five images
            // the dialog maximum would be 5.
            if (worker.ImageArgs.Data.Count <= 0)
            {
                return;
            }

            worker.waitDialog = new WaitDialog();
            worker.waitDialog.SetMessage(ResourceStrings.LocalizedText30830);
            worker.waitDialog.SetMaximum(worker.ImageArgs.Data.Count);

            var backgroundWorker = new BackgroundWorker();
            backgroundWorker.DoWork += worker.LoadImagesInBackground;
            // The worker starts before ShowDialog, because ShowDialog blocks this method until the
            // dialog closes. The list scrolls only after that.
            backgroundWorker.RunWorkerAsync();

            worker.waitDialog.StartPosition = FormStartPosition.CenterParent;
            worker.waitDialog.ShowDialog(this);
            ImageList.Invoke(new MethodInvoker(ScrollToNewest));
        }

        #endregion Post Scan Processing

        #region Main Image Page Object Events

        private void WireUpPageEvents()
        {
            // If the page with this key is not in the tab control, none of the page events are
            // subscribed.
            if (!FlatTabControl.TabPages.ContainsKey(StringTable.dnq(17626)))
            {
                return;
            }

            MobilePage1.OnCustomButtonClick += OnCustomButtonClicked;
            ImageView.OnImageCountChanged += OnImageCountChanged;
            ImageView.OnAddSelected += AddSelectedImages;
            // The session is connected at load only when the interactive setting is on. Otherwise
            // OnCustomButtonClicked connects it on demand.
            if (appConfig.Colors.interactive)
            {
                ConnectToSession();
            }
        }

        private void OnPageLeave(object sender, EventArgs e)
        {
            UnsubscribeFromSession();
        }

        private void AddSelectedImages(object sender, ImagesEventArgs e)
        {
            foreach (IImageInfo imageInfo in e.Data)
            {
                // Images are added on the calling thread. Only the final scroll is marshaled to
                // the list's UI thread.
                ImageList.AddImage(imageInfo);
            }
            ImageList.Invoke(new MethodInvoker(ScrollToFinal));
        }

        private void OnImageCountChanged(object sender, ImageCountEventArgs e)
        {
            // Nothing happens while images remain. When the count drops to zero, tab index 1 is
            // selected, through Invoke if the event came from another thread.
            if (ImageView.ImageCount > 0)
            {
                return;
            }

            if (InvokeRequired)
            {
                Invoke(new MethodInvoker(SelectSecondTab));
            }
            else
            {
                TabStrip.SelectTab(1);
            }
        }

        private void OnCustomButtonClicked(object sender, EventArgs e)
        {
            ConnectToSession();
        }

        private void ConnectToSession()
        {
            if (!StringTable.dnp(160))
            {
                return;
            }

            try
            {
                // Removing the handler before adding it keeps one subscription, even when the load
                // path and a button click both connect.
                SessionManager.beb().ebt -= OnSessionEvent;
                SessionManager.beb().ebt += OnSessionEvent;
                SessionManager.beb().bec();
                // The title joins two localized strings and two table strings with this machine's
                // network name.
                ImageView.TitleText = ResourceStrings.LocalizedText20730 + StringTable.dnq(18292) + ResourceStrings.LocalizedText29878 + StringTable.dnq(50) + Environment.MachineName;
                TabStrip.SelectTab(1);
            }
            catch (ScanException)
            {
                // A ScanException shows a fixed localized message; any other exception shows its
                // own message.
                TwMessageBox.Show(ResourceStrings.LocalizedText28378, Application.ProductName, MessageBoxButtons.OK, MessageBoxIcon.Hand);
            }
            catch (Exception exp)
            {
                TwMessageBox.Show(exp.Message, Application.ProductName, MessageBoxButtons.OK, MessageBoxIcon.Hand);
            }
        }

        private void UnsubscribeFromSession()
        {
            SessionManager.beb().ebt -= OnSessionEvent;
            // The handler is detached before bed() runs, and the view then goes back to the first
            // tab.
            SessionManager.beb().bed();
            TabStrip.SelectTab(0);
        }

        private void OnSessionEvent(object sender, ImageEventArgs e)
        {
            var applier = new BitmapApplier();
            applier.Owner = this;
            applier.Image = e;
            // From a worker thread the bitmap is handed to the UI thread through the applier. On
            // the UI thread it is stored directly, and the cast throws if the image is not a
            // Bitmap.
            if (InvokeRequired)
            {
                Invoke(new MethodInvoker(applier.ShowBitmap));
            }
            else
            {
                StoreScannedImage((Bitmap)applier.Image.Image);
            }
        }

        private void StoreScannedImage(Bitmap bitmap)
        {
            // Tab index 1 is selected before the image is stored, whichever branch follows.
            TabStrip.SelectTab(1);
            // When flag awv is off, the bitmap goes straight to the image view; otherwise it is
            // stored as bytes under a new GUID key and passed to ImportImages.
            if (!ConfigStore.Create().Colors.silent)
            {
                ImageView.AddImage(bitmap);
                return;
            }

            var items = new List<StorageItem>();
            // A new GUID per image gives each stored byte array its own key in the document
            // manager. The StorageItem keeps that key and a null Image, not the bitmap itself.
            Guid id = Guid.NewGuid();
            string key = id.ToString();
            documentManager.SetObject(key, TwUtil.ImageToByte(bitmap));
            items.Add(new StorageItem(documentManager, key, (Image)null));
            ImportImages(items);
        }

        private void OnImageIdSelected(object sender, TwImageEventArgs e)
        {
            EditImage(e.ImageId);
        }

        /// <summary>
        /// 多頁物件頁籤切換
        /// </summary>
        /// <param name="sender">觸發者</param>
        /// <param name="e">EventArgs</param>
        private void OnTabSelected(object sender, EventArgs e)
        {
            // The selected tab's Name, not its index, is passed on as the command key.
            string tabName = FlatTabControl.SelectedTab.Name;
            HandleTabCommand(tabName);
        }
        #endregion

    }
}
