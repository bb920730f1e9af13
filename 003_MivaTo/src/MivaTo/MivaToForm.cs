/*
 * Loads image and PDF pages into the page editor on a background thread and manages which page
 * thumbnails in pagesPanel are selected. btnOpenFiles_Click stores the chosen paths in
 * filesToLoad, starts the ku timer and a thread running LoadBitmaps, which calls LoadBitmap for
 * each file. LoadBitmap picks a loader by extension: PDF rendering, multi-page TIFF, or a single
 * image with a FreeImage fallback. Every page then goes through AddBitmap. The UI thread and the
 * loader share stopLoading: the click handlers clear it before starting, the loader checks it
 * between files and pages, and LoadBitmaps sets it when it finishes.
 */
using System;
using System.Collections.Generic;
using System.ComponentModel;
using System.Drawing;
using System.Drawing.Imaging;
using System.IO;
using System.Linq;
using System.Runtime.CompilerServices;
using System.Threading;
using System.Windows.Forms;
using FreeImageAPI;
using O2S.Components.PDFRender4NET;

namespace MivaTo
{
	[LicenseProvider(typeof(Licensing2.DataClient))]
	public partial class MivaToForm : System.Windows.Forms.Form
	{
		/// <summary>
		/// Set by btnOpenFiles_Click before loadThread starts and read only by LoadBitmaps, so it
		/// must be assigned before the thread begins.
		/// </summary>
		private string[] filesToLoad;
		/// <summary>
		/// Shared between the UI thread and loadThread. False means loading may run. Loading ends
		/// early once it becomes true, and LoadBitmaps sets it to true after its loop.
		/// </summary>
		private bool stopLoading;
		/// <summary>
		/// Replaced with a new Thread on every open or scan; the previous Thread object is not
		/// joined or checked.
		/// </summary>
		private Thread loadThread;
		private bool fq;
		private bool fr;
		private bool fs;
		private bool ft;
		private bool fu;
		private bool fv;
		private bool fw;
		private bool fx;
		private bool fy;
		private bool fz;
		private bool ga;
		private bool gb;
		private bool gc;
		private bool gd;
		private bool ge;
		private bool gf;
		private PictureBox pictureBox1;
		private Button button1;
		private Button button2;
		private TabControl tabControl1;
		private TabPage tabPage1;
		private TabPage tabPage2;
		private Panel panel1;
		private Button button3;
		private Button button4;
		private IContainer components;
		private ToolStrip toolStrip1;
		private ToolStripButton toolStripButton1;
		private ToolStripButton toolStripButton2;
		private ToolStripButton toolStripButton3;
		private MenuStrip menuStrip1;
		private ToolStripMenuItem toolStripMenuItem1;
		private ToolStripMenuItem toolStripMenuItem2;
		private ToolStripMenuItem toolStripMenuItem3;
		private ToolStripMenuItem toolStripMenuItem4;
		private ToolStripMenuItem toolStripMenuItem5;
		private ToolStripMenuItem toolStripMenuItem6;
		private ToolStripMenuItem toolStripMenuItem7;
		private TabPage tabPage3;
		private ToolStripContainer toolStripContainer1;
		private Panel pagesPanel;
		private Button button20;
		private TrackBar trackBar1;
		private TrackBar trackBar2;
		private TrackBar trackBar3;
		private TextBox hj;
		private TextBox hk;
		private Label label1;
		private Label label2;
		private Label label3;
		private Label label4;
		private CheckBox il;
		private GroupBox groupBox1;
		private Button button5;
		private Button button6;
		private Label label5;
		private Button button7;
		private Panel editingColumn;
		private PictureBox hw;
		private ToolTip hx;
		private Button button8;
		private Panel panel3;
		private StatusStrip statusStrip1;
		private ToolStripStatusLabel toolStripStatusLabel1;
		private Button button9;
		private Button button10;
		private Button button21;
		private Button button22;
		private Button button23;
		private ToolStripButton toolStripButton4;
		private ToolStripButton toolStripButton5;
		private ToolStripButton toolStripButton6;
		private CheckBox checkBox2;
		private ContextMenuStrip contextMenuStrip1;
		private ToolStripMenuItem toolStripMenuItem8;
		private Bitmap ip;
		private TrackBar trackBar4;
		private Label label6;
		private TabPage tabPage4;
		private CheckBox checkBox3;
		private CheckBox checkBox4;
		private NumericUpDown numericUpDown1;
		private Label label7;
		private CheckBox checkBox5;
		private TrackBar trackBar5;
		private TrackBar trackBar6;
		private ComboBox lm;
		private Label label8;
		private Label label9;
		private Label label10;
		private Label label11;
		private ComboBox li;
		private Label label12;
		private TrackBar trackBar7;
		private Label label13;
		private ComboBox comboBox3;
		private Label label14;
		private ComboBox comboBox4;
		private Label label15;
		private GroupBox groupBox2;
		private RadioButton radioButton1;
		private RadioButton radioButton2;
		private Label label16;
		private ComboBox comboBox5;
		private Button button11;
		private ComboBox jk;
		private GroupBox groupBox3;
		private Label label17;
		private Button button24;
		private Button button25;
		private ToolStripMenuItem toolStripMenuItem9;
		private Button button12;
		private Button button13;
		private ContextMenuStrip contextMenuStrip2;
		private ToolStripMenuItem toolStripMenuItem10;
		private ToolStripMenuItem toolStripMenuItem11;
		private ToolStripMenuItem toolStripMenuItem12;
		private ToolStripMenuItem toolStripMenuItem13;
		private ToolStripMenuItem toolStripMenuItem14;
		private ToolStripMenuItem toolStripMenuItem15;
		private Button button14;
		private Label label18;
		private Panel panel5;
		private Button button15;
		private ProgressBar progressBar1;
		private Label label19;
		private Label label20;
		private Label label21;
		private ProgressBar kn;
		private Label label22;
		private Label label23;
		private System.Windows.Forms.Timer ku;
		private NumericUpDown numericUpDown2;
		private Label label24;
		private CheckBox checkBox6;
		private CheckBox checkBox7;
		private CheckBox checkBox8;
		private Label label25;
		private Label label26;
		private ToolStripMenuItem toolStripMenuItem16;
		private Label label27;
		private Label label28;
		private Button button16;
		private Button button17;
		private PictureBox pictureBox3;
		private ComboBox js;
		private Label label29;
		private Button button18;
		private ToolStripMenuItem toolStripMenuItem17;
		private ComboBox jg;
		private Label label30;
		private ToolStripMenuItem toolStripMenuItem18;
		private Button button19;
		private ToolStripMenuItem toolStripMenuItem19;
		private TrackBar trackBar8;
		private int ls;
		private int lt;
		private int lu;
		private Point lv;
		private Point lw;
		private ConfigUtil appConfig;
		private Control control1;
		/// <summary>
		/// Readonly, so the list reference is fixed for the form's lifetime even though its
		/// contents can change.
		/// </summary>
		private readonly List<BitmapInfo> editingPages;
		private Bitmap ma;
		private CustomPictureBox mb;
		private bool mc;
		private bool md;
		private bool me;
		private bool mf;
		private bool mg;
		private int mh;
		private readonly List<Action> pictureActions;
		private m.bc mj;
		private Rectangle mk;
		private Touchless.Vision.Camera.CameraFrameSource cameraSource;
		/// <summary>
		/// Static, so one frame is shared by every instance of the form.
		/// </summary>
		private static Bitmap latestFrame;
		private Colors.DeviceOptions mn;
		/// <summary>
		/// Static so that the static ClonePictureBox can reach it as well as the instance methods.
		/// </summary>
		private static m.p appLog;
		private List<object> mp;
		private Thread mq;
		private Thread mr;
		private m.bc ms;
		private static Comparison<CustomPictureBox> mt;

