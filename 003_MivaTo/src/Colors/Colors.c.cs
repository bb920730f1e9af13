/*
 * Image-processing helpers built on GDI+, raw GDI calls and the FreeImage wrapper. They resize,
 * crop, rotate, adjust brightness, contrast and saturation, and reduce images to black-and-white
 * or grayscale palette bitmaps. AdjustImageForFormat chains the pipeline: FreeImage brightness and
 * contrast, then a colour-matrix saturation pass, then ApplyNamedEffect. ApplyNamedEffect
 * thresholds or grays the image and hands it to ConvertToIndexedBitmap, which builds the palette
 * bitmap through a GDI DIB section. Effect names and several lookup keys come from
 * Localization.StringTable by number, so the same number must be used wherever an effect is
 * compared.
 */
namespace Colors {
    using System;
    using System.ComponentModel;
    using System.Drawing;
    using System.Drawing.Imaging;
    using System.Runtime.CompilerServices;
    using System.Runtime.InteropServices;

    /// <summary>
    /// Holds no mutable fields; every method works only on its arguments, the constants below and
    /// the native calls declared here.
    /// </summary>
    internal static class ImageHelpers {

        /// <summary>
        /// Łiczby okreœlaj¹ce wzglêdny wk³ad w jasnoœæ w ka¿dej sk³adowej.
        /// </summary>
        const float RedWeight = 0.3086f;
        /// <summary>
        /// RedWeight, GreenWeight and BlueWeight sum to exactly 1.0 (0.3086 + 0.6094 + 0.082), so a
        /// gray level computed from them maps white to white and black to black.
        /// </summary>
        const float GreenWeight = 0.6094f;
        const float BlueWeight = 0.082f;

        /// <summary>
        /// Kod operacji do skopiowania rozdzielnoœci.
        /// </summary>
        const int SrcCopy = 0xCC0020;

        /// <summary>
        /// Tells CreateDIBSection that the colour table holds literal RGB values rather than
        /// indices into a logical palette.
        /// </summary>
        const uint DibRgbColors = 0u;

        /// <summary>
        /// Marks the DIB as uncompressed.
        /// </summary>
        const uint BiRgb = 0u;

        /// <summary>
        /// Usuwa zasoby GDI.
        /// </summary>
        /// <param name="objectHandle">Dojœcie.</param>
        [DllImport("gdi32.dll", EntryPoint = "DeleteObject")]
        private static extern bool DeleteObject(IntPtr objectHandle);

        /// <summary>
        /// Pobiera uchwyt kontekstu urz¹dzenia dla podanego okna.
        /// </summary>
        /// <param name="windowHandle">Dojœcie.</param>
        [DllImport("user32.dll", EntryPoint = "GetDC")]
        private static extern IntPtr GetDC(IntPtr windowHandle);

        /// <summary>
        /// Tworzy pamiêæ, kontekst urz¹dzenia zgodny z urz¹dzeniem definiowanym przez okreœlony kontekst urz¹dzenia.
        /// </summary>
        /// <param name="deviceContext">Dojœcie.</param>
        [DllImport("gdi32.dll", EntryPoint = "CreateCompatibleDC")]
        private static extern IntPtr CreateCompatibleDC(IntPtr deviceContext);

        /// <summary>
        /// Zwalnia kontekst urz¹dzenia.
        /// </summary>
        /// <param name="windowHandle">Dojœcie do okna, którego kontekst urz¹dzenia jest wydany.</param>
        /// <param name="deviceContext">Dojœcie do kontekstu urz¹dzenia, który ma zostaæ zwolniony.</param>
        [DllImport("user32.dll", EntryPoint = "ReleaseDC")]
        private static extern int ReleaseDC(IntPtr windowHandle, IntPtr deviceContext);

        /// <summary>
        /// Usuwa kontekst urz¹dzenia.
        /// </summary>
        /// <param name="deviceContext">Dojœcie do kontekstu dysku.</param>
        [DllImport("gdi32.dll", EntryPoint = "DeleteDC")]
        private static extern int DeleteDC(IntPtr deviceContext);

        /// <summary>
        /// Wybiera obiekt do okreœlonego kontekstu urz¹dzenia (DC).
        /// Nowy obiekt zastêpuje poprzedni obiekt tego samego typu.
        /// </summary>
        /// <param name="deviceContext">Dojœcie do kontekstu dysku.</param>
        /// <param name="objectHandle">Dojœcie obiektu do wyboru.</param>
        [DllImport("gdi32.dll", EntryPoint = "SelectObject")]
        private static extern IntPtr SelectObject(IntPtr deviceContext, IntPtr objectHandle);

