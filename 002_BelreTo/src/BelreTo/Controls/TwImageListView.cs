/*
 * Shows a list of images as a horizontally scrolling strip of thumbnails, with buttons on each
 * thumbnail to move, edit or delete its item, and keeps the full images in an IDocumentManager
 * store under string keys. The list of items is storageItems, and the selection, the anchor for
 * range selection, the custom data dictionary and the index each thumbnail panel shows all refer
 * to items by their position in it, so every reorder or removal has to update them together. Only
 * a pool of thumbnail panels about one strip wide exists. UpdateImageControls turns the scroll
 * bar's pixel value into the first visible item and hands the pooled panels the items that follow
 * it. Adding, removing and moving items change storageItems first, then call UpdateImageControls
 * and raise the count or selection events through their EventHandlerLists.
 */
namespace BelreTo.Controls
{
    using System;
	using BelreTo.Data;
	using System.Collections.Generic;
	using BelreTo.Interface;
	using System.ComponentModel;
	using BelreTo.Styles;
	using System.Windows.Forms;
	using System.Drawing;
	using BelreTo.Utils;
	using BelreTo.Properties;
	using System.IO;
	using FreeImageAPI;
	using System.Drawing.Imaging;
	using System.Runtime.InteropServices;

	public class TwImageListView : TwPanel
    {
        /// <summary>
        /// Left inset in pixels of the first slot; it is added to every slot's x position.
        /// </summary>
        private const int defaultBarWidth = 2;

        /// <summary>
        /// Taken, together with 20, off the control height to give the slot height in
        /// ThumbnailSize.
        /// </summary>
        private const int defaultPadding = 6;

        /// <summary>
        /// Horizontal gap in pixels between slots; slot width plus this margin is the pitch used
        /// for both scrolling and placement.
        /// </summary>
        private const int defaultMargin = 10;

        /// <summary>
        /// Size that stored thumbnail bitmaps are resized to, independent of the on-screen slot
        /// size, which follows the control height.
        /// </summary>
        private readonly Size thumbSize;

        /// <summary>
        /// Its value is a pixel offset along the strip, not an item index.
        /// </summary>
        private ScrollBar scrollBar;

        /// <summary>
        /// Pooled panels are named with this prefix followed by their slot number and are looked up
        /// again by that name.
        /// </summary>
        private const string controlNamePrefix = "imageControl_";

        private ITwStyle currentStyle;

        /// <summary>
        /// Positions in storageItems of the selected items, in the order they were selected; a
        /// shift-click range is added in ascending order.
        /// </summary>
        private List<int> selectedImageIndexes;

        /// <summary>
        /// Anchor position for shift-click range selection, or -1 when there is none.
        /// </summary>
        private int cutIndex;

        /// <summary>
        /// Far end of a shift-click range, or -1 while no range has been made from the anchor.
        /// </summary>
        private int pasteIndex;

        /// <summary>
        /// Pool of thumbnail panels in left-to-right order; UpdateImageControls replaces it with a
        /// rebuilt queue on each call.
        /// </summary>
        private Queue<ImageThumbnail> activeControls;

        /// <summary>
        /// Caller data keyed by item position, not by item, so removals and moves renumber or swap
        /// the keys.
        /// </summary>
        private Dictionary<int, object> customData;

        private List<StorageItem> storageItems;

        private int ImageCount;

        public IDocumentManager DocumentManager;

        /// <summary>
        /// Each event has its own EventHandlerList, and these key objects identify the event's
        /// handlers within it.
        /// </summary>
        private static readonly object EventItemDoubleClicked = new object();

        protected EventHandlerList listEventDelegates;

        private static readonly object EventItemEditClick = new object();

        protected EventHandlerList itemEditEventDelegates;

        private static readonly object EventItemCountChanged = new object();

        protected EventHandlerList itemCountChangeEventDelegates;

        private static readonly object EventItemSelectedChanged = new object();

        protected EventHandlerList itemSelectedChangeEventDelegates;

        private ContextMenu subItemContextMenu;

        private ContextMenu subItemMultiContextMenu;

        /// <summary>
        /// The lists and the scroll bar are created before InitializeComponent because setting Size
        /// there can raise OnResize, which uses them to lay out the scroll bar and fill the panel
        /// pool.
        /// </summary>
        public TwImageListView()
        {
            this.scrollBar = new HScrollBar();
            this.selectedImageIndexes = new List<int>();
            this.activeControls = new Queue<ImageThumbnail>();
            this.customData = new Dictionary<int, object>();
            this.storageItems = new List<StorageItem>();
            this.currentStyle = new TwDefaultStyle();
            this.listEventDelegates = new EventHandlerList();
            this.itemEditEventDelegates = new EventHandlerList();
            this.itemCountChangeEventDelegates = new EventHandlerList();
            this.itemSelectedChangeEventDelegates = new EventHandlerList();
            // Stored thumbnails are at most this size, at the 4:3 ratio of the strip's slots.
            this.thumbSize = new System.Drawing.Size(160, 120);
            this.cutIndex = -1;
            this.pasteIndex = -1;
            this.InitializeComponent();
            this.scrollBar.Scroll += this.OnScrollBarScroll;
            this.MouseWheel += this.OnWheel;
            this.Controls.Add(this.scrollBar);
        }

        /// <summary>
        /// The slot height is the control height less 26 pixels, and the width follows at 4:3 with
        /// integer division; a height of 150 gives 124 high and 124 * 4 / 3 = 165 wide.
        /// </summary>
        private System.Drawing.Size ThumbnailSize
        {
            get
            {
                int height = this.Height - 20 - defaultPadding;
                return new System.Drawing.Size(height * 4 / 3, height);
            }
            set
            {
            }
        }

        public event EventHandler<TwImageEventArgs> OnItemEditClick
        {
            add
            {
                this.itemEditEventDelegates.AddHandler(EventItemEditClick, value);
            }
            remove
            {
                this.itemEditEventDelegates.RemoveHandler(EventItemEditClick, value);
            }
        }