		[MethodImpl(MethodImplOptions.NoInlining)]
		private void LoadBitmaps()
		{
			appLog.fh("The device used for storage is a commodore 64 with SD² device, connected to PET 8032 computer 60 minutes away.\r\nYou will eventually have to give it all the files, then take a break until it sends back pdf's with all the images.");
			nj(true);
			int i = 0;
			string[] loadFilenames = filesToLoad;
			for (int j = 0; j < loadFilenames.Length; j++)
			{
				string filename = loadFilenames[j];
				if (!stopLoading)
				{
					LoadBitmap(filename, i, filesToLoad.Length);
					i++;
				}
			}
			// Marks loading as finished; the flag stays true until the next open or scan clears
			// it.
			stopLoading = true;
		}

		[MethodImpl(MethodImplOptions.NoInlining)]
		private void UpdateButtons()
		{
			// hasPictures counts any control in pagesPanel, while the second flag depends on
			// GetImagesFromPanel returning more than zero. Buttons 5, 7 and 9 follow the second
			// flag; buttons 6 and 8 need only hasPictures.
			bool hasPictures = pagesPanel.Controls.Count > 0;
			bool hasDocumentWithSelectedPages = GetImagesFromPanel(pagesPanel, true) > 0;

			// button10 is enabled whatever the panel holds.
			button10.Enabled = true;
			button6.Enabled = hasPictures;
			button5.Enabled = hasDocumentWithSelectedPages;
			button8.Enabled = hasPictures;
			button9.Enabled = hasDocumentWithSelectedPages;
			button7.Enabled = hasDocumentWithSelectedPages;
		}