        /// <summary>
        /// Wykonuje przes³anie obrazu bloku danych z poszczególnych pikseli.
        /// </summary>
        /// <param name="destination">Dojœcie do kontekstu danego miejsca docelowego.</param>
        /// <param name="x">WskaŸnik lewy.</param>
        /// <param name="y">WskaŸnik górny.</param>
        /// <param name="width">Szerokoœæ bloku.</param>
        /// <param name="height">Wysokoœæ bloku.</param>
        /// <param name="source">Dojœcie do kontekstu danego Ÿród³a.</param>
        /// <param name="sourceX">WspóIrzêdna x prawego g³ównego pikselowego wyrównania.</param>
        /// <param name="sourceY">WspóIrzêdna y prawego g³ównego pikselowego wyrównania.</param>
        /// <param name="rasterOperation">Kod operacji ³¹czenia.</param>
        [DllImport("gdi32.dll", EntryPoint = "BitBlt")]
        private static extern int BitBlt(IntPtr destination, int x, int y, int width, int height, IntPtr source, int sourceX, int sourceY, int rasterOperation);

        /// <summary>
        /// Pobiera zastosowanie danego DIB i przydziela podany bitmapowy bufor pamiêci.
        /// </summary>
        /// <param name="deviceContext">Dojœcie do kontekstu dysku.</param>
        /// <param name="bitmapInfo">WskaŸnik do struktury BITMAPINFO, która okreœla wymagany rozmiar DIB, sk³adowe koloru danego DIB oraz jego zastosowanie.</param>
        /// <param name="usage">Identyfikator typu danych tablicy koloru w wskaŸniku, bitmapInfo, do struktury BITMAPINFO.</param>
        /// <param name="bits">Adres wskaŸnika zmiennej, która odbiera WskaŸnik do lokalizacji bitów DIB.</param>
        /// <param name="section">Dojœcie do obiektu Przes³any plik.</param>
        /// <param name="offset">Wartoœæ do umieszczenia w podanej sekcji obrazu Przeœlanego pliku do okreœlenia, jak bity Poœcienia s¹ ustawione.</param>
        [DllImport("gdi32.dll", EntryPoint = "CreateDIBSection")]
        private static extern IntPtr CreateDIBSection(IntPtr deviceContext, ref BitmapInfoHeader bitmapInfo, uint usage, out IntPtr bits, IntPtr section, uint offset);

        /// <summary>
        /// Pobiera bitów na pixel formatu.
        /// </summary>
        /// <param name="format">Format bitmapy.</param>
        [MethodImpl(MethodImplOptions.NoInlining)]
        internal static ColorMode ClassifyPixelFormat(PixelFormat format) {
            // Only these two exact formats are recognised. 4bpp indexed and every direct-colour
            // format fall through to Color, and an 8bpp indexed image counts as grayscale whatever
            // its palette holds.
            bool isBlackWhite = format == PixelFormat.Format1bppIndexed;
            bool isGrayscale = format == PixelFormat.Format8bppIndexed;

            if (isBlackWhite)
                return ColorMode.BlackWhite;
            else if (isGrayscale)
                return ColorMode.Grayscale;

            return ColorMode.Color;
        }

        [MethodImpl(MethodImplOptions.NoInlining)]
        private static ImageAttributes CreateSaturationAttributes(float saturation) {
            ImageAttributes attributes = new ImageAttributes();
            // Each output channel becomes saturation times its own input plus (1 - saturation)
            // times the weighted luminance. Example: saturation 0 gives every channel 0.3086R +
            // 0.6094G + 0.082B, a pure gray. A saturation of 1 gives the identity matrix, and 1.5
            // pushes channels further away from gray.
            float complement = 1 - saturation;
            float red = RedWeight * complement;
            float green = GreenWeight * complement;
            float blue = BlueWeight * complement;

            // GDI+ multiplies the row vector [R G B A 1] by this matrix, so row i holds what input
            // channel i adds to each output column. The alpha row and the translation row stay
            // identity.
            ColorMatrix matrix = new ColorMatrix(new float[][]{
                new float[]{red + saturation, red, red, 0.0f, 0.0f},
                new float[]{green, green + saturation, green, 0.0f, 0.0f},
                new float[]{blue, blue, blue + saturation, 0.0f, 0.0f},
                new float[]{0.0f, 0.0f, 0.0f, 1.0f, 0.0f},
                new float[]{0.0f, 0.0f, 0.0f, 0.0f, 1.0f}
            });

            // Makes sure no colour range is turned transparent by this attributes object; only the
            // matrix takes effect.
            attributes.ClearColorKey();
            attributes.SetColorMatrix(matrix);

            return attributes;
        }

        [MethodImpl(MethodImplOptions.NoInlining)]
        internal static Image ApplySaturation(Image image, float saturation) {
            ImageAttributes attributes;
            Bitmap result;
            Graphics graphics;

            if (image != null) {
                // The caller's value is a percentage: 100 becomes 1.0 and leaves colours
                // unchanged, 0 gives grayscale, and 200 doubles each channel's distance from gray.
                attributes = CreateSaturationAttributes(float.Parse(saturation.ToString()) / 100f);

                // The copy is the drawing surface, so the image passed in is never modified and
                // the caller gets a separate bitmap.
                result = new Bitmap(image);

                graphics = System.Drawing.Graphics.FromImage(result);
                try {
                    /// Setup graphics context for best quality
                    graphics.CompositingQuality = System.Drawing.Drawing2D.CompositingQuality.HighQuality;
                    graphics.SmoothingMode = System.Drawing.Drawing2D.SmoothingMode.HighQuality;
                    graphics.InterpolationMode = System.Drawing.Drawing2D.InterpolationMode.HighQualityBicubic;
                    /// Draw the source image using graphics context and apply the image atributes
                    graphics.DrawImage(image, new Rectangle(0, 0, image.Width, image.Height), 0, 0, image.Width, image.Height, GraphicsUnit.Pixel, attributes);

                    // The bitmap is returned from inside the try; the finally block disposes only
                    // the Graphics, and the result belongs to the caller.
                    return result;
                } finally {
                    if (graphics != null) ((IDisposable)graphics).Dispose();
                }
            }

            // A null image yields null instead of an exception.
            return null;
        }

