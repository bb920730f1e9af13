/*
 * Main tabbed window of a scan and camera capture tool. It holds the scan options, the camera
 * backend and a thumbnail list of captured images. BuildContextMenu attaches per-image menus to
 * ImageList, and every click on them comes back to OnContextMenuClick, which picks an action by
 * the item's Name: edit, reorder, discard, or a background load behind a modal wait dialog.
 * InitializeSource picks a camera backend from the display setting and stores it in a static field
 * that GetActiveBackend exposes to the rest of the assembly. After SubscribeHotkeys, key events
 * reach OnHotkeyPressed, and most actions started there and in RefreshTabState run on newly
 * created threads rather than on the calling thread.
 */
using System;
using System.Collections.Generic;
using System.ComponentModel;
using System.Drawing;
using System.Threading;
using System.Windows.Forms;

using BelreTo.Forms;
using BelreTo.Interface;
using BelreTo.Controls;
using TwCameraLib;

using MivaToMain.Dialogs;
using App.Camera;
using App.Configuration;
using Diagnostics2;
using Filters;
using Input;
using Localization;
using Messages;
using ScanEditor;

namespace MivaToNS
{
	public partial class MivaTo : TwTabForm
	{
		private ScanOptions age;
		private ConfigStore appConfig;
		private HotkeyMonitor hotkeyMonitor;
		private object pendingResult;
		private bool continuousMode = false;
		private bool localizationEnabled = false;
		private readonly List<int> hiddenTabIndexes = new List<int>();
		/// <summary>
		/// GetTabNames returns this same list instance, so a caller that changes it changes the
		/// form's own list.
		/// </summary>
		private readonly List<string> tabNames = new List<string>();
		/// <summary>
		/// Static, so one backend is shared by every MivaTo instance. It is null until
		/// InitializeSource runs, and it stays null if the provider returns no service.
		/// </summary>
		private static ICameraControl activeBackend = null;
		private IDocumentManager documentManager;

		private System.ComponentModel.IContainer components;
		private System.Windows.Forms.ImageList tabImageList;
		private System.Windows.Forms.ImageList toolImageList;
		private TabPage tabScanPage;
		private TabPage tabImagesPage;
		private TabPage tabSettingsPage;
		private TabPage tabOutputPage;
		private TabPage tabAdvancedPage;
		private TwFlatTabControl TabStrip;
		private TabPage tabCameraPage;
		private System.Windows.Forms.PictureBox logoPictureBox;
		private System.Windows.Forms.PictureBox statusPictureBox;
		private System.Windows.Forms.Label versionLabel;
		private System.Windows.Forms.Label sourceLabel;
		private System.Windows.Forms.Label destinationLabel;
		private System.Windows.Forms.Label sizeLabel;
		private System.Windows.Forms.Label formatLabel;
		private System.Windows.Forms.Label qualityLabel;
		private TabPage tabThumbnailsPage;
		internal TwImagePageView ImageView;
		private TableLayoutPanel buttonLayout;
		private Panel buttonPanel;
		private TwDevider divider;
        private TwFlatButton allButton;
        private TwFlatButton removeButton;
        /// <summary>
        /// Thumbnail list that the context-menu actions, the two button-state handlers and
        /// ApplyImageFilter read from or write to. Images are addressed by an int id that is looked
        /// up from a thumbnail control's Name.
        /// </summary>
        private TwImageListView ImageList;
        private TwImagePageView documentView;
        private TwCheckBox autoCropCheck;
        private TwCheckBox duplexCheck;
        private TwTrackBar brightnessTrack;
        private Label brightnessCaption;
        private Label contrastCaption;
        private TwComboBox resolutionCombo;
        private Label sourceComboLabel;
        private TwComboBox colorModeCombo;
        private Label destinationComboLabel;
        private TwComboBox paperSizeCombo;
        private Label sizeComboLabel;
        private TwComboBox formatCombo;
        private Label formatComboLabel;
        private Label qualityComboLabel;
        private TwPanel leftPanel;
        private TwButton scanButton;
        public TwPageView MobilePage1;
        private PictureBox previewBox;
        private TwPanel cameraPanel;
        private TwComboBox colorModeCombo2;
        private Label colorModeLabel;
        private TwComboBox colorTypeBox;
        private Label paperSizeLabel;
        private TwComboBox orientationCombo;
        private Label orientationLabel;
        private TwComboBox dpiCombo;
        private Label dpiLabel;
        private Label cropLabel;
        private TwComboBox cropCombo;
        private Label contrastLabel;
        private Label brightnessLabel;
        private TwNumInputBoxNew brightnessInput;
        private TwButton actionButton;
        private TwButton saveButton;
        private TwButton printButton;
        private Panel leftPanel2;
        private Panel centerPanel;
        private Panel rightPanel;
        private NotifyIcon trayIcon;
        private Panel footerPanel;
        private TwButton closeButton;
        private Label hintLabel;
        private Label copyrightLabel;
        private TwLanguageComponent languageComponent;
        private DxCameraControl cameraControl;
        private TwCheckBox autoRotateBox;