        /// <summary>
        /// Raised by a double-click on a thumbnail, by its edit button and by OnMenuOpen, carrying
        /// the item's position, storage key and file path.
        /// </summary>
        public event EventHandler<TwImageEventArgs> OnItemDoubleClick
        {
            add
            {
                this.listEventDelegates.AddHandler(EventItemDoubleClicked, value);
            }
            remove
            {
                this.listEventDelegates.RemoveHandler(EventItemDoubleClicked, value);
            }
        }

        /// <summary>
        /// Raised after items are added, removed or cleared; moving an item leaves the count
        /// unchanged and does not raise it.
        /// </summary>
        public event EventHandler OnItemCountChanged
        {
            add
            {
                this.itemCountChangeEventDelegates.AddHandler(EventItemCountChanged, value);
            }
            remove
            {
                this.itemCountChangeEventDelegates.RemoveHandler(EventItemCountChanged, value);
            }
        }

        /// <summary>
        /// Raised after clicks change the selection and after discards and moves.
        /// </summary>
        public event EventHandler OnItemSelectedChanged
        {
            add
            {
                this.itemSelectedChangeEventDelegates.AddHandler(EventItemSelectedChanged, value);
            }
            remove
            {
                this.itemSelectedChangeEventDelegates.RemoveHandler(EventItemSelectedChanged, value);
            }
        }

        /// <summary>
        /// The extra bit is OR-ed into the extended style, so every bit the base class already set
        /// stays in place.
        /// </summary>
        protected override CreateParams CreateParams
        {
            get
            {
                CreateParams createParams = base.CreateParams;
                createParams.ExStyle = (createParams.ExStyle | 33554432);
                return createParams;
            }
        }

        /// <summary>
        /// Takes focus as soon as the pointer enters, so the wheel scrolls the strip without a
        /// click first.
        /// </summary>
        protected override void OnMouseEnter(EventArgs e)
        {
            base.Focus();
            base.OnMouseEnter(e);
        }

        private void OnWheel(object sender, MouseEventArgs e)
        {
            this.OnScrollBarWheel(sender, e);
        }

        /// <summary>
        /// Returns null both when the position has no entry and when its entry holds null, such as
        /// one left by SwapImageCustomData.
        /// </summary>
        public object GetImageCustomData(int imageId)
        {
            object result;
            if (customData.ContainsKey(imageId))
            {
                result = customData[imageId];
            }
            else
            {
                result = null;
            }
            return result;
        }

        /// <summary>
        /// Returns the item position a named pool panel shows right now, so the answer changes as
        /// the strip scrolls; -1 comes back for an unknown name and also for an empty slot.
        /// </summary>
        public int GetImageId(string controlName)
        {
            int result;
            if (this.Controls.ContainsKey(controlName))
            {
                result = ((ImageThumbnail)this.Controls[controlName]).GetIndex();
            }
            else
            {
                result = -1;
            }
            return result;
        }

        /// <summary>
        /// Returns the live list itself; changing it directly neither redraws the strip nor
        /// renumbers the selection or the custom data.
        /// </summary>
        [Category("Data"), Description("")]
        public List<StorageItem> Items
        {
            get
            {
                return this.storageItems;
            }
            private set
            {
            }
        }

        /// <summary>
        /// Built afresh on each read from the selection positions, in their order.
        /// </summary>
        [Description(""), Category("Data")]
        public List<StorageItem> SelectedItems
        {
            get
            {
                return this.GetSelectedItems();
            }
            private set
            {
            }
        }

        public ContextMenu SubItemContextMenu
        {
            get
            {
                return this.subItemContextMenu;
            }
            set
            {
                this.subItemContextMenu = value;
            }
        }

        public ContextMenu SubItemMultiContextMenu
        {
            get
            {
                return this.subItemMultiContextMenu;
            }
            set
            {
                this.subItemMultiContextMenu = value;
            }
        }

        private List<StorageItem> GetSelectedItems()
        {
            List<StorageItem> list = new List<StorageItem>();
            foreach (int index in this.selectedImageIndexes)
            {
                list.Add(this.storageItems[index]);
            }
            return list;
        }

        /// <summary>
        /// Prefers the bytes stored under the item's key and falls back to the file on disk only
        /// when the key is null or empty, returning null when that file does not exist. The memory
        /// stream stays open because Image.FromStream needs its stream for as long as the image is
        /// used.
        /// </summary>
        public Image GetImageFromSource(int imageId)
        {
            if (!string.IsNullOrEmpty(storageItems[imageId].StorageKey))
            {
                return (Bitmap)Image.FromStream(new MemoryStream(DocumentManager.GetObject(storageItems[imageId].StorageKey)));
            }
            else if (File.Exists(storageItems[imageId].FilePath))
            {
                return Image.FromFile(storageItems[imageId].FilePath);
            }
            return null;
        }

        private void InitializeComponent()
        {
            base.SuspendLayout();
            this.AutoScroll = true;
            this.Size = new System.Drawing.Size(42, 31);
            this.Name = "TwImageListView";
            base.ResumeLayout(false);
        }

        /// <summary>
        /// TIFF files, as reported by TwUtil.GetImageFileType, go through the page-by-page path;
        /// every other format goes through the single-image path.
        /// </summary>
        public void AddImage(string fileFullPath)
        {
            if (TwUtil.GetImageFileType(fileFullPath) != FREE_IMAGE_FORMAT.FIF_TIFF)
            {
                this.AddNonPDF(fileFullPath);
                return;
            }
            this.AddPDF(fileFullPath);
        }

        /// <summary>
        /// Stores the full image bytes under the file path itself as the key and keeps a thumbnail
        /// resized to thumbSize. The file path is also recorded, so GetImageFromSource can fall
        /// back to it. Any exception is written to the console; one thrown before the item is added
        /// leaves the list unchanged.
        /// </summary>
        private void AddNonPDF(string fileFullPath)
        {
            try
            {
                Bitmap image = (Bitmap)Image.FromFile(fileFullPath);
                this.DocumentManager.SetObject(fileFullPath, TwUtil.ImageToByte(image));
                StorageItem storageItem = new StorageItem(this.DocumentManager, fileFullPath, TwUtil.ResizeBitmap(image, this.thumbSize.Width, this.thumbSize.Height, true, PixelFormat.Format32bppArgb), fileFullPath);
                this.storageItems.Add(storageItem);
                // The source bitmap is disposed only after both the stored bytes and the thumbnail
                // have been made from it.
                image.Dispose();
                this.UpdateImageControls();
                this.Invalidate(false);
                this.RaiseItemCountChanged();
            }
            catch (Exception ex)
            {
                Console.WriteLine(OtherApplicationResources.ImagePageAlreadyInList + ex.Message);
            }
            this.ImageCount++;
            GC.Collect();
        }

