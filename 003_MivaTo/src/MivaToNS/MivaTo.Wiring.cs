using System;
using System.Collections.Generic;
using System.ComponentModel;
using System.Windows.Forms;
using a;
using App.Configuration;
using App.Filtering;
using BelreTo.Data;
using BelreTo.Forms;
using DocumentBridge;
using Input;
using Messages;
using MivaToMain.Dialogs;
using MivaToMain.Scanning;

namespace MivaToNS
{
    /// <summary>
    /// The members of the window that no file held: its constructor with the wiring that its
    /// designer leaves out, the designer's handlers, the scan options and the import.
    /// </summary>
    public partial class MivaTo : TwTabForm
    {
        /// <summary>
        /// Builds the window with its settings and document manager, and joins the handlers of
        /// the strip, the pages, the tabs, the side bar and the scanners.
        /// </summary>
        public MivaTo()
        {
            pendingResult = new object();
            appConfig = ConfigStore.Create();
            hotkeyMonitor = new HotkeyMonitor();
            InitializeComponent();
            documentManager = DocumentManagerFactory.CreateDocumentManager();
            ImageList.DocumentManager = documentManager;
            ImageView.DocumentManager = documentManager;
            documentView.DocumentManager = documentManager;
            ImageList.OnItemEditClick += OnImageIdSelected;
            ImageList.OnItemDoubleClick += OnImageIdSelected;
            ImageList.OnItemSelectedChanged += UpdateRemoveButton;
            ImageList.OnItemCountChanged += UpdateClearButton;
            documentView.OnAddSelected += HandleImageImport;
            tabSettingsPage.Leave += OnPageLeave;
            FlatTabControl.SelectedIndexChanged += OnTabSelected;
            FlatTabControl.SelectedIndexChanged += OnSelectedTabChanged;
            LocationChanged += OnLayoutChanged;
            Resize += OnFormResized;
            SideBarButtonClick += OnActionClicked;
            SideBarToggled += OnSideBarToggled;
            FormClosing += HandleFormClosing;
            cropCombo.SelectedIndexChanged += StartScan;
            ScannerRegistry.GetInstance().ImageReady += HandleImageReady;
            ScannerRegistry.GetInstance().PageScanned += AddThumbnail;
            JoystickManager.GetInstance().DeviceChanged += RunPostScanProcessing;
        }

        /// <summary>Shown: the start-up steps; a joystick button then takes a picture.</summary>
        private void OnWindowShown(object sender, EventArgs e)
        {
            ApplyStartupTabs();
            UpdateWindowIcon();
            InitializeSource();
            SubscribeHotkeys();
            JoystickManager.GetInstance().InitializeDevices();
        }

        /// <summary>A click on the DirectX camera view takes a picture.</summary>
        private void OnCameraControlClick(object sender, EventArgs e)
        {
            RunPostScanProcessing();
        }

        /// <summary>A click on the camera preview takes a picture.</summary>
        private void OnPreviewBoxClick(object sender, EventArgs e)
        {
            RunPostScanProcessing();
        }

        /// <summary>Files dropped on the Documents tab are added to it.</summary>
        private void OnDocumentsDragDrop(object sender, DragEventArgs e)
        {
            documentView.AddDocuments((string[])e.Data.GetData(DataFormats.FileDrop));
        }

        private void OnDocumentsDragEnter(object sender, DragEventArgs e)
        {
            e.Effect = e.Data.GetDataPresent(DataFormats.FileDrop) ? DragDropEffects.Copy : DragDropEffects.None;
        }

        /// <summary>Which scan settings are remembered.</summary>
        private void ShowFilterDialog(object sender, EventArgs e)
        {
            using (FilterDialog dialog = new FilterDialog())
            {
                dialog.StartPosition = FormStartPosition.CenterParent;
                dialog.ShowDialog(this);
            }
        }

        /// <summary>The scan options of the session, for the chosen colour mode.</summary>
        private void ShowScanSettings(object sender, EventArgs e)
        {
            using (ScanSettingsForm dialog = new ScanSettingsForm((string)colorTypeBox.SelectedItem))
            {
                dialog.StartPosition = FormStartPosition.CenterParent;
                dialog.ShowDialog(this);
            }
            ScanSettingsForm.SaveToProfile();
        }