        /// <summary>
        /// Any caller can read this, but only code in the same assembly can change it.
        /// </summary>
        public bool IsContinousMode
        {
            [System.Runtime.CompilerServices.MethodImpl(System.Runtime.CompilerServices.MethodImplOptions.NoInlining)]
            get
            {
                return this.continuousMode;
            }
            [System.Runtime.CompilerServices.MethodImpl(System.Runtime.CompilerServices.MethodImplOptions.NoInlining)]
            internal set
            {
                this.continuousMode = value;
            }
        }

        public bool IsLocalizationEnabled
        {
            [System.Runtime.CompilerServices.MethodImpl(System.Runtime.CompilerServices.MethodImplOptions.NoInlining)]
            get
            {
                return this.localizationEnabled;
            }
            [System.Runtime.CompilerServices.MethodImpl(System.Runtime.CompilerServices.MethodImplOptions.NoInlining)]
            set
            {
                this.localizationEnabled = value;
            }
        }

/// <summary>
/// Returns the live list, not a copy.
/// </summary>
[System.Runtime.CompilerServices.MethodImpl(System.Runtime.CompilerServices.MethodImplOptions.NoInlining)][System.Runtime.CompilerServices.SpecialName]
private List<string> GetTabNames()
{
	return this.tabNames;
}

[System.Runtime.CompilerServices.MethodImpl(System.Runtime.CompilerServices.MethodImplOptions.NoInlining)][System.Runtime.CompilerServices.SpecialName]
internal static ICameraControl GetActiveBackend()
{
	return MivaTo.activeBackend;
}

/// <summary>
/// Writes the field shared by all instances, so each call replaces the backend that later calls to
/// GetActiveBackend receive.
/// </summary>
[System.Runtime.CompilerServices.MethodImpl(System.Runtime.CompilerServices.MethodImplOptions.NoInlining)][System.Runtime.CompilerServices.SpecialName]
private static void SetActiveBackend(ICameraControl value)
{
	MivaTo.activeBackend = value;
}

[System.Runtime.CompilerServices.MethodImpl(System.Runtime.CompilerServices.MethodImplOptions.NoInlining)]
private void RefreshTabState()
{
  Logger.GetInstance().WriteMessage(StringTable.dnq(17064), LogLevel.Info, true);
  // The reload starts only when the selected tab's Name equals this key; on any other tab the
  // method only logs. OnHotkeyPressed tests the same key.
  if (this.FlatTabControl.SelectedTab.Name.Equals(StringTable.dnq(17112)))
  {
    // A thread created this way is a foreground thread by default, so a running RequestReload
    // keeps the process alive until it returns.
    Thread thread = new Thread(new ThreadStart(this.RequestReload));
    thread.Start();
  }
}

[System.Runtime.CompilerServices.MethodImpl(System.Runtime.CompilerServices.MethodImplOptions.NoInlining)]
private void BuildContextMenu()
{
	// The Names set below are the keys that OnContextMenuClick compares, and OnContextMenuPopup
	// looks up the properties key by name, so a changed key must change in all three places.
	ContextMenu contextMenu = new ContextMenu();
	// Only the single-item menu gets a Popup handler; the multi-selection menu has no enable
	// logic.
	contextMenu.Popup += new EventHandler(this.OnContextMenuPopup);

	MenuItem editItem = contextMenu.MenuItems.Add(ResourceStrings.LocalizedText30570);
	editItem.Name = StringTable.dnq(17128);
	MenuItem moveLeftItem = contextMenu.MenuItems.Add(ResourceStrings.LocalizedText30548);
	moveLeftItem.Name = StringTable.dnq(17140);
	MenuItem moveRightItem = contextMenu.MenuItems.Add(ResourceStrings.LocalizedText30524);
	moveRightItem.Name = StringTable.dnq(17160);
	MenuItem discardItem = contextMenu.MenuItems.Add(ResourceStrings.LocalizedText16672);
	discardItem.Name = StringTable.dnq(17182);
	MenuItem discardAllItem = contextMenu.MenuItems.Add(ResourceStrings.LocalizedText30498);
	discardAllItem.Name = StringTable.dnq(17200);
	// This item gets no Name and no Click handler, so it never reaches OnContextMenuClick.
	contextMenu.MenuItems.Add(StringTable.dnq(1800));
	MenuItem propertiesItem = contextMenu.MenuItems.Add(ResourceStrings.LocalizedText30440);
	propertiesItem.Name = StringTable.dnq(17224);
	// Starts disabled. OnContextMenuPopup re-evaluates it each time the menu opens and enables it
	// when the image has custom data, such as the history that EditImage stores.
	propertiesItem.Enabled = false;

	ContextMenu multiContextMenu = new ContextMenu();
	MenuItem discardSelectedItem = multiContextMenu.MenuItems.Add(ResourceStrings.LocalizedText16672);
	discardSelectedItem.Name = StringTable.dnq(17248);

	// All items share one handler, which tells them apart by the sender's Name.
	discardSelectedItem.Click += new EventHandler(this.OnContextMenuClick);
	editItem.Click += new EventHandler(this.OnContextMenuClick);
	moveLeftItem.Click += new EventHandler(this.OnContextMenuClick);
	moveRightItem.Click += new EventHandler(this.OnContextMenuClick);
	discardItem.Click += new EventHandler(this.OnContextMenuClick);
	discardAllItem.Click += new EventHandler(this.OnContextMenuClick);
	propertiesItem.Click += new EventHandler(this.OnContextMenuClick);

	// Both menus go to ImageList, and their clicks all come back through OnContextMenuClick.
	this.ImageList.SubItemContextMenu = contextMenu;
	this.ImageList.SubItemMultiContextMenu = multiContextMenu;
}

[System.Runtime.CompilerServices.MethodImpl(System.Runtime.CompilerServices.MethodImplOptions.NoInlining)]
private void OnContextMenuClick(object sender, EventArgs e)
{
	// For a top-level item, Parent is the ContextMenu itself. Its SourceControl is the thumbnail
	// that was right-clicked, and that control's Name identifies the image for both the id lookup
	// and the move and discard calls.
	MenuItem menuItem = (MenuItem)sender;
	ContextMenu contextMenu = (ContextMenu)menuItem.Parent;
	// imageId is looked up for every item, including those that act by control name or on the
	// whole list.
	int imageId = this.ImageList.GetImageId(contextMenu.SourceControl.Name);
	string name = menuItem.Name;

	// The keys are tested in the order they were created; an item whose Name matches none of them
	// does nothing.
	if (name == StringTable.dnq(17128))
	{
		this.EditImage(imageId);
	}
	else if (name == StringTable.dnq(17140))
	{
		this.ImageList.MoveLeft(contextMenu.SourceControl.Name);
	}
	else if (name == StringTable.dnq(17160))
	{
		this.ImageList.MoveRight(contextMenu.SourceControl.Name);
	}
	else if (name == StringTable.dnq(17182))
	{
		this.ImageList.Discard(contextMenu.SourceControl.Name);
	}
	else if (name == StringTable.dnq(17200))
	{
		this.ImageList.DiscardAll();
	}
	else if (name == StringTable.dnq(17224))
	{
		// Reachable only when OnContextMenuPopup has enabled the properties item for this image.
		this.ShowWaitAndLoad(imageId);
	}
	else if (name == StringTable.dnq(17248))
	{
		this.ImageList.DiscardSelected();
	}
}

[System.Runtime.CompilerServices.MethodImpl(System.Runtime.CompilerServices.MethodImplOptions.NoInlining)]
private void ShowWaitAndLoad(int imageId)
{
	ImageLoadWorker worker = new ImageLoadWorker();
	// The worker gets this form both as Owner and as mainForm, and it owns the wait dialog created
	// next.
	worker.Owner = this;
	worker.imageId = imageId;
	worker.mainForm = this;
	worker.waitDialog = new WaitDialog();
	worker.waitDialog.SetMessage(ResourceStrings.LocalizedText30830);
	// The maximum is the total number of thumbnails, not just the chosen image: with 12 items it
	// is 12 whatever imageId is.
	worker.waitDialog.SetMaximum(this.ImageList.Items.Count);
	BackgroundWorker backgroundWorker = new BackgroundWorker();
	backgroundWorker.DoWork += new DoWorkEventHandler(worker.DoLoadImages);
	// The worker must start before ShowDialog, because ShowDialog blocks this method until the
	// dialog closes. This method never closes the dialog and attaches no RunWorkerCompleted
	// handler.
	backgroundWorker.RunWorkerAsync();
	worker.waitDialog.StartPosition = FormStartPosition.CenterParent;
	worker.waitDialog.ShowDialog(worker.mainForm);
}

[System.Runtime.CompilerServices.MethodImpl(System.Runtime.CompilerServices.MethodImplOptions.NoInlining)]
private void ApplyImageFilter(int imageId, object filter)
{
	Bitmap image = null;
	try
	{
		// The image is cast to Bitmap and the filter to ImageFilter. Either cast can throw
		// InvalidCastException, which the catch reports in the same error box as any filter
		// failure.
		Image imageFromSource = this.ImageList.GetImageFromSource(imageId);
		image = ((ImageFilter)filter).boh((Bitmap)imageFromSource);
		// The result replaces the image under the same id; if anything before this line throws,
		// the list is left unchanged.
		this.ImageList.SetImage(imageId, image, false);
	}
	catch (Exception ex)
	{
		TwMessageBox.Show(ResourceStrings.LocalizedText28334 + StringTable.dnq(17276) + ex.Message, Application.ProductName, MessageBoxButtons.OK, MessageBoxIcon.Hand);
	}
}

[System.Runtime.CompilerServices.MethodImpl(System.Runtime.CompilerServices.MethodImplOptions.NoInlining)]
private void EditImage(int imageId)
{
	try
	{
		// The editor starts from the image returned by GetImageFromSource. On OK, both the preview
		// and the edit history are written back, and the history becomes the custom data that
		// enables the properties item. On any other result nothing is written.
		ImageEditorForm editor = new ImageEditorForm(this.ImageList.GetImageFromSource(imageId));
		editor.StartPosition = FormStartPosition.CenterParent;
		if (editor.ShowDialog(this) == DialogResult.OK)
		{
			this.ImageList.SetImage(imageId, editor.GetPreviewImage());
			this.ImageList.AddImageCustomData(imageId, editor.GetHistory());
		}
		// Reached on both the OK and the cancel paths.
		editor.Dispose();
	}
	catch (Exception ex)
	{
		TwMessageBox.Show(ResourceStrings.LocalizedText28334 + StringTable.dnq(17276) + ex.Message, Application.ProductName, MessageBoxButtons.OK, MessageBoxIcon.Hand);
	}
}

[System.Runtime.CompilerServices.MethodImpl(System.Runtime.CompilerServices.MethodImplOptions.NoInlining)]
private void OnContextMenuPopup(object sender, EventArgs e)
{
	ContextMenu contextMenu = (ContextMenu)sender;
	int imageId = this.ImageList.GetImageId(contextMenu.SourceControl.Name);
	// The properties item is enabled exactly when custom data exists for the image under the
	// cursor.
	if (this.ImageList.GetImageCustomData(imageId) == null)
	{
		contextMenu.MenuItems[StringTable.dnq(17224)].Enabled = false;
	}
	else
	{
		contextMenu.MenuItems[StringTable.dnq(17224)].Enabled = true;
	}
}

[System.Runtime.CompilerServices.MethodImpl(System.Runtime.CompilerServices.MethodImplOptions.NoInlining)]
private void InitializeSource()
{
	Logger.GetInstance().WriteMessage(StringTable.dnq(17298), LogLevel.Info, true);
	// When Display.IsVisible is true, the DirectX backend is bound to cameraControl; otherwise the
	// Touchless backend is requested with no control.
	if (this.appConfig.Display.IsVisible)
	{
		SetActiveBackend(CameraServiceProvider.GetCameraService(BackendKind.DirectX, (Control)this.cameraControl));
	}
	else
	{
		SetActiveBackend(CameraServiceProvider.GetCameraService(BackendKind.Touchless, (Control)null));
	}
	// A null backend is only logged and nothing is thrown, so callers of GetActiveBackend must
	// handle null.
	if (GetActiveBackend() == null)
	{
		Logger.GetInstance().WriteMessage(StringTable.dnq(17360), LogLevel.Info, true);
	}
	Logger.GetInstance().WriteMessage(StringTable.dnq(17406), LogLevel.Info, true);
}

[System.Runtime.CompilerServices.MethodImpl(System.Runtime.CompilerServices.MethodImplOptions.NoInlining)]
private void SubscribeHotkeys()
{
	// The handler is attached before bjn is called. Events are multicast, so calling this method
	// twice makes every key run OnHotkeyPressed twice.
	this.hotkeyMonitor.ebv += new HotkeyMonitor.HotkeyHandler(this.OnHotkeyPressed);
	this.hotkeyMonitor.bjn();
}

[System.Runtime.CompilerServices.MethodImpl(System.Runtime.CompilerServices.MethodImplOptions.NoInlining)]
private void OnHotkeyPressed(int KeyCode)
{
	// Code 65 is logged whatever the modifiers, before any other test.
	if (KeyCode == 65)
	{
		Logger.GetInstance().WriteMessage(StringTable.dnq(17464) + KeyCode, LogLevel.Info, true);
	}
	// The tests run in order and the first match returns. Example: Alt held and code 65 on any
	// tab. The first log is written, this test fails because the code is not 67, then the Alt test
	// matches, logs and starts InvokeAddAllImages.
	if (this.FlatTabControl.SelectedTab.Name.Equals(StringTable.dnq(17112)) && KeyCode == 67)
	{
		new Thread(new ThreadStart(this.RequestRefresh)).Start();
		return;
	}
	if ((Control.ModifierKeys & Keys.Alt) == Keys.Alt && KeyCode == 65)
	{
		Logger.GetInstance().WriteMessage(StringTable.dnq(17526), LogLevel.Info, true);
		new Thread(new ThreadStart(this.InvokeAddAllImages)).Start();
		return;
	}
	if ((Control.ModifierKeys & Keys.Alt) == Keys.Alt && KeyCode == 73)
	{
		new Thread(new ThreadStart(this.InvokeAddSelectedImages)).Start();
		return;
	}
	// Code 32 has no modifier or tab check, so it starts RequestRebuild whenever no earlier branch
	// returned.
	if (KeyCode == 32)
	{
		new Thread(new ThreadStart(this.RequestRebuild)).Start();
	}
}

[System.Runtime.CompilerServices.MethodImpl(System.Runtime.CompilerServices.MethodImplOptions.NoInlining)]
private void UpdateRemoveButton(object sender, EventArgs e)
{
	// Used as an event handler: remove is enabled exactly when at least one thumbnail is selected.
	if (this.ImageList.SelectedItems.Count > 0)
	{
		this.removeButton.Enabled = true;
	}
	else
	{
		this.removeButton.Enabled = false;
	}
}

[System.Runtime.CompilerServices.MethodImpl(System.Runtime.CompilerServices.MethodImplOptions.NoInlining)]
private void UpdateClearButton(object sender, EventArgs e)
{
	// allButton is enabled exactly while the list holds items, so after DiscardAll it turns
	// disabled the next time this handler runs.
	if (this.ImageList.Items.Count > 0)
	{
		this.allButton.Enabled = true;
	}
	else
	{
		this.allButton.Enabled = false;
	}
}

[System.Runtime.CompilerServices.MethodImpl(System.Runtime.CompilerServices.MethodImplOptions.NoInlining)]
private void LoadLocalizedLabels()
{
	// The scanner name decides which tabs get captions. The first key sets tab 0 and then falls
	// through to tabs 2 to 4. The second key sets tabs 2 to 4 only. Any other name returns without
	// changes.
	string text = ScannerHelper.GetScannerName();
	if (text.Equals(StringTable.dnq(17590)))
	{
		this.SetupTabPage(0, ResourceStrings.LocalizedText29402, StringTable.dnq(17604));
	}
	else if (!text.Equals(StringTable.dnq(17686)))
	{
		return;
	}
	// Tabs 2, 3 and 4 share one localized caption and differ only in the third argument.
	this.SetupTabPage(2, ResourceStrings.LocalizedText29772, StringTable.dnq(17626));
	this.SetupTabPage(3, ResourceStrings.LocalizedText29772, StringTable.dnq(17642));
	this.SetupTabPage(4, ResourceStrings.LocalizedText29772, StringTable.dnq(17654));
}
}
}