        /// <summary>
        /// Adds one item per page of a multi-page file, each with its own stored copy and thumbnail
        /// but all recording the same file path. A failing page is written to the console and the
        /// loop goes on, so the pages after it are still added.
        /// </summary>
        private void AddPDF(string fileFullPath)
        {
            int fileCount = TwUtil.GetMultiPageCount(fileFullPath);
            int num = 0;
            while (num < fileCount)
            {
                try
                {
                    Bitmap bitmap = TwUtil.GetFromMultiPage(fileFullPath, num);
                    // Each page is stored under the file path followed by a dash and the page
                    // number, for example "scan.tif-2".
                    string text = fileFullPath + "-" + num;
                    DocumentManager.SetObject(text, TwUtil.ImageToByte(bitmap));
                    StorageItem storageItem = new StorageItem(DocumentManager, text, TwUtil.ResizeBitmap(bitmap, thumbSize.Width, thumbSize.Height, true, PixelFormat.Format32bppArgb), fileFullPath);
                    storageItems.Add(storageItem);
                    bitmap.Dispose();
                    this.UpdateImageControls();
                    Invalidate(false);
                    RaiseItemCountChanged();
                    GC.Collect();
                }
                catch (Exception ex)
                {
                    Console.WriteLine(OtherApplicationResources.ImagePageAlreadyInList + ex.Message);
                }
                num++;
            }
            ImageCount += fileCount;
        }

        /// <summary>
        /// The image has to be a Bitmap; the cast throws InvalidCastException for any other Image
        /// type.
        /// </summary>
        public void AddImage(Image image)
        {
            this.AddImage(image, TwUtil.ResizeBitmap((Bitmap)image, this.thumbSize.Width, this.thumbSize.Height, true, PixelFormat.Format32bppArgb));
        }

        /// <summary>
        /// With a null thumbnail one is made from the image at thumbSize, which also requires the
        /// image to be a Bitmap.
        /// </summary>
        public void AddImage(Image image, Image thumbnailImage)
        {
            string storageKey;
            if (thumbnailImage == null)
            {
                thumbnailImage = TwUtil.ResizeBitmap((Bitmap)image, this.thumbSize.Width, this.thumbSize.Height, true, PixelFormat.Format32bppArgb);
            }
            // A new Guid key on each call means adding the same image twice gives two independent
            // stored copies and two items.
            Guid guid = Guid.NewGuid();
            storageKey = guid.ToString();
            // Only a COMException from the store is caught; it is written to the console and the
            // item is still added under the new key, while any other exception propagates before
            // anything is added.
            try
            {
                this.DocumentManager.SetObject(storageKey, TwUtil.ImageToByte(image));
            }
            catch (COMException exception)
            {
                COMException ex = exception;
                Console.WriteLine(OtherApplicationResources.ImagePageAlreadyInList + ex.Message);
            }
            StorageItem storageItem = new StorageItem(this.DocumentManager, storageKey, thumbnailImage);
            this.storageItems.Add(storageItem);
            this.ImageCount++;
            this.RaiseItemCountChanged();
            this.UpdateImageControls();
        }

        public void AddImage(IImageInfo imageInfo)
        {
            StorageItem storageItem = null;
            string storageKey = imageInfo.StorageKey;
            // A PDF page without a key gets the key the document manager stores extracted pages
            // under, "file___page", and is extracted into the store. Any other item with a null key
            // is skipped. An existing key is given an extra reference instead.
            if (string.IsNullOrEmpty(storageKey) && imageInfo is PdfImageInfo)
            {
                storageKey = ((PdfImageInfo)imageInfo).FilePath + "___" + ((PdfImageInfo)imageInfo).PageNum;
                this.DocumentManager.ExtractPage(((PdfImageInfo)imageInfo).FilePath, ((PdfImageInfo)imageInfo).PageNum, ((PdfImageInfo)imageInfo).PDFResolution);
            }
            else
            {
                if (storageKey == null)
                {
                    return;
                }
                imageInfo.DocumentManager.AddObjectRef(storageKey);
            }
            // The thumbnail is requested at the current slot size from the image info's own
            // document manager, while the new item refers to this control's DocumentManager.
            MemoryStream stream = new MemoryStream(imageInfo.DocumentManager.GetThumbnail(storageKey, this.ThumbnailSize.Width, this.ThumbnailSize.Height));
            storageItem = new StorageItem(this.DocumentManager, storageKey, (Bitmap)Image.FromStream(stream));
            this.storageItems.Add(storageItem);
            this.ImageCount++;
            this.RaiseItemCountChanged();
            this.UpdateImageControls();
        }

        /// <summary>
        /// Adds an item for a key the caller has already chosen, together with the caller's
        /// thumbnail; nothing is written to the document manager here.
        /// </summary>
        public void AddImage(string storageKey, Image thumbnailImage)
        {
            this.storageItems.Add(new StorageItem(this.DocumentManager, storageKey, thumbnailImage));
            this.ImageCount++;
            this.RaiseItemCountChanged();
            this.UpdateImageControls();
        }

        public void SetImage(int imageId, Image image)
        {
            this.SetImage(imageId, image, true);
        }

        /// <summary>
        /// Deletes the old stored object when the item has a key, stores the new bytes under a
        /// fresh Guid key and replaces the item in place, so the selection and the custom data stay
        /// attached to the same position. The replacement item records no file path. Passing false
        /// for redraw lets a caller replace several items and redraw once with UpdateImageControls.
        /// </summary>
        public void SetImage(int imageId, Image image, bool redraw)
        {
            string storageKey;
            if (!string.IsNullOrEmpty(this.storageItems[imageId].StorageKey))
            {
                DocumentManager.DeleteObject(storageItems[imageId].StorageKey);
            }
            Guid guid = Guid.NewGuid();
            storageKey = guid.ToString();
            DocumentManager.SetObject(storageKey, TwUtil.ImageToByte(image));
            storageItems[imageId] = new StorageItem(DocumentManager, storageKey, TwUtil.ResizeBitmap((Bitmap)image, thumbSize.Width, thumbSize.Height, true, PixelFormat.Format32bppArgb));
            if (redraw)
            {
                this.UpdateImageControls();
            }
        }