		[MethodImpl(MethodImplOptions.NoInlining)]
		private void btnOpenFiles_Click(object sender, EventArgs e)
		{
			appLog.fh("Opening files");
			OpenFileDialog openFileDialog = new OpenFileDialog();
			openFileDialog.Filter = "Images and PDF files|*.bmp;*.jpg;*.jpeg;*.png;*.gif;*.tif;*.tiff;*.pdf";
			openFileDialog.Multiselect = true;
			// Cancelling leaves filesToLoad, loadThread and the timer untouched.
			if (openFileDialog.ShowDialog() != DialogResult.OK)
			{
				return;
			}
			no(!gf);
			SelectTab(1);
			// The order matters: paths, then thread, then stopLoading = false, then timer and
			// thread start. If the flag were still true when the thread started, LoadBitmaps would
			// skip every file.
			filesToLoad = openFileDialog.FileNames;
			loadThread = new Thread(LoadBitmaps);
			stopLoading = false;
			ku.Enabled = true;
			ku.Start();
			loadThread.Start();
		}

		[MethodImpl(MethodImplOptions.NoInlining)]
		private void btnScan_Click(object sender, EventArgs e)
		{
			appLog.fh("Scanning");
			// Scanning uses the same start pattern as opening files, but runs ScanImages on
			// loadThread and shows the wait cursor.
			stopLoading = false;
			loadThread = new Thread(ScanImages);
			nj(false);
			no(true);
			Cursor = Cursors.WaitCursor;
			ku.Enabled = true;
			ku.Start();
			loadThread.Start();
		}

		[MethodImpl(MethodImplOptions.NoInlining)]
		private int GetPictureBoxPosition(int startPosition)
		{
			// Indexes 0 to 3 have no earlier row of four, so they start at position 0.
			if (startPosition < 4)
			{
				return 0;
			}

			int pictureBoxSelectedLastPosition = 0;

			// Looks at the four controls just before startPosition, which form the previous row,
			// and returns the lowest Bottom among them. For example, for startPosition 6 it checks
			// controls 2 to 5. This assumes pagesPanel.Controls holds at least startPosition
			// entries.
			for (int pictureBoxSelectedPosition = startPosition - 4; pictureBoxSelectedPosition < startPosition; pictureBoxSelectedPosition++)
			{
				int bottom = pagesPanel.Controls[pictureBoxSelectedPosition].Bottom;
				if (bottom > pictureBoxSelectedLastPosition)
				{
					pictureBoxSelectedLastPosition = bottom;
				}
			}

			return pictureBoxSelectedLastPosition;
		}

