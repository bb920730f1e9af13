/*
 * Collects document pages as clickable thumbnails and hands the chosen pages on. AddDocuments runs
 * a background thread that opens each file in turn: PDF pages go through the DocumentManager, and
 * TIFF frames and single pictures are read as bitmaps. Every page is marshalled to the UI thread,
 * where AddItem builds its PictureBox and records its IImageInfo in items. Clicks toggle
 * membership in selectedItems, and UpdateStatus refreshes the status text and footer button after
 * every change to either list. The cancelLoad flag is shared between the UI thread and the loader,
 * which checks it between files and pages.
 */
using System;
using System.Collections.Generic;
using System.Drawing;
using System.Drawing.Imaging;
using System.IO;
using System.Threading;
using System.Windows.Forms;
using BelreTo.Interface;
using BelreTo.Utils;
using FreeImageAPI;

namespace BelreTo.Controls
{
    /// <summary>
    /// Page view that shows the pages of documents as thumbnails to pick from. Documents come in
    /// through the add-document button, AddDocuments or AddImage; PDF pages are rendered through
    /// the DocumentManager at PDFResolution, other pictures are stored in it. Clicking a thumbnail
    /// selects it; the footer button hands the selected pages (all when none is selected) on
    /// through OnAddSelected.
    /// </summary>
    public class TwImagePageView : TwPageView
    {
        /// <summary>
        /// Thumbnail size in unscaled pixels; AddItem DPI-scales the boxes, but thumbnails are
        /// requested at this size.
        /// </summary>
        private const int ThumbnailWidth = 120;
        private const int ThumbnailHeight = 160;

        /// <summary>
        /// AddImage and LoadDocument use it without a null check, so it has to be set before
        /// anything is added.
        /// </summary>
        public IDocumentManager DocumentManager;

        private readonly FlowLayoutPanel thumbnailPanel = new FlowLayoutPanel();
        private readonly TwButton addDocumentButton = new TwButton();
        /// <summary>
        /// Every page shown, in the order added; selectedItems is a subset of it, in the order
        /// clicked.
        /// </summary>
        private readonly List<IImageInfo> items = new List<IImageInfo>();
        private readonly List<IImageInfo> selectedItems = new List<IImageInfo>();
        /// <summary>
        /// Volatile so the loader thread sees a cancel set on the UI thread rather than a cached
        /// old value.
        /// </summary>
        private volatile bool cancelLoad;
        private Thread loadThread;
        private string selectedTextKeyword = "";

        public event EventHandler<ImageCountEventArgs> OnImageCountChanged;

        public event EventHandler<ImagesEventArgs> OnAddSelected;

        public TwImagePageView()
        {
            thumbnailPanel.AutoScroll = true;
            thumbnailPanel.BackColor = Color.White;
            Controls.Add(thumbnailPanel);
            addDocumentButton.Size = new Size(200, 32);
            addDocumentButton.Click += OnAddDocumentClick;
            GetFooterPanel().Controls.Add(addDocumentButton);
            // The footer button passes a copy of the selection, or of all pages when nothing is
            // selected, so later clicks don't change the list a handler holds.
            OnCustomButtonClick += (sender, e) => OnAddSelected?.Invoke(this, new ImagesEventArgs(new List<IImageInfo>(selectedItems.Count > 0 ? selectedItems : items)));
        }

        public string AddDocumentButtonText
        {
            get { return addDocumentButton.Text; }
            set { addDocumentButton.Text = value; }
        }

        public bool ImageButtonVisible
        {
            get { return addDocumentButton.Visible; }
            set { addDocumentButton.Visible = value; }
        }

        public int PDFResolution { get; set; }

        public string SelectedTextKeyword
        {
            get { return selectedTextKeyword; }
            set
            {
                selectedTextKeyword = value;
                UpdateStatus();
            }
        }

        public int ImageCount
        {
            get { return items.Count; }
        }

        /// <summary>Adds a picture, stored in the DocumentManager under a new key.</summary>
        public void AddImage(Bitmap image)
        {
            // A fresh GUID key per picture, so adding the same bitmap twice stores two separate
            // entries.
            string key = Guid.NewGuid().ToString();
            DocumentManager.SetObject(key, TwUtil.ImageToByte(image));
            // The full picture is stored as bytes under the key, and only the resized thumbnail is
            // displayed.
            AddItem(new StoredImageInfo { StorageKey = key, DocumentManager = DocumentManager }, TwUtil.ResizeBitmap(image, ThumbnailWidth, ThumbnailHeight, true, PixelFormat.Format32bppArgb));
        }

        /// <summary>Loads the pages of the files in the background, showing the loading bar.</summary>
        public void AddDocuments(string[] files)
        {
            // Stops and waits for any earlier load before clearing the flag; clearing it first
            // would let the old thread keep running.
            CancelLoad();
            cancelLoad = false;
            ShowLoadingBar = true;
            loadThread = new Thread(() =>
            {
                foreach (string file in files)
                {
                    if (cancelLoad)
                    {
                        break;
                    }
                    LoadDocument(file);
                }
                // The loading bar is hidden through BeginInvoke, which doesn't wait, and only when
                // a handle exists for the call to be marshalled to.
                if (IsHandleCreated)
                {
                    BeginInvoke(new MethodInvoker(() => ShowLoadingBar = false));
                }
            });
            // A background thread doesn't keep the process alive when the application closes.
            loadThread.IsBackground = true;
            loadThread.Start();
        }

