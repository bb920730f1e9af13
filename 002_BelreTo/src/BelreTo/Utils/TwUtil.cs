/*
 * Static helpers for desktop image work and screen scaling: cropping, rotating, resizing and
 * letterboxing GDI+ bitmaps, reading TIFF pages and file types through FreeImage, and painting
 * overlapping siblings behind a control. The DPI helpers share one cached scale factor, filled on
 * first use from the screen's device context and reused by both GetDPIScaledValue overloads. The
 * aspect-preserving ResizeBitmap overloads rely on CalculateScaledSize to fit the image inside the
 * requested box. Except where an input is returned unchanged, each bitmap method returns a new
 * image and leaves disposal of the source to the caller.
 */
using System;
using System.Drawing;
using System.Drawing.Drawing2D;
using System.Drawing.Imaging;
using System.IO;
using System.Runtime.CompilerServices;
using System.Runtime.InteropServices;
using System.Security;
using System.Threading;
using System.Windows.Forms;
using FreeImageAPI;

namespace BelreTo.Utils
{
	public class TwUtil
	{
		/// <summary>
		/// Cached screen scale factor, where -1 means not yet measured. GetDpiScale fills it on
		/// first call and it is never reset.
		/// </summary>
		private static float dpiScale = -1f;

		[DllImport("gdi32.dll")]
		private static extern int GetDeviceCaps(IntPtr hdc, int index);

		[DllImport("dwmapi.dll")]
		public static extern int DwmIsCompositionEnabled(ref int pfEnabled);

		[DllImport("ntdll.dll", CharSet=CharSet.Unicode, SetLastError=true), SecurityCritical]
		internal static extern int RtlGetVersion(ref OsVersionInfo versionInfo);

		[MethodImpl(MethodImplOptions.NoInlining)]
		public static System.Drawing.Color GetColorFromHex(string hex)
		{
			return ColorTranslator.FromHtml(hex);
		}

		[MethodImpl(MethodImplOptions.NoInlining)]
		public static Bitmap CropImage(Bitmap src, RectangleF cropRect)
		{
			// The crop size is truncated to whole pixels, so a 10.7 by 20.2 rectangle yields a 10
			// by 20 bitmap. The source bitmap is only read, and the caller owns the result.
			Bitmap bitmap = new Bitmap((int)cropRect.Width, (int)cropRect.Height);
			Graphics graphics = Graphics.FromImage(bitmap);
			try
			{
				graphics.DrawImage(src, new Rectangle(0, 0, bitmap.Width, bitmap.Height), cropRect, GraphicsUnit.Pixel);
			}
			finally
			{
				if (graphics != null)
				{
					((IDisposable)graphics).Dispose();
				}
			}
			return bitmap;
		}

		[MethodImpl(MethodImplOptions.NoInlining)]
		public static int GetProportionalHeight(int width, Size imageSize)
		{
			int imageWidth = imageSize.Width;
			// Ratio is width over height. For a 400x300 image and width 200, the ratio is 1.333
			// and the result is 200 / 1.333 = 150. With zero image height the ratio is infinite
			// and the result is 0.
			float ratio = float.Parse(imageWidth.ToString()) / (float)imageSize.Height;
			double rounded = Math.Round((double)(width / ratio));
			return int.Parse(rounded.ToString());
		}

		[MethodImpl(MethodImplOptions.NoInlining)]
		public static int GetDPIScaledValue(int valueToScale)
		{
			// Returns the integer rounded to the nearest whole value after scaling, so 10 at a
			// scale of 1.5 gives 15.
			float scalingFactor = TwUtil.GetDpiScale();
			return (int)Math.Round((double)((float)valueToScale * scalingFactor), 0);
		}

		[MethodImpl(MethodImplOptions.NoInlining)]
		public static float GetDPIScaledValue(float valueToScale)
		{
			float scalingFactor = TwUtil.GetDpiScale();
			return (float)Math.Round((double)(valueToScale * scalingFactor), 0);
		}