		[MethodImpl(MethodImplOptions.NoInlining)]
		private void AddBitmap(Bitmap bitmap, string fileName, int page, int pageCount, int index, int count)
		{
			// Forwards all six arguments to nq unchanged. Page is zero-based within the file and
			// index is the file's position in the batch.
			appLog.fh("Adding bitmap");
			nq(bitmap, fileName, page, pageCount, index, count);
		}

		[MethodImpl(MethodImplOptions.NoInlining)]
		private void Pic_MouseDoubleClick(object sender, EventArgs e)
		{
			appLog.fh("OK, 1, 2, 3 Go!");

			// The sender is the inner PictureBox; the CustomPictureBox that holds selection state
			// is its Parent, so a sender of another type skips straight to qe and UpdateButtons.
			PictureBox pictureBox = sender as PictureBox;

			if (pictureBox != null)
			{
				CustomPictureBox customPictureBox = pictureBox.Parent as CustomPictureBox;

				// This is an exact comparison, so Ctrl combined with Shift or Alt counts as not
				// pressed.
				bool isControlButtonPressed = ModifierKeys == Keys.Control;

				if (customPictureBox != null)
				{
					customPictureBox.ToggleSelection();

					// Without Ctrl, every other box's selection shape is hidden, leaving at most
					// the clicked box selected; with Ctrl, the other selections are kept.
					if (!isControlButtonPressed)
					{
						// The foreach casts every child to CustomPictureBox. Any other control
						// type in pagesPanel would throw InvalidCastException here.
						foreach (CustomPictureBox control in pagesPanel.Controls)
						{
							if (control == customPictureBox) continue;
							control.SelectionShape.Visible = false;
						}
					}
				}
			}

			qe(pagesPanel);
			UpdateButtons();
		}

		[MethodImpl(MethodImplOptions.NoInlining)]
		private void LoadBitmap(string fileName, int index, int count)
		{
			// Checked on entry because LoadBitmaps may still call here after another thread has
			// set the flag.
			if (stopLoading)
			{
				return;
			}

			appLog.fh(string.Format("loaidding & process : {0}", fileName, index, count));
			string extension = Path.GetExtension(fileName);

			// The extension check ignores case, so ".PDF" also takes this branch rather than the
			// plain image path.
			if (string.Equals(extension, ".pdf", StringComparison.OrdinalIgnoreCase))
			{
				try
				{
					PDFFile pdfFile = PDFFile.Open(fileName);
					pdfFile.SerialNumber = "YOUR-SERIAL-NUMBER";
					// Any exception from opening or rendering shows ex.Message and drops the
					// file's remaining pages. Pages already passed to AddBitmap stay.
					for (int page = 0; page < pdfFile.PageCount; page++)
					{
						if (stopLoading)
						{
							return;
						}
						// Each page is rendered at appConfig.DocumentResolution and then cloned, so
						// the Bitmap handed on is a separate object from the one GetPageImage
						// returned.
						Bitmap pageBitmap = (Bitmap)pdfFile.GetPageImage(page, (float)appConfig.DocumentResolution).Clone();
						AddBitmap(pageBitmap, fileName, page, pdfFile.PageCount, index, count);
					}
				}
				catch (Exception ex)
				{
					MessageBox.Show(ex.Message);
				}
				return;
			}

			// Multi-page images are read in full by LoadMultiPageImage first. Only each page's
			// Thumbnail is passed on, with its zero-based page number and the total page count.
			if (".tif.tiff".Contains(extension))
			{
				List<BitmapInfo> pages = LoadMultiPageImage(fileName);
				for (int page = 0; page < pages.Count; page++)
				{
					if (stopLoading)
					{
						return;
					}
					AddBitmap(pages[page].Thumbnail, fileName, page, pages.Count, index, count);
				}
				return;
			}

			try
			{
				if (stopLoading)
				{
					return;
				}
				Bitmap bitmap;
				try
				{
					// GDI+ raises OutOfMemoryException for formats it cannot decode, which is what
					// sends a file to the FreeImage loader.
					bitmap = (Bitmap)Image.FromFile(fileName);
				}
				catch (OutOfMemoryException)
				{
					FIBITMAP dib = FreeImage.LoadEx(fileName);
					bitmap = FreeImage.GetBitmap(dib);
					// The native handle is unloaded after GetBitmap has converted it to a managed
					// Bitmap. Any exception from either loader ends in the generic "Cannot load
					// file" message.
					FreeImage.UnloadEx(ref dib);
				}
				// A plain image is always reported as page 0 of 1.
				AddBitmap(bitmap, fileName, 0, 1, index, count);
			}
			catch
			{
				MessageBox.Show("Cannot load file: " + fileName);
			}
		}