        [MethodImpl(MethodImplOptions.NoInlining)]
        internal static Bitmap ResizeBitmap(Bitmap source, int width, int height, bool keepAspectRatio) {
            Bitmap result;
            Size size;
            Graphics graphics;

            // Zero width or height, or a null source, returns the source object itself rather than
            // a copy, so callers cannot assume a new bitmap.
            if (width == 0 || height == 0 || source == null)
                return source;

            if (keepAspectRatio) {
                // Fits the source into the requested box with no margin. Example: 800x600 into
                // 200x200 gives ratios 4 and 3; dividing by 4 yields 200x150. A smaller source is
                // enlarged the same way.
                size = CalculateFitSize(new Size(width, height), source.Size, 0);

                width = size.Width;
                height = size.Height;
            }

            // The output is always 24bpp RGB, so any alpha channel in the source is not carried
            // over.
            result = new Bitmap(width, height, PixelFormat.Format24bppRgb);

            graphics = System.Drawing.Graphics.FromImage(result);
            try {
                graphics.CompositingQuality = System.Drawing.Drawing2D.CompositingQuality.HighQuality;
                graphics.SmoothingMode = System.Drawing.Drawing2D.SmoothingMode.HighQuality;
                graphics.InterpolationMode = System.Drawing.Drawing2D.InterpolationMode.HighQualityBicubic;
                // Stretches the source to exactly width x height. Without keepAspectRatio the
                // proportions follow the requested size, not the source.
                graphics.DrawImage(source, 0, 0, width, height);
            } finally {
                if (graphics != null)
                    ((IDisposable)graphics).Dispose();
            }

            System.GC.Collect();

            return result;
        }

        [MethodImpl(MethodImplOptions.NoInlining)]
        internal static Bitmap AdjustContrast(Bitmap bitmap, int contrast) {
            if (bitmap != null) {
                // FreeImage works on its own copy; ToBitmap produces a new Bitmap and only the
                // FreeImage object is disposed. The caller's original bitmap stays undisposed and
                // still belongs to the caller. The contrast value is passed to FreeImage
                // unchanged.
                FreeImageAPI.FreeImageBitmap image = new FreeImageAPI.FreeImageBitmap(bitmap);
                image.AdjustContrast(contrast);
                bitmap = image.ToBitmap();
                image.Dispose();

                return bitmap;
            }

            return null;
        }

        [MethodImpl(MethodImplOptions.NoInlining)]
        internal static Bitmap AdjustBrightness(Bitmap bitmap, int brightness) {
            if (bitmap != null) {
                // Same wrap, adjust, convert and dispose sequence as AdjustContrast, with the
                // brightness value passed through unchanged.
                FreeImageAPI.FreeImageBitmap image = new FreeImageAPI.FreeImageBitmap(bitmap);
                image.AdjustBrightness(brightness);
                bitmap = image.ToBitmap();
                image.Dispose();

                return bitmap;
            }

            return null;
        }

        [MethodImpl(MethodImplOptions.NoInlining)]
        internal static Image AdjustImageForFormat(Bitmap bitmap, int brightness, int contrast, int saturation, string effect, int threshold) {
            if (bitmap != null) {
                // Brightness and contrast run on one FreeImage copy before converting back, so
                // only one round trip through FreeImage is needed.
                FreeImageAPI.FreeImageBitmap image = new FreeImageAPI.FreeImageBitmap(bitmap);
                image.AdjustBrightness(brightness);
                image.AdjustContrast(contrast);

                bitmap = image.ToBitmap();
                // The cast holds because ApplySaturation returns a Bitmap for any non-null input,
                // and ToBitmap has just produced one.
                bitmap = (Bitmap)ApplySaturation(bitmap, saturation);
                // The named effect runs last because it can produce an indexed bitmap, and
                // ApplySaturation draws through Graphics, which cannot target indexed formats.
                bitmap = ApplyNamedEffect(bitmap, effect, threshold);
                image.Dispose();

                return bitmap;
            }

            return null;
        }

        [MethodImpl(MethodImplOptions.NoInlining)]
        internal static Image AdjustImage(Bitmap bitmap, int brightness, int contrast, int saturation) {
            if (bitmap != null) {
                // Same sequence as AdjustImageForFormat without the final named effect, so the
                // result stays a direct-colour bitmap.
                FreeImageAPI.FreeImageBitmap image = new FreeImageAPI.FreeImageBitmap(bitmap);
                image.AdjustBrightness(brightness);
                image.AdjustContrast(contrast);

                bitmap = image.ToBitmap();
                bitmap = (Bitmap)ApplySaturation(bitmap, saturation);
                image.Dispose();

                return bitmap;
            }

            return null;
        }