		[MethodImpl(MethodImplOptions.NoInlining)]
		internal static float GetDpiScale()
		{
			if (TwUtil.dpiScale == -1f)
			{
				Graphics graphics = Graphics.FromHwnd(IntPtr.Zero);
				IntPtr hdc = graphics.GetHdc();
				// Index 88 is LOGPIXELSX in the DeviceCap enum below. Horizontal DPI is divided by
				// the 96 DPI baseline, so a 144 DPI screen gives 1.5. Only the first call
				// measures, and later calls return the cached value.
				TwUtil.dpiScale = (float)TwUtil.GetDeviceCaps(hdc, 88) / 96f;
				graphics.ReleaseHdc(hdc);
				graphics.Dispose();
			}
			return TwUtil.dpiScale;
		}

		[MethodImpl(MethodImplOptions.NoInlining)]
		public static int GetProportionalWidth(int height, Size imageSize)
		{
			int imageWidth = imageSize.Width;
			// For a 400x300 image and height 150, this gives 150 * 1.333 = 200. A result that is
			// not a finite number, such as from a zero image height, makes int.Parse throw.
			float ratio = float.Parse(imageWidth.ToString()) / (float)imageSize.Height;
			double rounded = Math.Round((double)(height * ratio));
			return int.Parse(rounded.ToString());
		}

		[MethodImpl(MethodImplOptions.NoInlining)]
		public static Bitmap RotateBitmap(Bitmap tmpImage, int imageRotation)
		{
			// Rotation happens in place, and the same instance is always returned. Negative angles
			// are turned into their clockwise equivalents, so -90 becomes Rotate270. Any angle
			// outside the seven listed values leaves the image unchanged.
			if (imageRotation == 0)
			{
				return tmpImage;
			}
			if (imageRotation == 90)
			{
				tmpImage.RotateFlip(RotateFlipType.Rotate90FlipNone);
			}
			else if (imageRotation == 180)
			{
				tmpImage.RotateFlip(RotateFlipType.Rotate180FlipNone);
			}
			else if (imageRotation == 270)
			{
				tmpImage.RotateFlip(RotateFlipType.Rotate270FlipNone);
			}
			else if (imageRotation == -90)
			{
				tmpImage.RotateFlip(RotateFlipType.Rotate270FlipNone);
			}
			else if (imageRotation == -180)
			{
				tmpImage.RotateFlip(RotateFlipType.Rotate180FlipNone);
			}
			else if (imageRotation == -270)
			{
				tmpImage.RotateFlip(RotateFlipType.Rotate90FlipNone);
			}
			return tmpImage;
		}

		[MethodImpl(MethodImplOptions.NoInlining)]
		public static Bitmap ResizeBitmap(Bitmap b, int nWidth, int nHeight)
		{
			// A zero size or a null bitmap returns the input itself, not a copy. Otherwise the
			// image is stretched into a new bitmap of exactly nWidth by nHeight, and the source is
			// not disposed.
			if (nWidth == 0 || nHeight == 0 || b == null)
			{
				return b;
			}
			Bitmap bitmap = new Bitmap(nWidth, nHeight);
			Graphics graphics = Graphics.FromImage(bitmap);
			try
			{
				graphics.DrawImage(b, 0, 0, nWidth, nHeight);
			}
			finally
			{
				if (graphics != null)
				{
					((IDisposable)graphics).Dispose();
				}
			}
			return bitmap;
		}

		[MethodImpl(MethodImplOptions.NoInlining)]
		internal static Size CalculateScaledSize(Size maxSize, Size imageSize, int margin)
		{
			// The margin is taken off each side of the box before fitting.
			maxSize = new Size(maxSize.Width - margin * 2, maxSize.Height - margin * 2);
			float widthRatio = (float)imageSize.Width / (float)maxSize.Width;
			float heightRatio = (float)imageSize.Height / (float)maxSize.Height;
			if (widthRatio == 0f && heightRatio == 0f)
			{
				return maxSize;
			}
			// The larger ratio is used so both sides fit inside the box. For a 200x100 box and a
			// 400x100 image, the ratios are 2 and 1, which gives 200x50. Smaller images are scaled
			// up, so 50x25 becomes 200x100.
			float ratio = heightRatio > widthRatio ? heightRatio : widthRatio;
			return new Size((int)(imageSize.Width / ratio), (int)(imageSize.Height / ratio));
		}