        /// <summary>Stops a load in progress and waits for it.</summary>
        public void CancelLoad()
        {
            cancelLoad = true;
            // Skips the wait when called from the loader itself, which could never finish joining
            // itself, and otherwise waits at most five seconds; loadThread is forgotten either
            // way.
            if (loadThread != null && loadThread.IsAlive && Thread.CurrentThread != loadThread)
            {
                loadThread.Join(5000);
            }
            loadThread = null;
        }

        private void LoadDocument(string file)
        {
            try
            {
                // PDFs are recognised by extension alone, other files by TwUtil.GetImageFileType.
                if (Path.GetExtension(file).Equals(".pdf", StringComparison.OrdinalIgnoreCase))
                {
                    int pages = DocumentManager.GetNumberOfPages(file);
                    // PDF pages are numbered from 1. Each page is extracted at PDFResolution
                    // before its thumbnail is read, and cancelLoad is checked before every page.
                    for (int page = 1; page <= pages && !cancelLoad; page++)
                    {
                        DocumentManager.ExtractPage(file, page, PDFResolution);
                        Image thumbnail = Image.FromStream(new MemoryStream(DocumentManager.GetThumbnailFromFile(file, page, ThumbnailWidth, ThumbnailHeight)));
                        PdfImageInfo info = new PdfImageInfo { DocumentManager = DocumentManager, FilePath = file, PageNum = page, PDFResolution = PDFResolution };
                        // Invoke waits for the UI thread, so pages are added in file order and
                        // controls are touched only on the thread that owns them.
                        Invoke(new MethodInvoker(() => AddItem(info, thumbnail)));
                    }
                }
                else if (TwUtil.GetImageFileType(file) == FREE_IMAGE_FORMAT.FIF_TIFF)
                {
                    int pages = TwUtil.GetMultiPageCount(file);
                    // TIFF frames are counted from 0, and each is added as a picture through
                    // AddImage.
                    for (int page = 0; page < pages && !cancelLoad; page++)
                    {
                        Bitmap bitmap = TwUtil.GetFromMultiPage(file, page);
                        Invoke(new MethodInvoker(() => AddImage(bitmap)));
                    }
                }
                else
                {
                    // Invoke returns only after AddImage has stored and resized the bitmap, so the
                    // disposal at the end of the using block comes after its last use here.
                    using (Bitmap bitmap = (Bitmap)Image.FromFile(file))
                    {
                        Invoke(new MethodInvoker(() => AddImage(bitmap)));
                    }
                }
            }
            catch (Exception ex)
            {
                // Any failure ends this file only: the message goes to the console, pages already
                // added stay, and the loop moves on to the next file.
                Console.WriteLine(OtherApplicationResources.ImagePageAlreadyInList + ex.Message);
            }
        }

        private void AddItem(IImageInfo info, Image thumbnail)
        {
            PictureBox box = new PictureBox();
            // The box is scaled for DPI while the thumbnail keeps its size; Zoom fits the
            // thumbnail into the box and keeps its aspect.
            box.Size = new Size(TwUtil.GetDPIScaledValue(ThumbnailWidth), TwUtil.GetDPIScaledValue(ThumbnailHeight));
            box.SizeMode = PictureBoxSizeMode.Zoom;
            box.Image = thumbnail;
            box.Padding = new Padding(3);
            box.BackColor = Color.White;
            // info and box are captured per thumbnail, so each click toggles its own page.
            box.Click += (sender, e) => ToggleSelection(info, box);
            thumbnailPanel.Controls.Add(box);
            items.Add(info);
            UpdateStatus();
            // Raised after the item is in items, so handlers reading ImageCount see the new total.
            OnImageCountChanged?.Invoke(this, new ImageCountEventArgs(items.Count));
        }

        private void ToggleSelection(IImageInfo info, PictureBox box)
        {
            // Remove returns true when the page was already selected, which turns the click into a
            // deselect; otherwise the page is appended and highlighted.
            if (selectedItems.Remove(info))
            {
                box.BackColor = Color.White;
            }
            else
            {
                selectedItems.Add(info);
                box.BackColor = TwStyle.GetControlHighlightColor();
            }
            UpdateStatus();
        }

        private void UpdateStatus()
        {
            // Shows the selected count and the keyword: two selected with keyword "pages" gives "2
            // pages". The footer button is enabled once there is any page, since it then falls
            // back to all pages.
            StatusText = selectedItems.Count + " " + selectedTextKeyword;
            CustomButtonDefaultEnabled = items.Count > 0;
            Invalidate();
        }

        private void OnAddDocumentClick(object sender, EventArgs e)
        {
            using (OpenFileDialog dialog = new OpenFileDialog())
            {
                dialog.Multiselect = true;
                dialog.Filter = "PDF / images|*.pdf;*.tif;*.tiff;*.png;*.jpg;*.jpeg;*.bmp;*.gif|All files|*.*";
                // The dialog is owned by the form that holds this view, and the chosen files
                // replace any load still running.
                if (dialog.ShowDialog(FindForm()) == DialogResult.OK)
                {
                    AddDocuments(dialog.FileNames);
                }
            }
        }

        protected override void OnLayout(LayoutEventArgs levent)
        {
            base.OnLayout(levent);
            int top = GetHeaderHeight();
            // The thumbnail area spans from under the header to the footer's top, or to the bottom
            // when the footer is hidden; Math.Max keeps the height from going negative when the
            // view is shorter than the header.
            int bottom = FooterVisible ? GetFooterLocation().Y : Height;
            thumbnailPanel.SetBounds(0, top, Width, Math.Max(0, bottom - top));
            addDocumentButton.Location = new Point(TwUtil.GetDPIScaledValue(20), TwUtil.GetDPIScaledValue(15));
        }
    }
}