        [MethodImpl(MethodImplOptions.NoInlining)]
        internal static Bitmap ApplyBrightnessOffset(Bitmap bitmap, int offset) {
            // Turns a 0..255 style offset into the 0..1 colour-matrix scale. Example: 51 becomes
            // 0.2.
            float value = ((float)offset / 255);
            MivaTo.CustomColorMatrix filter = new MivaTo.CustomColorMatrix();

            // In the usual 5x5 colour-matrix layout the first four rows keep the channels
            // unchanged and the fifth row holds the offsets added to red, green and blue.
            filter.Matrix =
                new float[][]
                {
                new[]{1f, 0f, 0f, 0f, 0f},
                new[]{0f, 1f, 0f, 0f, 0f},
                new[]{0f, 0f, 1f, 0f, 0f},
                new[] {0f, 0f, 0f, 1f, 0f},
                new[]{value, value, value, 1f, 1f}};

            // How the matrix is applied, and whether a new bitmap is returned, is decided by
            // MivaTo.CustomColorMatrix.Apply.
            return filter.Apply(bitmap);
        }

        [MethodImpl(MethodImplOptions.NoInlining)]
        internal static Bitmap RotateBitmapQuarter(Bitmap bitmap, bool clockwise) {
            Bitmap result;
            if (bitmap != null) {
                // The bitmap is rotated in place and the same instance is returned, so width and
                // height of the caller's object swap.
                result = bitmap;

                // Rotate270FlipNone is a quarter turn counter-clockwise.
                bitmap.RotateFlip(clockwise ? RotateFlipType.Rotate90FlipNone : RotateFlipType.Rotate270FlipNone);

                return result;
            }

            return null;
        }

        [MethodImpl(MethodImplOptions.NoInlining)]
        private static Bitmap RotateBitmapQuarter(Bitmap bitmap, int quarters) {
            Image image;

            if (bitmap == null)
                return null;

            image = bitmap;

            // Quarters 1, 2 and 3 turn clockwise by 90, 180 and 270 degrees. Any other value, 0 or
            // 4 included, leaves the bitmap as it is.
            if (quarters == 1)
                image.RotateFlip(RotateFlipType.Rotate90FlipNone);
            else if (quarters == 2)
                image.RotateFlip(RotateFlipType.Rotate180FlipNone);
            else if (quarters == 3)
                image.RotateFlip(RotateFlipType.Rotate270FlipNone);

            return (Bitmap)image;
        }

        [MethodImpl(MethodImplOptions.NoInlining)]
        internal static ImageCodecInfo FindImageEncoder(string formatDescription) {
            // GetImageEncoders lists the encoders installed with GDI+.
            ImageCodecInfo[] encoders = ImageCodecInfo.GetImageEncoders();

            for (int index = 0; index < encoders.Length; index++) {
                // The match is on the MIME type, exact and case sensitive; null means no encoder
                // has it.
                if (encoders[index].MimeType.Equals(formatDescription)) {
                    return encoders[index];
                }
            }

            return null;
        }

        [MethodImpl(MethodImplOptions.NoInlining)]
        internal static Point CalculateCenteredOffset(Size container, Size content) {
            Point offset = new Point(0, 0);

            // Each size is halved separately with integer division. Example: container 101,
            // content 50 gives 50 - 25 = 25. Content larger than the container gives a negative
            // offset, such as 100 and 200 giving -50.
            offset.X = container.Width / 2 - content.Width / 2;
            offset.Y = container.Height / 2 - content.Height / 2;

            return offset;
        }

        /// <summary>
        /// Zwraca rozmiar obrazu wycinka
        /// </summary>
        [MethodImpl(MethodImplOptions.NoInlining)]
        internal static Size CalculateFitSize(Size bounds, Size size, int margin) {
            float widthRatio, heightRatio, ratio;

            // The margin is taken from both sides of each axis. Example: a 200x100 box with margin
            // 10 becomes 180x80.
            bounds = new Size(bounds.Width - (margin * 2), bounds.Height - (margin * 2));

            widthRatio = (float)size.Width / (float)bounds.Width;
            heightRatio = (float)size.Height / (float)bounds.Height;

            // Only a zero-sized source makes both ratios zero, and then the reduced bounds
            // themselves are returned.
            if (widthRatio == 0 && heightRatio == 0)
                return bounds;

            // The larger ratio belongs to the tighter axis, and dividing both sides by it keeps
            // the aspect ratio. Example: size 400x100 in bounds 200x100 gives ratios 2 and 1, so
            // 200x50. Results are truncated toward zero.
            ratio = heightRatio > widthRatio ? heightRatio : widthRatio;

            return new Size((int)(size.Width / ratio), (int)(size.Height / ratio));
        }

        [MethodImpl(MethodImplOptions.NoInlining)]
        private static uint PackColor(int green, int red, int blue) {
            // Packs as 0x00RRGGBB, which lies in memory as blue, green, red, reserved, the order
            // of a DIB colour-table entry. The first parameter lands in bits 8-15; every caller
            // here passes three equal values.
            return (uint)(((blue) & 0xff) | (((green) & 0xff) << 8) | (((red) & 0xff) << 16));
        }