		[MethodImpl(MethodImplOptions.NoInlining)]
		private static CustomPictureBox ClonePictureBox(CustomPictureBox source)
		{
			appLog.fh("Passing!");
			CustomPictureBox customPictureBox = new CustomPictureBox();
			BitmapInfo buildBitmapInfo = new BitmapInfo
			{
				Height = ((BitmapInfo)source.BitmapInfo).Height,
				Width = ((BitmapInfo)source.BitmapInfo).Width,
				Threshold = ((BitmapInfo)source.BitmapInfo).Threshold,
				FileName = ((BitmapInfo)source.BitmapInfo).FileName,
				Page = ((BitmapInfo)source.BitmapInfo).Page,
				BitmapImage = ((BitmapInfo)source.BitmapInfo).BitmapImage,
				Thumbnail = ((BitmapInfo)source.BitmapInfo).Thumbnail,
				Clean = ((BitmapInfo)source.BitmapInfo).Clean,
				Deskew = ((BitmapInfo)source.BitmapInfo).Deskew,
				Split = ((BitmapInfo)source.BitmapInfo).Split,
				OriginalColorType = ((BitmapInfo)source.BitmapInfo).OriginalColorType,
				ColorType = ((BitmapInfo)source.BitmapInfo).ColorType
			};
			foreach (Action action in ((BitmapInfo)source.BitmapInfo).Actions)
			{
				buildBitmapInfo.Actions.Add(action);
			}
			if (((BitmapInfo)source.BitmapInfo).BitmapImage != null)
			{
				buildBitmapInfo.BitmapImage = (Bitmap)((Bitmap)((BitmapInfo)source.BitmapInfo).BitmapImage).Clone();
			}
			if (((BitmapInfo)source.BitmapInfo).Thumbnail != null)
			{
				buildBitmapInfo.Thumbnail = (Bitmap)((Image)((BitmapInfo)source.BitmapInfo).Thumbnail).Clone();
			}

			customPictureBox.SelectionShape.Visible = source.SelectionShape.Visible;
			customPictureBox.BitmapInfo = buildBitmapInfo;
			return customPictureBox;
		}

		[MethodImpl(MethodImplOptions.NoInlining)]
		private void btnSelectAll_Click(object sender, EventArgs e)
		{
			// Both select handlers call rb on pagesPanel and differ only in the bool they pass:
			// true here and false in btnSelectNone_Click.
			rb(pagesPanel, true);
		}

		[MethodImpl(MethodImplOptions.NoInlining)]
		private void btnSelectNone_Click(object sender, EventArgs e)
		{
			rb(pagesPanel, false);
		}
	}

}