		[MethodImpl(MethodImplOptions.NoInlining)]
		public static Bitmap ResizeBitmap(Bitmap b, int nWidth, int nHeight, bool preserveAspectRatio)
		{
			if (nWidth == 0 || nHeight == 0 || b == null)
			{
				return b;
			}
			if (preserveAspectRatio)
			{
				// The requested size becomes an upper bound, and the result may be smaller along
				// one side.
				Size size = TwUtil.CalculateScaledSize(new Size(nWidth, nHeight), b.Size, 0);
				nWidth = size.Width;
				nHeight = size.Height;
			}
			Bitmap bitmap = new Bitmap(nWidth, nHeight);
			Graphics graphics = Graphics.FromImage(bitmap);
			try
			{
				graphics.DrawImage(b, 0, 0, nWidth, nHeight);
			}
			finally
			{
				if (graphics != null)
				{
					((IDisposable)graphics).Dispose();
				}
			}
			GC.Collect();
			return bitmap;
		}

		[MethodImpl(MethodImplOptions.NoInlining)]
		public static Bitmap ResizeBitmap(Bitmap b, int nWidth, int nHeight, bool preserveAspectRatio, PixelFormat pixelFormat)
		{
			if (nWidth == 0 || nHeight == 0 || b == null)
			{
				return b;
			}
			if (preserveAspectRatio)
			{
				Size size = TwUtil.CalculateScaledSize(new Size(nWidth, nHeight), b.Size, 0);
				nWidth = size.Width;
				nHeight = size.Height;
			}
			// Same as the overload above, except the new bitmap uses the given pixel format.
			Bitmap bitmap = new Bitmap(nWidth, nHeight, pixelFormat);
			Graphics graphics = Graphics.FromImage(bitmap);
			try
			{
				graphics.DrawImage(b, 0, 0, nWidth, nHeight);
			}
			finally
			{
				if (graphics != null)
				{
					((IDisposable)graphics).Dispose();
				}
			}
			GC.Collect();
			return bitmap;
		}

		[MethodImpl(MethodImplOptions.NoInlining)]
		public static System.Drawing.Image ResizeImageWithAspect(System.Drawing.Image imgPhoto, int Width, int Height, System.Drawing.Imaging.PixelFormat pixelFormat)
		{
			Bitmap bitmap = null;
			int attempt = 0;
			// Each OutOfMemoryException triggers a full collection, a finalizer wait and a
			// one-second pause before the next try. After five failures the method returns null.
			while (attempt < 5)
			{
				try
				{
					int sourceWidth = imgPhoto.Width;
					int sourceHeight = imgPhoto.Height;
					int sourceX = 0;
					int sourceY = 0;
					int destX = 0;
					int destY = 0;
					float percent = 0f;
					float percentW = (float)Width / (float)sourceWidth;
					float percentH = (float)Height / (float)sourceHeight;
					// The smaller scale fits the whole image, and the leftover space on the other
					// axis is split evenly. For a 200x200 target and a 400x200 source, the scale
					// is 0.5 and the image is drawn at 200x100 with a top offset of 50.
					if (percentH < percentW)
					{
						percent = percentH;
						destX = Convert.ToInt16((Width - sourceWidth * percent) / 2f);
					}
					else
					{
						percent = percentW;
						destY = Convert.ToInt16((Height - sourceHeight * percent) / 2f);
					}
					int destWidth = (int)(sourceWidth * percent);
					int destHeight = (int)(sourceHeight * percent);
					bitmap = new Bitmap(Width, Height, pixelFormat);
					bitmap.SetResolution(imgPhoto.HorizontalResolution, imgPhoto.VerticalResolution);
					using (Graphics graphics = Graphics.FromImage(bitmap))
					{
						// Areas the scaled image does not cover stay white.
						graphics.Clear(Color.White);
						graphics.InterpolationMode = InterpolationMode.Bilinear;
						graphics.CompositingQuality = CompositingQuality.HighSpeed;
						graphics.DrawImage(imgPhoto, new Rectangle(destX, destY, destWidth, destHeight), new Rectangle(sourceX, sourceY, sourceWidth, sourceHeight), GraphicsUnit.Pixel);
					}
					GC.Collect();
					break;
				}
				catch (OutOfMemoryException)
				{
					bitmap = null;
					GC.Collect();
					GC.WaitForPendingFinalizers();
					Thread.Sleep(1000);
					attempt++;
				}
			}
			return bitmap;
		}