        [MethodImpl(MethodImplOptions.NoInlining)]
        private static Bitmap ConvertToIndexedBitmap(Bitmap source, int bitsPerPixel) {
            int width, height;
            IntPtr sourceHandle;
            BitmapInfoHeader info;
            uint colorCount;
            IntPtr dibHandle, screenDC, sourceDC, targetDC;
            Bitmap result;
            BitmapInfoHeader header;
            IntPtr bits;

            // Only 1 and 8 bits per pixel are handled; the message and parameter name come from
            // the string table.
            if (bitsPerPixel != 1 && bitsPerPixel != 8)
                throw new ArgumentException(Localization.StringTable.GetString(10748), Localization.StringTable.GetString(10764));

            width = source.Width;
            height = source.Height;
            // GetHbitmap creates a GDI bitmap handle that GDI+ does not free; DeleteObject at the
            // end of the method releases it.
            sourceHandle = source.GetHbitmap();

            header = default(BitmapInfoHeader);
            // 40 is the size of the BITMAPINFOHEADER fields alone; the colour table that follows
            // is not counted.
            header.HeaderSize = 40;
            header.Width = width;
            // A positive height makes the DIB bottom-up.
            header.Height = height;
            header.Planes = 1;
            header.BitCount = (short)bitsPerPixel;
            header.Compression = BiRgb;
            // Rounds the width up to a multiple of 8 and counts bytes as for one bit per pixel.
            // Example: width 10, height 4 gives 16 * 4 / 8 = 8.
            header.SizeImage = (uint)(((width + 7) & 0xFFFFFFF8L) * height / 8L);
            header.XPelsPerMeter = 1000000;
            header.YPelsPerMeter = 1000000;

            info = header;
            // 2 colours for 1bpp, 256 for 8bpp.
            colorCount = 1u << bitsPerPixel;
            info.ColorsUsed = colorCount;
            info.ColorsImportant = colorCount;
            // The marshaled array must hold 256 entries to match SizeConst. For 1bpp only the
            // first two entries are filled, and GDI reads ColorsUsed entries.
            info.Colors = new uint[256];

            // 1bpp gets black at index 0 and white at index 1. 8bpp gets a 256-step gray ramp, so
            // a palette index equals its gray level.
            if (bitsPerPixel == 1) {
                info.Colors[0] = PackColor(0, 0, 0);
                info.Colors[1] = PackColor(255, 255, 255);
            } else {
                for (int index = 0; index < colorCount; index++)
                    info.Colors[index] = PackColor(index, index, index);
            }

            // No device context is passed, because RGB colour-table usage does not need one for
            // the palette.
            dibHandle = CreateDIBSection(IntPtr.Zero, ref info, DibRgbColors, out bits, IntPtr.Zero, 0);

            // The screen DC serves only as the template for the two memory DCs.
            screenDC = GetDC(IntPtr.Zero);
            sourceDC = CreateCompatibleDC(screenDC);
            // Source and target bitmaps are each selected into their own memory DC. BitBlt with
            // SRCCOPY then copies the pixels, and GDI maps each source colour onto the DIB's
            // palette.
            SelectObject(sourceDC, sourceHandle);

            targetDC = CreateCompatibleDC(screenDC);
            SelectObject(targetDC, dibHandle);
            BitBlt(targetDC, 0, 0, width, height, sourceDC, 0, 0, SrcCopy);

            // The managed bitmap is built from the DIB handle before any handle is released.
            result = Image.FromHbitmap(dibHandle);

            // The DCs are deleted before the bitmaps, so neither bitmap is still selected into a
            // DC when DeleteObject runs. GDI does not delete a bitmap that is still selected.
            DeleteDC(sourceDC);
            DeleteDC(targetDC);
            ReleaseDC(IntPtr.Zero, screenDC);

            DeleteObject(sourceHandle);
            DeleteObject(dibHandle);

            return result;
        }