        protected override void OnPaint(PaintEventArgs e)
        {
            this.OnDraw(e);
            base.OnPaint(e);
        }

        /// <summary>
        /// Frames each selected item that a pool panel is currently showing, so selected items
        /// scrolled out of view get no frame. The rectangle sits one pixel outside the panel's
        /// bounds and is drawn with a 3-pixel pen on this control's surface.
        /// </summary>
        private void OnDraw(PaintEventArgs e)
        {
            Graphics graphics = e.Graphics;
            Brush brush = new SolidBrush(currentStyle.GetControlHighlightColor());
            Pen p = new Pen(brush, 3f);
            foreach (int index in selectedImageIndexes)
            {
                foreach (ImageThumbnail imageControl in activeControls)
                {
                    if (imageControl.GetIndex() == index)
                    {
                        graphics.DrawRectangle(p, imageControl.Location.X - 1, imageControl.Location.Y - 1, imageControl.Width + 1, imageControl.Height + 1);
                    }
                }
            }
            p.Dispose();
            brush.Dispose();
        }

        /// <summary>
        /// The scroll bar is sized first, then AddImageControls grows the pool to cover the new
        /// width and refills it; both rely on ThumbnailSize, which follows the height.
        /// </summary>
        protected override void OnResize(EventArgs e)
        {
            this.AdjustScrollBar();
            this.AddImageControls();
            base.OnResize(e);
        }

        /// <summary>
        /// Shared by all four buttons of every panel; the button is identified by its name prefix,
        /// and the hover image is swapped for it.
        /// </summary>
        private void OnScrollBarEnter(object sender, EventArgs e)
        {
            Control control = (Control)sender;
            if (control.Name.StartsWith("btnMoveRight"))
            {
                control.BackgroundImage = TALBEVANResources.importMenuArrowRightHover;
            }
            else if (control.Name.StartsWith("btnMoveLeft"))
            {
                control.BackgroundImage = TALBEVANResources.importMenuArrowLeftHover;
            }
            else if (control.Name.StartsWith("btnDeleteItem"))
            {
                control.BackgroundImage = TALBEVANResources.importMenuTrashHover;
            }
            else if (control.Name.StartsWith("btnEditItem"))
            {
                control.BackgroundImage = TALBEVANResources.importMenuEditHover;
            }
        }

        /// <summary>
        /// Puts back the normal images that CreateImageControl gave each button.
        /// </summary>
        private void OnScrollBarLeave(object sender, EventArgs e)
        {
            Control control = (Control)sender;
            if (control.Name.StartsWith("btnMoveRight"))
            {
                control.BackgroundImage = TALBEVANResources.importMenuArrowRight;
            }
            else if (control.Name.StartsWith("btnMoveLeft"))
            {
                control.BackgroundImage = TALBEVANResources.importMenuArrowLeft;
            }
            else if (control.Name.StartsWith("btnEditItem"))
            {
                control.BackgroundImage = TALBEVANResources.importMenuEdit;
            }
            else if (control.Name.StartsWith("btnDeleteItem"))
            {
                control.BackgroundImage = TALBEVANResources.importMenuTrash;
            }
        }

        /// <summary>
        /// One page of scrolling is one slot width and one arrow step is half of it; the bar spans
        /// the full width along the bottom edge.
        /// </summary>
        private void AdjustScrollBar()
        {
            this.scrollBar.LargeChange = this.ThumbnailSize.Width;
            this.scrollBar.SmallChange = this.ThumbnailSize.Width / 2;
            this.scrollBar.Width = this.Width;
            this.scrollBar.Location = new System.Drawing.Point(0, this.Height - this.scrollBar.Height);
        }

        /// <summary>
        /// Each wheel event moves one full page whatever the size of its delta. Scrolling up from
        /// 100 with a page of 165 gives -65, which is clamped to 0. Going down past Maximum sets
        /// the value to Maximum minus LargeChange, and Math.Max holds that at 0 when Maximum is
        /// smaller than a page.
        /// </summary>
        private void OnScrollBarWheel(object sender, MouseEventArgs e)
        {
            int val;
            if (e.Delta > 0)
            {
                val = this.scrollBar.Value - this.scrollBar.LargeChange;
                if (val >= 0)
                {
                    this.scrollBar.Value = val;
                }
                else
                {
                    this.scrollBar.Value = 0;
                }
            }
            else
            {
                val = this.scrollBar.Value + this.scrollBar.LargeChange;
                if (val < this.scrollBar.Maximum)
                {
                    this.scrollBar.Value = val;
                }
                else
                {
                    val = this.scrollBar.Maximum - this.scrollBar.LargeChange;
                    this.scrollBar.Value = Math.Max(0, val);
                }
            }
            this.UpdateImageControls();
            this.Refresh();
        }

        /// <summary>
        /// NewValue is the position being scrolled to, so the panels are refilled from it rather
        /// than from the bar's Value.
        /// </summary>
        private void OnScrollBarScroll(object sender, ScrollEventArgs e)
        {
            this.UpdateImageControls(e.NewValue);
            this.Refresh();
        }

        /// <summary>
        /// The slot count divides the width by the slot width without the margin, so the pool can
        /// fill the width; a width of 700 and slots 165 wide give ceil(4.24) = 5 panels. Panels
        /// that already exist are only resized, so narrowing the control leaves any extra panels in
        /// place.
        /// </summary>
        private void AddImageControls()
        {
            this.SuspendLayout();
            int num = (int)Math.Ceiling(this.Width / (decimal)this.ThumbnailSize.Width);
            for (int i = 0; i < num; i++)
            {
                if (this.Controls.ContainsKey("imageControl_" + i))
                {
                    this.ResizeImageControl(i);
                }
                else
                {
                    this.CreateImageControl(i);
                }
            }
            this.UpdateImageControls();
            this.ResumeLayout();
        }

        public void UpdateImageControls()
        {
            this.UpdateImageControls(this.scrollBar.Value);
        }