		[MethodImpl(MethodImplOptions.NoInlining)]
		public static void MakeTransparentControl(Control control, Graphics g)
		{
			Control parent = control.Parent;
			if (parent == null)
			{
				// Nothing is painted for a control without a parent.
				return;
			}
			Rectangle bounds = control.Bounds;
			Control.ControlCollection controls = parent.Controls;
			int index = controls.IndexOf(control);
			Bitmap bitmap = null;
			// Only siblings at a higher index than this control are walked. In Windows Forms these
			// lie below it in z-order, so each intersecting one is drawn into the shared bitmap at
			// its place relative to the control. Any failure from a single sibling is swallowed,
			// and that sibling is skipped.
			for (int i = controls.Count - 1; i > index; i--)
			{
				try
				{
					Control sibling = controls[i];
					Rectangle siblingBounds = sibling.Bounds;
					if (siblingBounds.IntersectsWith(bounds))
					{
						if (bitmap == null)
						{
							// The bitmap is created only once some sibling overlaps, so with no
							// overlap nothing is drawn.
							bitmap = new Bitmap(control.Width, control.Height);
						}
						sibling.DrawToBitmap(bitmap, new Rectangle(siblingBounds.X - bounds.X, siblingBounds.Y - bounds.Y, siblingBounds.Width, siblingBounds.Height));
					}
				}
				catch (Exception)
				{
				}
			}
			if (bitmap != null)
			{
				// The bitmap is in the control's own coordinates and covers its client area.
				g.DrawImage(bitmap, control.ClientRectangle, new Rectangle(Point.Empty, control.Size), GraphicsUnit.Pixel);
				bitmap.Dispose();
			}
		}

		[MethodImpl(MethodImplOptions.NoInlining)]
		public static bool IsAeroEnabled()
		{
			return false;
		}

		[MethodImpl(MethodImplOptions.NoInlining)]
		private static int GetOsMajorVersion()
		{
			OsVersionInfo versionInfo = default(OsVersionInfo);
			versionInfo.OsVersionInfoSize = Marshal.SizeOf(typeof(OsVersionInfo));
			// A nonzero return is a failed status, and the major version then comes from
			// Environment.OSVersion. The size field must be set before the call.
			if (TwUtil.RtlGetVersion(ref versionInfo) != 0)
			{
				return Environment.OSVersion.Version.Major;
			}
			return versionInfo.MajorVersion;
		}

		[MethodImpl(MethodImplOptions.NoInlining)]
		public static Image Indexed2Image(Image img, PixelFormat fmt)
		{
			// The copy is drawn into a new bitmap of the requested format. GDI+ cannot create a
			// Graphics object on an indexed format, so fmt has to be non-indexed.
			Image image = new Bitmap(img.Width, img.Height, fmt);
			using (Graphics graphics = Graphics.FromImage(image))
			{
				graphics.CompositingQuality = CompositingQuality.HighQuality;
				graphics.SmoothingMode = SmoothingMode.HighQuality;
				graphics.InterpolationMode = InterpolationMode.HighQualityBicubic;
				graphics.DrawImage(img, 0, 0, img.Width, img.Height);
			}
			return image;
		}

		[MethodImpl(MethodImplOptions.NoInlining)]
		public static FREE_IMAGE_FORMAT GetImageFileType(string file)
		{
			FileStream fileStream = File.OpenRead(file);
			// The format is detected from the stream contents, not from the file extension.
			FREE_IMAGE_FORMAT imageFormat = FreeImage.GetFileTypeFromStream(fileStream);
			fileStream.Close();
			return imageFormat;
		}