        [MethodImpl(MethodImplOptions.NoInlining)]
        private static Bitmap ConvertToMonochrome(Bitmap source, int threshold) {
            Bitmap argbBitmap;
            BitmapData sourceData;
            int length;
            byte[] sourceBytes;
            Bitmap result;
            BitmapData resultData;
            byte[] resultBytes;
            int height, width;
            Graphics graphics;
            int sourceIndex, targetIndex;
            byte currentByte;
            int mask;

            // A 32bppArgb source is read directly. Any other format is redrawn into a 32bppArgb
            // copy first, so the loop below can step four bytes per pixel.
            if (source.PixelFormat == PixelFormat.Format32bppArgb) {
                argbBitmap = source;
            } else {
                argbBitmap = new Bitmap(source.Width, source.Height, PixelFormat.Format32bppArgb);
                // Matching the source resolution keeps DrawImageUnscaled at one source pixel per
                // target pixel, since it sizes the drawing by resolution.
                argbBitmap.SetResolution(source.HorizontalResolution, source.VerticalResolution);

                graphics = System.Drawing.Graphics.FromImage(argbBitmap);
                try {
                    graphics.DrawImageUnscaled(source, 0, 0);
                } finally {
                    if (graphics != null)
                        ((IDisposable)graphics).Dispose();
                }
            }

            // The pixels are copied into a managed array and the bitmap is unlocked at once; all
            // later reads use the array.
            sourceData = argbBitmap.LockBits(new Rectangle(0, 0, argbBitmap.Width, argbBitmap.Height), ImageLockMode.ReadOnly, PixelFormat.Format32bppArgb);
            length = sourceData.Stride * sourceData.Height;
            sourceBytes = new byte[length];
            System.Runtime.InteropServices.Marshal.Copy(sourceData.Scan0, sourceBytes, 0, length);
            argbBitmap.UnlockBits(sourceData);

            // The default 1bpp palette maps bit 0 to black and bit 1 to white, so a set bit means
            // a pixel brighter than the cut-off.
            result = new Bitmap(argbBitmap.Width, argbBitmap.Height, PixelFormat.Format1bppIndexed);
            resultData = result.LockBits(new Rectangle(0, 0, result.Width, result.Height), ImageLockMode.WriteOnly, PixelFormat.Format1bppIndexed);
            length = resultData.Stride * resultData.Height;
            resultBytes = new byte[length];

            height = argbBitmap.Height;
            width = argbBitmap.Width;
            // The sum compared below ranges 0..765, so with threshold 0 the cut-off is 500. Example:
            // threshold 20 gives 520.
            threshold = 500 + threshold;

            // Each row starts at its own stride offset, because rows in both bitmaps are padded.
            for (int row = 0; row < height; row++) {
                sourceIndex = row * sourceData.Stride;
                targetIndex = row * resultData.Stride;
                currentByte = 0;
                // The leftmost pixel of each group of eight goes into the most significant bit.
                mask = 128;

                for (int column = 0; column < width; column++) {
                    // Pixels are read as 32bppArgb bytes, so in memory each pixel is B,G,R,A;
                    // offsets +0,+1,+2 add blue, green and red.
                    if (sourceBytes[sourceIndex] + sourceBytes[sourceIndex + 1] + sourceBytes[sourceIndex + 2] > threshold)
                        currentByte += (byte)mask;

                    // After the eighth pixel the byte is stored and a new one begun.
                    if (mask == 1) {
                        resultBytes[targetIndex] = currentByte;
                        targetIndex++;
                        currentByte = 0;
                        mask = 128;
                    } else {
                        mask >>= 1;
                    }

                    sourceIndex += 4;
                }

                // A partly filled last byte is flushed. Example: width 10 stores one byte after
                // column 7, then columns 8 and 9 set bits 128 and 64 and are written here.
                if (mask != 128)
                    resultBytes[targetIndex] = currentByte;
            }

            // The whole buffer is copied, padding included; the padding bytes stay zero.
            System.Runtime.InteropServices.Marshal.Copy(resultBytes, 0, resultData.Scan0, length);
            result.UnlockBits(resultData);

            return result;
        }

        [MethodImpl(MethodImplOptions.NoInlining)]
        internal static int CalculateScaledWidth(int size, Bitmap bitmap) {
            float ratio;
            int width;
            double scaled;

            width = bitmap.Width;
            // The ratio is width over height. The string round trip uses the current culture.
            ratio = float.Parse(width.ToString()) / bitmap.Height;
            // size / ratio equals size * height / width, the height that keeps proportions for a
            // width of size. Example: 400x300 with size 150 gives 112.5, which Math.Round's
            // default rounding to even makes 112.
            scaled = Math.Round(size / ratio);

            return int.Parse(scaled.ToString());
        }

        [MethodImpl(MethodImplOptions.NoInlining)]
        internal static int ScaleRelativeDimension(int size, Bitmap bitmap) {
            float ratio;
            int width;
            double scaled;

            width = bitmap.Width;
            ratio = float.Parse(width.ToString()) / bitmap.Height;
            // size * ratio equals size * width / height. Example: 400x300 with size 150 gives 200.
            scaled = Math.Round(size * ratio);

            return int.Parse(scaled.ToString());
        }

        [MethodImpl(MethodImplOptions.NoInlining)]
        private static Bitmap RenderPdfPage(string fileName, int pageIndex, int resolution) {
            // pageIndex is zero-based here and passed on one-based. The same resolution is used
            // for both axes.
            return new PdfPrintingNet.PdfPrint(Localization.StringTable.GetString(10774), Localization.StringTable.GetString(10814)).GetBitmapFromPdfPage(fileName, pageIndex + 1, resolution, resolution);
        }

        [MethodImpl(MethodImplOptions.NoInlining)]
        internal static string GetFileExtension(string fileName) {
            // The separator comes from the string table and is found by its last occurrence, with
            // ordinal comparison.
            int index = fileName.LastIndexOf(Localization.StringTable.GetString(10930), StringComparison.Ordinal);

            if (index > -1) {
                // Everything after the separator's first character is trimmed and upper-cased. A
                // name without the separator yields an empty string.
                return fileName.Substring(index + 1).Trim().ToUpper();
            }

            return "";
        }