        public void UpdateImageControls(int scrollBarValue)
        {
            Queue<ImageThumbnail> queue = new Queue<ImageThumbnail>();
            ImageThumbnail movedControl = null;
            int position = 0;
            // visibleCount is how many whole slots, each a slot plus its margin, fit in the width;
            // a width of 700 and slots 165 wide give a pitch of 175 and 4 visible slots.
            double visibleCount = Math.Floor(this.Width / (double)(this.ThumbnailSize.Width + defaultMargin));
            int hiddenCount = this.storageItems.Count - (int)visibleCount;
            // The scroll range covers the items that do not fit plus one more slot width; 10 items
            // with 4 visible and slots 165 wide give 6 * 165 + 6 * 10 + 165 = 1215. A result at or
            // below Minimum leaves Maximum as it was.
            double maximum = hiddenCount * this.ThumbnailSize.Width + hiddenCount * defaultMargin + this.ThumbnailSize.Width;
            if (maximum > this.scrollBar.Minimum)
            {
                this.scrollBar.Maximum = (int)maximum;
            }
            // When everything fits, the bar is hidden and the position is forced to 0, so an old
            // scroll value cannot leave the first items off screen.
            if (this.storageItems.Count > visibleCount)
            {
                this.scrollBar.Visible = true;
            }
            else
            {
                this.scrollBar.Visible = false;
                this.scrollBar.Value = 0;
                scrollBarValue = 0;
            }
            if (this.storageItems.Count == 0)
            {
                this.scrollBar.Value = 0;
            }
            // The pixel position splits into the first visible item and an offset into it: 400
            // with a pitch of 175 gives item 2 and offset 50, so the panels are placed at 2 - 50 =
            // -48, then 127, 302 and so on.
            int firstIndex = (int)(scrollBarValue / (double)(this.ThumbnailSize.Width + defaultMargin));
            int offset = scrollBarValue - firstIndex * (this.ThumbnailSize.Width + defaultMargin);
            foreach (ImageThumbnail control in this.activeControls)
            {
                int left = defaultBarWidth + position * this.ThumbnailSize.Width + position * defaultMargin - offset;
                // On an exact slot boundary past the first item, the first panel in the queue
                // keeps its old item, is placed one pitch past the last slot and is held back. The
                // position is stepped back, so the next panel takes position 0.
                if (offset == 0 && firstIndex > 0 && position == 0 && movedControl == null)
                {
                    left = defaultBarWidth + this.activeControls.Count * this.ThumbnailSize.Width + this.activeControls.Count * defaultMargin - offset;
                    movedControl = control;
                    position--;
                }
                else
                {
                    // Slots past the end of the list are hidden and given -1, so GetIndex on them
                    // names no item.
                    int imageIndex = firstIndex + position;
                    if (imageIndex < this.storageItems.Count)
                    {
                        control.SetIndex(imageIndex);
                        control.BackgroundImage = this.storageItems[imageIndex].GetThumbnailImage();
                        control.Visible = true;
                    }
                    else
                    {
                        control.SetIndex(-1);
                        control.BackgroundImage = null;
                        control.Visible = false;
                    }
                    this.ResizeImageControl(position);
                    control.Invalidate(false);
                    queue.Enqueue(control);
                }
                // Every panel sits 4 pixels from the top; only its x position follows the scroll.
                control.Location = new System.Drawing.Point(left, 4);
                position++;
            }
            // The held-back panel goes to the back of the rebuilt queue, so the queue order
            // matches the left-to-right placement.
            if (movedControl != null)
            {
                queue.Enqueue(movedControl);
            }
            this.activeControls = queue;
        }

        /// <summary>
        /// Moves to the last full page. When all items fit, Maximum minus LargeChange is not
        /// positive and nothing changes.
        /// </summary>
        public void ScrollToEnd()
        {
            if (this.scrollBar.Maximum - this.scrollBar.LargeChange > 0)
            {
                this.scrollBar.Value = this.scrollBar.Maximum - this.scrollBar.LargeChange;
                this.UpdateImageControls(this.scrollBar.Value);
                this.Refresh();
            }
        }

        /// <summary>
        /// Buttons are a quarter of the slot width wide and a DPI-scaled 20 pixels high, laid out
        /// left to right along the bottom in the order the panel's children were added. Slots 165
        /// wide give four buttons 41 wide.
        /// </summary>
        private void ResizeImageControl(int index)
        {
            System.Drawing.Size buttonSize = new System.Drawing.Size(this.ThumbnailSize.Width / 4, TwUtil.GetDPIScaledValue(20));
            TwPanel imageControl = (TwPanel)this.Controls["imageControl_" + index];
            imageControl.Size = new System.Drawing.Size(this.ThumbnailSize.Width, this.ThumbnailSize.Height);
            int position = 0;
            foreach (TwPanel button in imageControl.Controls)
            {
                button.Size = buttonSize;
                button.Location = new System.Drawing.Point(button.Width * position, imageControl.Height - button.Size.Height);
                position++;
            }
        }

