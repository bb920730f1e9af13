using System;
using System.Collections.Generic;
using System.Drawing;
using System.Drawing.Drawing2D;
using System.Drawing.Imaging;
using System.IO;
using BelreTo.Utils;
using Colors;
using O2S.Components.PDFRender4NET;

namespace MivaTo
{
    /// <summary>
    /// The main window's page helpers that Colors.ImageHelpers and TwUtil do not hold: a page's
    /// colour type and depth, the page loaded from its file, its edit actions replayed, its thumbnail.
    /// </summary>
    internal static class ImageUtil
    {
        /// <summary>BitmapInfo.COLOR_BW, COLOR_GRAY or COLOR_COLOR by the picture's pixel format.</summary>
        internal static string GetColorType(Bitmap bitmap)
        {
            switch (ImageHelpers.ClassifyPixelFormat(bitmap.PixelFormat))
            {
                case Colors.ColorMode.BlackWhite:
                    return BitmapInfo.COLOR_BW;
                case Colors.ColorMode.Grayscale:
                    return BitmapInfo.COLOR_GRAY;
                default:
                    return BitmapInfo.COLOR_COLOR;
            }
        }

        /// <summary>The colour depth a page is saved with: 1 for black and white, 8 for grey, 24 for colour.</summary>
        internal static long GetBits(BitmapInfo info)
        {
            if (info.IsBW())
            {
                return 1;
            }
            return info.IsGray() ? 8 : 24;
        }

        /// <summary>The page with its edits: loaded from its file (a PDF page at the given resolution) and its actions replayed.</summary>
        internal static Bitmap GetBitmap(BitmapInfo info, int dpi)
        {
            return ExecuteActions(LoadPage(info, dpi), info.Actions);
        }

        /// <summary>The page as loaded: the camera picture, a PDF page at the given resolution, a TIFF page or the image file.</summary>
        internal static Bitmap LoadPage(BitmapInfo info, int dpi)
        {
            if (info.FromCamera)
            {
                return (Bitmap)info.BitmapImage.Clone();
            }
            string extension = Path.GetExtension(info.FileName).ToLower();
            if (extension == ".pdf")
            {
                return (Bitmap)PDFFile.Open(info.FileName).GetPageImage(info.Page, dpi).Clone();
            }
            if (extension == ".tif" || extension == ".tiff")
            {
                return TwUtil.GetFromMultiPage(info.FileName, info.Page);
            }
            using (Image image = Image.FromFile(info.FileName))
            {
                return new Bitmap(image);
            }
        }

        /// <summary>Replays edit actions on a picture, in their order.</summary>
        internal static Bitmap ExecuteActions(Bitmap bitmap, List<Action> actions)
        {
            foreach (Action action in actions)
            {
                switch (action.ActionType)
                {
                    case ActionType.Brightness:
                        bitmap = ImageHelpers.AdjustBrightness(bitmap, Convert.ToInt32(action.Value));
                        break;
                    case ActionType.Contrast:
                        bitmap = ImageHelpers.AdjustContrast(bitmap, Convert.ToInt32(action.Value));
                        break;
                    case ActionType.Saturation:
                        bitmap = (Bitmap)ImageHelpers.ApplySaturation(bitmap, Convert.ToSingle(action.Value));
                        break;
                    case ActionType.ColorType:
                        ColorInfo colorInfo = (ColorInfo)action.Value;
                        bitmap = ImageHelpers.ApplyNamedEffect(bitmap, colorInfo.ColorType, colorInfo.Threshold);
                        break;
                    case ActionType.Crop:
                        bitmap = ImageHelpers.CropBitmap(bitmap, (Rectangle)action.Value);
                        break;
                    case ActionType.Resize:
                        Size size = (Size)action.Value;
                        bitmap = TwUtil.ResizeBitmap(bitmap, size.Width, size.Height);
                        break;
                    case ActionType.Deskew:
                        bitmap = ImageTools.RotateImage(bitmap, Convert.ToSingle(action.Value));
                        break;
                    case ActionType.Rotation:
                        // Relative counts the quarter turns to the right since the previous rotation.
                        for (int turn = 0; turn < ((RotationValue)action.Value).Relative; turn++)
                        {
                            bitmap = ImageHelpers.RotateBitmapQuarter(bitmap, true);
                        }
                        break;
                }
            }
            return bitmap;
        }

        /// <summary>A 150 pixel wide copy that keeps the aspect ratio.</summary>
        internal static Bitmap CreateThumbnail(Bitmap bitmap)
        {
            return TwUtil.ResizeBitmap(bitmap, 150, ImageHelpers.CalculateScaledWidth(150, bitmap));
        }
    }

    /// <summary>Turns a picture by any angle (deskew); the corners it uncovers are white.</summary>
    internal static class ImageTools
    {
        internal static Bitmap RotateImage(Bitmap bitmap, float angle)
        {
            double radians = angle * Math.PI / 180;
            double cos = Math.Abs(Math.Cos(radians));
            double sin = Math.Abs(Math.Sin(radians));
            int width = (int)Math.Round(bitmap.Width * cos + bitmap.Height * sin);
            int height = (int)Math.Round(bitmap.Width * sin + bitmap.Height * cos);
            Bitmap rotated = new Bitmap(width, height, PixelFormat.Format32bppArgb);
            using (Graphics graphics = Graphics.FromImage(rotated))
            {
                graphics.Clear(Color.White);
                graphics.InterpolationMode = InterpolationMode.HighQualityBicubic;
                graphics.TranslateTransform(width / 2f, height / 2f);
                graphics.RotateTransform(angle);
                graphics.DrawImage(bitmap, -bitmap.Width / 2f, -bitmap.Height / 2f, bitmap.Width, bitmap.Height);
            }
            return rotated;
        }
    }
}