        [MethodImpl(MethodImplOptions.NoInlining)]
        internal static Bitmap ResampleRegion(Bitmap bitmap, RectangleF region) {
            Bitmap result;
            Graphics graphics;

            // A region with no positive area returns the input bitmap itself.
            if (region.Height <= 0 || region.Width <= 0)
                return bitmap;

            // Fractional sizes are truncated. Example: a region 10.7 wide gives a 10-pixel-wide
            // result.
            result = new Bitmap((int)region.Width, (int)region.Height, PixelFormat.Format32bppArgb);

            graphics = Graphics.FromImage(result);
            try {
                graphics.CompositingQuality = System.Drawing.Drawing2D.CompositingQuality.HighQuality;
                graphics.SmoothingMode = System.Drawing.Drawing2D.SmoothingMode.HighQuality;
                graphics.InterpolationMode = System.Drawing.Drawing2D.InterpolationMode.HighQualityBicubic;

                // The region, including fractional edges, is resampled bicubically to fill the
                // whole result.
                graphics.DrawImage(bitmap, new Rectangle(0, 0, result.Width, result.Height), region, GraphicsUnit.Pixel);
            } finally {
                if (graphics != null)
                    ((IDisposable)graphics).Dispose();
            }

            return result;
        }

        [MethodImpl(MethodImplOptions.NoInlining)]
        internal static Bitmap CropBitmap(Bitmap bitmap, Rectangle region) {
            // A zero width or height returns the input itself. Otherwise the new bitmap uses
            // Bitmap's default 32bppArgb format, and parts of the region outside the source stay
            // transparent.
            if (region.Width != 0 && region.Height != 0) {
                System.Drawing.Bitmap result = new System.Drawing.Bitmap(region.Width, region.Height);
                Graphics graphics = System.Drawing.Graphics.FromImage(result);
                graphics.DrawImage(bitmap, new Rectangle(0, 0, region.Width, region.Height), region, GraphicsUnit.Pixel);

                return result;
            }

            return bitmap;
        }

        [MethodImpl(MethodImplOptions.NoInlining)]
        internal static int ClampResolution(Bitmap bitmap, int size) {
            // The derived height is capped at 300.
            int value = CalculateScaledWidth(size, bitmap);

            if (value > 300)
                value = 300;

            return value;
        }

        [MethodImpl(MethodImplOptions.NoInlining)]
        internal static Bitmap NormalizeResolution(Bitmap bitmap) {
            // Forces a width of 150 and a proportional height capped at 300. Example: 400x300
            // becomes 150x112, while a 100x400 image would need 600 and is cut to 150x300.
            int height = ClampResolution(bitmap, 150);

            return ResizeBitmap(bitmap, 150, height, false);
        }

        [MethodImpl(MethodImplOptions.NoInlining)]
        private static Bitmap ConvertToGrayscale(Bitmap bitmap) {
            System.Drawing.Bitmap result;
            System.Drawing.Graphics graphics;
            System.Drawing.Imaging.ColorMatrix matrix;
            System.Drawing.Imaging.ImageAttributes attributes;

            // Bitmap's default format here is 32bppArgb, whatever the source format.
            result = new System.Drawing.Bitmap(bitmap.Width, bitmap.Height);
            graphics = System.Drawing.Graphics.FromImage(result);

            graphics.CompositingQuality = System.Drawing.Drawing2D.CompositingQuality.HighQuality;
            graphics.SmoothingMode = System.Drawing.Drawing2D.SmoothingMode.HighQuality;
            graphics.InterpolationMode = System.Drawing.Drawing2D.InterpolationMode.HighQualityBicubic;

            // Every output channel gets 0.3R + 0.59G + 0.11B. Example: pure red 255 becomes gray
            // 76.5 in each channel; alpha is kept.
            matrix = new System.Drawing.Imaging.ColorMatrix(
            new float[][]
            {
                new float[]{0.3f, 0.3f, 0.3f, 0, 0},
                new float[]{0.59f, 0.59f, 0.59f, 0, 0},
                new float[]{0.11f, 0.11f, 0.11f, 0, 0},
                new float[]{0, 0, 0, 1, 0},
                new float[]{0, 0, 0, 0, 1}
            });

            attributes = new System.Drawing.Imaging.ImageAttributes();
            attributes.SetColorMatrix(matrix);

            graphics.DrawImage(bitmap, new Rectangle(0, 0, bitmap.Width, bitmap.Height), 0, 0, bitmap.Width, bitmap.Height, System.Drawing.GraphicsUnit.Pixel, attributes);
            graphics.Dispose();

            return result;
        }

        [MethodImpl(MethodImplOptions.NoInlining)]
        internal static Bitmap ApplyBitDepthFilter(string effect, Bitmap bitmap) {
            // String == compares values ordinally, so the effect name must match the string-table
            // entry exactly.
            if (effect == Localization.StringTable.GetString(10026))
                return ConvertToIndexedBitmap(bitmap, 1);

            if (effect == Localization.StringTable.GetString(10936))
                return ConvertToIndexedBitmap(bitmap, 8);

            return bitmap;
        }