        /// <summary>
        /// New panels start hidden and are added to the back of the pool; UpdateImageControls then
        /// gives them an item and makes them visible.
        /// </summary>
        private void CreateImageControl(int i)
        {
            System.Drawing.Size buttonSize = new System.Drawing.Size(this.ThumbnailSize.Width / 4, TwUtil.GetDPIScaledValue(20));
            ImageThumbnail item = new ImageThumbnail();
            item.Visible = false;
            item.Name = "imageControl_" + i;
            item.Size = new System.Drawing.Size(this.ThumbnailSize.Width, this.ThumbnailSize.Height);
            // For any slot number i this is 2 + i * (slot width + 10), the same place
            // UpdateImageControls gives a slot when the offset is 0.
            item.Location = new System.Drawing.Point(i * this.ThumbnailSize.Width + Math.Max(i * 10 + 2, 2), 4);
            item.BackColor = System.Drawing.Color.White;
            item.BackgroundImageLayout = ImageLayout.Zoom;
            item.DoubleClick += this.OnUserDoubleClick;
            item.Click += this.OnUserClick;
            TwPanel panel = new TwPanel();
            panel.Name = "btnMoveLeft";
            panel.Size = buttonSize;
            panel.BackgroundImageLayout = ImageLayout.Stretch;
            panel.BackgroundImage = TALBEVANResources.importMenuArrowLeft;
            panel.Location = new System.Drawing.Point(0, item.Height - panel.Size.Height);
            panel.Click += this.OnButtonClick;
            panel.MouseEnter += this.OnScrollBarEnter;
            panel.MouseLeave += this.OnScrollBarLeave;
            TwPanel panel2 = new TwPanel();
            panel2.Name = "btnEditItem";
            panel2.Size = buttonSize;
            panel2.BackgroundImageLayout = ImageLayout.Stretch;
            panel2.BackgroundImage = TALBEVANResources.importMenuEdit;
            panel2.Location = new System.Drawing.Point(panel2.Width * 2, item.Height - panel2.Size.Height);
            panel2.Click += this.OnButtonClick;
            panel2.MouseEnter += this.OnScrollBarEnter;
            panel2.MouseLeave += this.OnScrollBarLeave;
            TwPanel panel3 = new TwPanel();
            panel3.Name = "btnDeleteItem";
            panel3.Size = buttonSize;
            panel3.BackgroundImageLayout = ImageLayout.Stretch;
            panel3.BackgroundImage = TALBEVANResources.importMenuTrash;
            panel3.Location = new System.Drawing.Point(panel3.Width * 3, item.Height - panel3.Size.Height);
            panel3.Click += this.OnButtonClick;
            panel3.MouseEnter += this.OnScrollBarEnter;
            panel3.MouseLeave += this.OnScrollBarLeave;
            TwPanel panel4 = new TwPanel();
            panel4.Name = "btnMoveRight";
            panel4.Size = buttonSize;
            panel4.BackgroundImageLayout = ImageLayout.Stretch;
            panel4.BackgroundImage = TALBEVANResources.importMenuArrowRight;
            panel4.Location = new System.Drawing.Point(panel4.Width, item.Height - panel4.Size.Height);
            panel4.Click += this.OnButtonClick;
            panel4.MouseEnter += this.OnScrollBarEnter;
            panel4.MouseLeave += this.OnScrollBarLeave;
            // This add order (left, right, edit, delete) is the order ResizeImageControl lays the
            // buttons out in, matching the x positions set above.
            item.Controls.Add(panel);
            item.Controls.Add(panel4);
            item.Controls.Add(panel2);
            item.Controls.Add(panel3);
            this.Controls.Add(item);
            this.activeControls.Enqueue(item);
        }

        public void RemoveImageCustomData(int imageId)
        {
            if (this.customData.ContainsKey(imageId))
            {
                this.customData.Remove(imageId);
            }
        }

        /// <summary>
        /// Replaces any existing entry for the position instead of throwing on a duplicate key.
        /// </summary>
        public void AddImageCustomData(int imageId, object history)
        {
            this.RemoveImageCustomData(imageId);
            this.customData.Add(imageId, history);
        }

        /// <summary>
        /// Drops the entry for the removed position and moves every later key down by one; keys {0,
        /// 2, 3} with position 2 removed become {0, 2}, with the old entry 3 now under 2.
        /// </summary>
        private void ShiftImageCustomData(int removedIndex)
        {
            Dictionary<int, object> shifted = new Dictionary<int, object>();
            foreach (KeyValuePair<int, object> entry in this.customData)
            {
                if (entry.Key < removedIndex)
                {
                    shifted.Add(entry.Key, entry.Value);
                }
                else if (entry.Key > removedIndex)
                {
                    shifted.Add(entry.Key - 1, entry.Value);
                }
            }
            this.customData = shifted;
        }

        /// <summary>
        /// The list returns the combined handler for the key, or null when nothing is subscribed.
        /// </summary>
        private void RaiseItemCountChanged()
        {
            EventHandler eventHandler = (EventHandler)this.itemCountChangeEventDelegates[EventItemCountChanged];
            if (eventHandler != null)
                eventHandler.Invoke(this, new EventArgs());
        }

        /// <summary>
        /// The button's parent is the thumbnail panel, which holds the item position. The edit
        /// button runs the click logic and then the double-click logic, so it selects the item and
        /// raises OnItemDoubleClick.
        /// </summary>
        private void OnButtonClick(object sender, EventArgs e)
        {
            Control control = (Control)sender;
            if (control.Name.StartsWith("btnMoveRight"))
            {
                this.MoveImageRight(control.Parent);
            }
            else if (control.Name.StartsWith("btnMoveLeft"))
            {
                this.MoveImageLeft(control.Parent);
            }
            else if (control.Name.StartsWith("btnEditItem"))
            {
                this.OnImageUserClick(control.Parent, e);
                this.OnImageUserDoubleClick(control.Parent, e);
            }
            else if (control.Name.StartsWith("btnDeleteItem"))
            {
                this.DiscardImage(control.Parent);
            }
        }

        /// <summary>
        /// A left click changes the selection according to the modifier keys; a right click changes
        /// it only while at most one item is selected, so a multiple selection survives to its
        /// context menu.
        /// </summary>
        private void OnImageUserClick(object sender, EventArgs e)
        {
            MouseEventArgs mouseEventArgs = (MouseEventArgs)e;
            if (mouseEventArgs.Button == MouseButtons.Left)
            {
                int imageIndex = ((ImageThumbnail)sender).GetIndex();
                // The comparisons are exact, so Ctrl+Shift counts as a plain click.
                if (ModifierKeys == Keys.Control)
                {
                    this.cutIndex = imageIndex;
                    this.pasteIndex = -1;
                    if (this.selectedImageIndexes.Contains(imageIndex))
                    {
                        this.selectedImageIndexes.Remove(imageIndex);
                    }
                    else
                    {
                        this.selectedImageIndexes.Add(imageIndex);
                    }
                }
                else if (ModifierKeys == Keys.Shift)
                {
                    // With an anchor, the clicked position becomes the far end and the whole range
                    // between them is selected, with the ends swapped so that cutIndex is the
                    // lower one. An anchor of 5 and a shift-click on 2 select 2, 3, 4 and 5, and
                    // the anchor is now 2.
                    if (this.cutIndex > -1)
                    {
                        this.pasteIndex = imageIndex;
                    }
                    else
                    {
                        this.cutIndex = imageIndex;
                    }
                    if (this.cutIndex > -1 && this.pasteIndex > -1)
                    {
                        this.selectedImageIndexes.Clear();
                        if (this.cutIndex > this.pasteIndex)
                        {
                            int temp = this.pasteIndex;
                            this.pasteIndex = this.cutIndex;
                            this.cutIndex = temp;
                        }
                        for (int i = this.cutIndex; i <= this.pasteIndex; i++)
                        {
                            this.selectedImageIndexes.Add(i);
                        }
                    }
                }
                else
                {
                    this.cutIndex = imageIndex;
                    this.pasteIndex = -1;
                    this.selectedImageIndexes.Clear();
                    this.selectedImageIndexes.Add(imageIndex);
                }
                this.Invalidate(false);
                this.RaiseItemSelectedChanged();
            }
            else if (mouseEventArgs.Button == MouseButtons.Right)
            {
                if (this.selectedImageIndexes.Count <= 1)
                {
                    int imageIndex = ((ImageThumbnail)sender).GetIndex();
                    this.cutIndex = imageIndex;
                    this.pasteIndex = -1;
                    this.selectedImageIndexes.Clear();
                    this.selectedImageIndexes.Add(imageIndex);
                    this.Invalidate(false);
                    this.RaiseItemSelectedChanged();
                }
            }
        }