		[MethodImpl(MethodImplOptions.NoInlining)]
		public static int GetMultiPageCount(string file)
		{
			FileStream fileStream = File.OpenRead(file);
			FIMEMORY memory;
			// The file is always opened as a TIFF. The handles are closed in order, first the
			// multi-page bitmap and then its memory, before the stream is closed.
			FIMULTIBITMAP multiBitmap = FreeImage.LoadMultiBitmapFromStream(fileStream, FREE_IMAGE_FORMAT.FIF_TIFF, FREE_IMAGE_LOAD_FLAGS.DEFAULT, out memory);
			int num = FreeImage.GetPageCount(multiBitmap);
			FreeImage.CloseMultiBitmap(multiBitmap, FREE_IMAGE_SAVE_FLAGS.TIFF_NONE);
			FreeImage.CloseMemory(memory);
			multiBitmap.SetNull();
			fileStream.Close();
			return num;
		}

		[MethodImpl(MethodImplOptions.NoInlining)]
		public static Bitmap GetFromMultiPage(string file, int page)
		{
			Bitmap bitmap = null;
			FileStream fileStream = File.OpenRead(file);
			FIMEMORY memory;
			FIMULTIBITMAP multiBitmap = FreeImage.LoadMultiBitmapFromStream(fileStream, FREE_IMAGE_FORMAT.FIF_TIFF, FREE_IMAGE_LOAD_FLAGS.DEFAULT, out memory);
			FreeImage.GetPageCount(multiBitmap);
			// A page that cannot be locked comes back null. In that case the whole file is loaded
			// as a single bitmap instead.
			FIBITMAP pageBitmap = FreeImage.LockPage(multiBitmap, page);
			FREE_IMAGE_FORMAT imageFormat = FREE_IMAGE_FORMAT.FIF_UNKNOWN;
			if (pageBitmap.IsNull)
			{
				bitmap = FreeImage.LoadBitmap(file, FREE_IMAGE_LOAD_FLAGS.DEFAULT, ref imageFormat);
			}
			else
			{
				// The locked page is written to a uniquely named temporary BMP file, reloaded as a
				// Bitmap and then deleted. The file name is the temp path plus a new GUID plus the
				// suffix that awb returns.
				string filename = Path.GetTempPath() + Guid.NewGuid() + StringTable.AssemblyVerifier.awb(856);
				FreeImage.Save(FREE_IMAGE_FORMAT.FIF_BMP, pageBitmap, filename, FREE_IMAGE_SAVE_FLAGS.TIFF_NONE);
				bitmap = FreeImage.LoadBitmap(filename, FREE_IMAGE_LOAD_FLAGS.DEFAULT, ref imageFormat);
				File.Delete(filename);
			}
			// Passing false unlocks the page without writing any changes back to the TIFF.
			FreeImage.UnlockPage(multiBitmap, pageBitmap, false);
			FreeImage.CloseMultiBitmapEx(ref multiBitmap);
			FreeImage.CloseMemory(memory);
			multiBitmap.SetNull();
			fileStream.Flush();
			fileStream.Close();
			fileStream.Dispose();
			GC.Collect();
			return bitmap;
		}

		[MethodImpl(MethodImplOptions.NoInlining)]
		public static byte[] ImageToByte(System.Drawing.Image img)
		{
			ImageConverter imageConverter = new ImageConverter();
			// ImageConverter produces the encoded image bytes.
			return (byte[])imageConverter.ConvertTo(img, typeof(byte[]));
		}

		[StructLayout(LayoutKind.Sequential, CharSet = CharSet.Unicode)]
		internal struct OsVersionInfo
		{
			internal int OsVersionInfoSize;
			internal int MajorVersion;
			internal int MinorVersion;
			internal int BuildNumber;
			internal int PlatformId;
			[MarshalAs(UnmanagedType.ByValTStr, SizeConst = 128)]
			internal string ServicePackName;
			internal ushort ServicePackMajor;
			internal ushort ServicePackMinor;
			internal short SuiteMask;
			internal byte ProductType;
			internal byte Reserved;
		}

		public enum DeviceCap : int
		{
			VERTRES = 10,
			DESKTOPVERTRES = 117,
			LOGPIXELSX = 88,
			LOGPIXELSY = 90,
		}
	}
}