        [MethodImpl(MethodImplOptions.NoInlining)]
        internal static Bitmap ApplyNamedEffect(Bitmap bitmap, string effect, int threshold) {
            // Thresholding is skipped when the bitmap is already 1bpp indexed. Otherwise the
            // ConvertToMonochrome result goes through ConvertToIndexedBitmap, which rebuilds it
            // with an explicit black and white palette.
            if (effect == Localization.StringTable.GetString(10026) && bitmap.PixelFormat != PixelFormat.Format1bppIndexed) {
                bitmap = ConvertToMonochrome(bitmap, threshold);

                return ApplyBitDepthFilter(effect, bitmap);
            }

            // The grayscale effect runs whatever the input format, then becomes an 8bpp bitmap
            // with a gray palette.
            if (effect == Localization.StringTable.GetString(10936)) {
                bitmap = ConvertToGrayscale(bitmap);

                return ApplyBitDepthFilter(effect, bitmap);
            }

            // Any other effect name returns the same instance untouched.
            return bitmap;
        }

        [MethodImpl(MethodImplOptions.NoInlining)]
        private static RotateFlipType GetRotateFlipType(string orientation) {
            // These are the eight EXIF orientation values. A non-numeric string makes int.Parse
            // throw a FormatException. Example: 6 maps to a quarter turn clockwise.
            switch (int.Parse(orientation)) {
                case 1:
                    return RotateFlipType.RotateNoneFlipNone;

                case 2:
                    return RotateFlipType.RotateNoneFlipX;

                case 3:
                    return RotateFlipType.Rotate180FlipNone;

                case 4:
                    return RotateFlipType.Rotate180FlipX;

                case 5:
                    return RotateFlipType.Rotate90FlipX;

                case 6:
                    return RotateFlipType.Rotate90FlipNone;

                case 7:
                    return RotateFlipType.Rotate270FlipX;

                case 8:
                    return RotateFlipType.Rotate270FlipNone;

                default:
                    // Numbers outside 1..8 mean no change.
                    return RotateFlipType.RotateNoneFlipNone;
            }
        }

        /// <summary>
        /// Obraca obraz zgodnie z EXIF-em
        /// </summary>
        [MethodImpl(MethodImplOptions.NoInlining)]
        internal static Bitmap ApplyExifRotation(Bitmap bitmap, string orientation) {
            Goheer.EXIF.EXIFextractor exif;
            RotateFlipType rotation;

            // The bitmap is passed by reference to the EXIF reader together with a string-table
            // value.
            exif = new Goheer.EXIF.EXIFextractor(ref bitmap, Localization.StringTable.GetString(10948));

            // An orientation tag in the image takes precedence over the orientation argument.
            if (exif[Localization.StringTable.GetString(2324)] != null) {
                rotation = GetRotateFlipType(exif[Localization.StringTable.GetString(2324)].ToString());

                // An identity orientation skips the RotateFlip call.
                if (rotation != RotateFlipType.RotateNoneFlipNone)
                    bitmap.RotateFlip(rotation);
            } else if (orientation != null) {
                // Without the tag, a non-null argument is used; if both are missing the bitmap is
                // left as it is.
                bitmap.RotateFlip(GetRotateFlipType(orientation));
            }

            // Rotation happens in place, so the returned object is the one passed in.
            return bitmap;
        }

        [MethodImpl(MethodImplOptions.NoInlining)]
        internal static bool IsIndexedPixelFormat(Bitmap bitmap) {
            PixelFormat format = bitmap.PixelFormat;

            // Formats are compared for equality against these four values only, so other formats
            // carrying the indexed flag are not matched.
            return format == PixelFormat.Indexed
                || format == PixelFormat.Format1bppIndexed
                || format == PixelFormat.Format4bppIndexed
                || format == PixelFormat.Format8bppIndexed;
        }

        [MethodImpl(MethodImplOptions.NoInlining)]
        internal static Bitmap ConvertPixelFormat(Bitmap bitmap, PixelFormat format) {
            // Graphics.FromImage throws for indexed pixel formats, so format must be a
            // direct-colour one.
            Bitmap result = new Bitmap(bitmap.Width, bitmap.Height, format);

            Graphics.FromImage(result).DrawImage(bitmap, 0, 0, bitmap.Width, bitmap.Height);
            bitmap = result;

            return result;
        }

        /// <summary>
        /// Struktura BITMAPINFOHEADER reprezentuje informacje na temat wymiaru i formatu kolorów bitmapy DIB.
        /// </summary>
        private struct BitmapInfoHeader {
            /// <summary>
            /// The fields follow the BITMAPINFOHEADER layout in order, and HeaderSize must be 40
            /// for it.
            /// </summary>
            public uint HeaderSize;
            public int Width;
            public int Height;
            public short Planes;
            public short BitCount;
            public uint Compression;
            public uint SizeImage;
            public int XPelsPerMeter;
            public int YPelsPerMeter;
            public uint ColorsUsed;
            public uint ColorsImportant; ///Liczba kolorów important.

            /// <summary>
            /// The 256 colour entries are marshaled inline directly after the header, which
            /// together form the BITMAPINFO that CreateDIBSection reads.
            /// </summary>
            [MarshalAs( UnmanagedType.ByValArray, SizeConst = 256)]
            public uint[] Colors; ///Tabela kolorów
        }
    }
}