        private void RaiseItemSelectedChanged()
        {
            EventHandler eventHandler = (EventHandler)this.itemSelectedChangeEventDelegates[EventItemSelectedChanged];
            if (eventHandler != null)
                eventHandler.Invoke(this, new EventArgs());
        }

        /// <summary>
        /// A click on the strip itself, outside any thumbnail, clears the selection.
        /// </summary>
        protected override void OnClick(EventArgs e)
        {
            base.OnClick(e);
            this.selectedImageIndexes.Clear();
            this.Invalidate(false);
            RaiseItemSelectedChanged();
        }

        /// <summary>
        /// The selection is updated before the menu is chosen, so the menu follows the new
        /// selection count: one item gets SubItemContextMenu, several get SubItemMultiContextMenu.
        /// </summary>
        private void OnUserClick(object sender, EventArgs e)
        {
            this.OnImageUserClick(sender, e);
            MouseEventArgs mouseEventArgs = (MouseEventArgs)e;
            if (mouseEventArgs.Button == MouseButtons.Right)
            {
                if (selectedImageIndexes.Count == 1)
                {
                    ShowContextMenu(this.SubItemContextMenu, sender, e);
                    return;
                }
                if (selectedImageIndexes.Count > 1)
                {
                    ShowContextMenu(this.SubItemMultiContextMenu, sender, e);
                }
            }
        }

        /// <summary>
        /// The menu opens at the pointer, in the thumbnail's coordinates; a null menu is skipped.
        /// </summary>
        private void ShowContextMenu(ContextMenu contextMenu, object sender, EventArgs e)
        {
            Point point = ((Control)sender).PointToClient(Control.MousePosition);
            if (contextMenu != null)
            {
                contextMenu.Show((Control)sender, point);
            }
        }

        /// <summary>
        /// Clears the items, the custom data and the selection without deleting stored objects;
        /// DiscardAllImages deletes them before calling this.
        /// </summary>
        private void ClearImages()
        {
            if (this.storageItems == null)
            {
                return;
            }
            this.scrollBar.Maximum = 0;
            this.storageItems.Clear();
            this.customData.Clear();
            this.selectedImageIndexes.Clear();
            this.RaiseItemCountChanged();
        }

        /// <summary>
        /// SourceControl is the thumbnail the menu was shown on. Handlers receive the item position
        /// as a string in sender, not this control.
        /// </summary>
        private void OnMenuOpen(object sender, EventArgs e)
        {
            MenuItem menuItem = sender as MenuItem;
            if (menuItem != null)
            {
                int imageId = ((ImageThumbnail)menuItem.GetContextMenu().SourceControl).GetIndex();
                EventHandler<TwImageEventArgs> eventHandler = (EventHandler<TwImageEventArgs>)this.listEventDelegates[EventItemDoubleClicked];
                if (eventHandler != null)
                {
                    eventHandler.Invoke(imageId + string.Empty, new TwImageEventArgs(imageId, this.storageItems[imageId].StorageKey, this.storageItems[imageId].FilePath));
                }
            }
        }

        /// <summary>
        /// A name that matches no child control is ignored.
        /// </summary>
        public void Discard(string controlName)
        {
            if (this.Controls.ContainsKey(controlName))
            {
                Control control = this.Controls[controlName];
                this.DiscardImage(control);
            }
        }

        /// <summary>
        /// Deletes the stored object, removes the item and renumbers the custom data after it. The
        /// whole selection is cleared because positions after the removed item would now point one
        /// item too far.
        /// </summary>
        private void DiscardImage(Control sender)
        {
            ImageThumbnail imageControl = (ImageThumbnail)sender;
            if (!string.IsNullOrEmpty(storageItems[imageControl.GetIndex()].StorageKey))
            {
                DocumentManager.DeleteObject(storageItems[imageControl.GetIndex()].StorageKey);
            }
            storageItems.RemoveAt(imageControl.GetIndex());
            ShiftImageCustomData(imageControl.GetIndex());
            this.selectedImageIndexes.Clear();
            this.UpdateImageControls();
            this.Invalidate(false);
            this.RaiseItemCountChanged();
            this.RaiseItemSelectedChanged();
        }

        public void DiscardSelected()
        {
            // Sorts the selection in descending order so that each RemoveAt leaves the lower
            // indexes still to be removed pointing at the same items. The custom data keys after a
            // removed index are shifted down by one.
            this.selectedImageIndexes.Sort((x, y) => y.CompareTo(x));
            foreach (int current in this.selectedImageIndexes)
            {
                if (!string.IsNullOrEmpty(storageItems[current].StorageKey))
                {
                    DocumentManager.DeleteObject(storageItems[current].StorageKey);
                }
                storageItems.RemoveAt(current);
                // The custom data is keyed by list index, not by storage item, so the entries that
                // follow a removed item are renumbered.
                ShiftImageCustomData(current);
            }
            this.selectedImageIndexes.Clear();
            this.UpdateImageControls();
            this.Invalidate(false);
            this.RaiseItemCountChanged();
            this.RaiseItemSelectedChanged();
        }