        /// <summary>A preview scan.</summary>
        private void OnPreviewScanClick(object sender, EventArgs e)
        {
            RunScanAsync(true);
        }

        /// <summary>A scan on the sheet-fed scanner of the ScanSnapBridge tab.</summary>
        private void OnScanSnapScanClick(object sender, EventArgs e)
        {
            ScanWorker worker = new ScanWorker();
            worker.Owner = this;
            worker.mainForm = this;
            worker.waitDialog = new WaitDialog();
            worker.waitDialog.ProgressStyle = ProgressBarStyle.Marquee;
            worker.waitDialog.SetMessage(ResourceStrings.LocalizedText30830);
            worker.waitDialog.SetMaximum(0);
            BackgroundWorker backgroundWorker = new BackgroundWorker();
            backgroundWorker.DoWork += worker.ScanInBackground;
            backgroundWorker.RunWorkerAsync();
            worker.waitDialog.StartPosition = FormStartPosition.CenterParent;
            worker.waitDialog.ShowDialog(this);
        }

        /// <summary>Import all: the colour menu of the button.</summary>
        private void ShowAllItemsMenu(object sender, MouseEventArgs e)
        {
            allButton.ContextMenu.Show(allButton, e.Location);
        }

        /// <summary>Import the selected pictures: the colour menu of the button.</summary>
        private void ShowSelectionMenu(object sender, MouseEventArgs e)
        {
            removeButton.ContextMenu.Show(removeButton, e.Location);
        }

        /// <summary>Imports the pictures in colour (the hot keys' import).</summary>
        private void ProcessImages(List<StorageItem> items)
        {
            ImportImages(items);
        }

        private void ImportImages(List<StorageItem> items)
        {
            ImportImages(items, ImageExport.ColorType.Color);
        }

        /// <summary>
        /// Writes the pictures in the colour mode into the import file, behind a progress
        /// dialog, and hands the file to the program that called this one.
        /// </summary>
        private void ImportImages(List<StorageItem> items, ImageExport.ColorType colorType)
        {
            if (items.Count == 0)
            {
                return;
            }
            ImportContext context = new ImportContext();
            context.Owner = this;
            context.colorType = colorType;
            context.itemsToImport = items;
            ImportWorker worker = new ImportWorker();
            worker.Owner = context;
            worker.mainForm = this;
            worker.waitDialog = new WaitDialog();
            worker.waitDialog.SetMessage(ResourceStrings.LocalizedText30830);
            worker.waitDialog.SetMaximum(items.Count);
            BackgroundWorker backgroundWorker = new BackgroundWorker();
            backgroundWorker.DoWork += worker.ImportInBackground;
            backgroundWorker.RunWorkerAsync();
            worker.waitDialog.StartPosition = FormStartPosition.CenterParent;
            worker.waitDialog.ShowDialog(this);
        }

        /// <summary>The import is written: the calling program is told where.</summary>
        private void NotifyImportFolder()
        {
            ApplicationHost.asu().asy(new ImageExport.ImageExporter(ImageExport.ColorType.Color, null).GetOutputFolder());
        }

        /// <summary>The scan options of the Scan tab and of the session's options dialog.</summary>
        internal ScanOptions BuildScanOptions()
        {
            ScanOptions options = new ScanOptions();
            options.SetDeviceName((string)cropCombo.SelectedItem);
            options.SetUseFeeder("Feeder".Equals(dpiCombo.SelectedItem));
            options.PageSize = (string)orientationCombo.SelectedItem;
            options.ColorType = (string)colorTypeBox.SelectedItem;
            options.Resolution = (string)colorModeCombo2.SelectedItem;
            options.NumImagesToScan = brightnessInput.Value > 0 ? (object)(int)brightnessInput.Value : null;
            options.SetWindowHandle(Handle);
            return ScanSettingsForm.CopySettingsTo(options);
        }
    }
}