        /// <summary>
        /// Deletes every stored object first, because ClearImages only empties the list.
        /// </summary>
        private void DiscardAllImages()
        {
            int i;
            for (i = 0; i < storageItems.Count; i++)
            {
                if (!string.IsNullOrEmpty(this.storageItems[i].StorageKey))
                {
                    DocumentManager.DeleteObject(storageItems[i].StorageKey);
                }
            }
            this.selectedImageIndexes.Clear();
            this.ClearImages();
            this.UpdateImageControls();
            this.Invalidate(false);
            this.RaiseItemCountChanged();
            this.RaiseItemSelectedChanged();
        }

        public void MoveLeft(string controlName)
        {
            if (this.Controls.ContainsKey(controlName))
            {
                Control control = this.Controls[controlName];
                this.MoveImageLeft(control);
            }
        }

        /// <summary>
        /// Swaps the item with its left neighbour, together with their custom data. Only the moved
        /// item's old position is dropped from the selection, and the first item cannot move left.
        /// </summary>
        private void MoveImageLeft(Control sender)
        {
            ImageThumbnail imageControl = (ImageThumbnail)sender;
            int imageIndex = imageControl.GetIndex();
            if (imageIndex > 0)
            {
                StorageItem storageItem = storageItems[imageIndex];
                storageItems[imageIndex] = storageItems[imageIndex - 1];
                storageItems[imageIndex - 1] = storageItem;
                SwapImageCustomData(imageIndex, imageIndex - 1);
                if (selectedImageIndexes.Contains(imageIndex))
                {
                    selectedImageIndexes.Remove(imageIndex);
                }
                this.UpdateImageControls();
                this.Invalidate(false);
                this.RaiseItemSelectedChanged();
            }
        }

        /// <summary>
        /// Swaps the entries of two positions. A position that had an entry keeps its key even when
        /// its partner had none, now holding null, so {3: A} swapped for 3 and 4 becomes {3: null,
        /// 4: A}.
        /// </summary>
        private void SwapImageCustomData(int first, int second)
        {
            object firstData = null;
            object secondData = null;
            if (customData.ContainsKey(first))
            {
                firstData = customData[first];
            }
            if (customData.ContainsKey(second))
            {
                secondData = customData[second];
            }
            if (customData.ContainsKey(first))
            {
                customData[first] = secondData;
            }
            else if (secondData != null)
            {
                customData.Add(first, secondData);
            }
            if (customData.ContainsKey(second))
            {
                customData[second] = firstData;
                return;
            }
            if (firstData != null)
            {
                customData.Add(second, firstData);
            }
        }

        public void MoveRight(string controlName)
        {
            if (this.Controls.ContainsKey(controlName))
            {
                Control control = this.Controls[controlName];
                this.MoveImageRight(control);
            }
        }

        /// <summary>
        /// Swaps the item with its right neighbour, together with their custom data; the last item
        /// cannot move right. Only the moved item's old position is dropped from the selection.
        /// </summary>
        private void MoveImageRight(Control sender)
        {
            ImageThumbnail imageControl = (ImageThumbnail)sender;
            int imageIndex = imageControl.GetIndex();
            if (imageIndex < storageItems.Count - 1)
            {
                StorageItem item = storageItems[imageIndex];
                storageItems[imageIndex] = storageItems[imageIndex + 1];
                storageItems[imageIndex + 1] = item;
                SwapImageCustomData(imageIndex, imageIndex + 1);
                if (selectedImageIndexes.Contains(imageIndex))
                {
                    selectedImageIndexes.Remove(imageIndex);
                }
                this.UpdateImageControls();
                this.Invalidate(false);
                this.RaiseItemSelectedChanged();
            }
        }

        /// <summary>
        /// SourceControl is the thumbnail the context menu was shown on, as ShowContextMenu passes
        /// the thumbnail.
        /// </summary>
        private void OnMenuMoveRight(object sender, EventArgs e)
        {
            MenuItem menuItem = sender as MenuItem;
            if (menuItem != null)
            {
                Control control = menuItem.GetContextMenu().SourceControl;
                this.MoveImageRight(control);
            }
        }

        private void OnMenuMoveLeft(object sender, EventArgs e)
        {
            MenuItem menuItem = sender as MenuItem;
            if (menuItem != null)
            {
                Control control = menuItem.GetContextMenu().SourceControl;
                this.MoveImageLeft(control);
            }
        }

        private void OnMenuDelete(object sender, EventArgs e)
        {
            MenuItem menuItem = sender as MenuItem;
            if (menuItem != null)
            {
                Control control = menuItem.GetContextMenu().SourceControl;
                this.DiscardImage(control);
            }
        }

        /// <summary>
        /// A double-click first repeats the single-click selection logic, so the item is selected
        /// before the event handlers run.
        /// </summary>
        private void OnUserDoubleClick(object sender, EventArgs e)
        {
            this.OnImageUserClick(sender, e);
            this.OnImageUserDoubleClick(sender, e);
        }

        /// <summary>
        /// Handlers receive the item position as a string in sender, not this control.
        /// </summary>
        private void OnImageUserDoubleClick(object sender, EventArgs e)
        {
            int num = ((ImageThumbnail)sender).GetIndex();
            EventHandler<TwImageEventArgs> eventHandler = (EventHandler<TwImageEventArgs>)this.listEventDelegates[EventItemDoubleClicked];
            if (eventHandler != null)
                eventHandler.Invoke(num + string.Empty, new TwImageEventArgs(num, this.storageItems[num].StorageKey, this.storageItems[num].FilePath));
        }

        public void DiscardAll()
        {
            this.DiscardAllImages();
        }

        /// <summary>
        /// A pool panel that remembers which item position it shows. UpdateImageControls sets it,
        /// using -1 for an empty slot, and every button, menu and lookup action reads it to find
        /// its item.
        /// </summary>
        private class ImageThumbnail : TwPanel
        {
            private int index;

            public int GetIndex()
            {
                return this.index;
            }

            internal void SetIndex(int value)
            {
                this.index = value;
            }
        }
    }
}
