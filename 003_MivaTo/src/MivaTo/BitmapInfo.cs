/*
 * Holds one page's image state: the bitmap and its thumbnail, its size, source file and page, and
 * its edit settings (contrast, threshold, brightness, saturation, deskew, rotation and colour
 * type), plus a list of actions to apply. The colour type is kept twice, as a current and an
 * original value, and the IsBW, IsGray and IsColor checks read the current one once it is set.
 * ColorInfo is built lazily from the colour type and threshold on first read, so later changes to
 * those two fields are not copied into it.
 */
using System;
using System.Collections.Generic;
using System.Drawing;

namespace MivaTo
{
    public class BitmapInfo
    {
        /// <summary>
        /// An empty colour type counts as unset; the constructor starts both colour fields with
        /// this value.
        /// </summary>
        public const string COLOR_NONE = "";
        public const string COLOR_BW = "BW";
        public const string COLOR_GRAY = "Gray";
        public const string COLOR_COLOR = "Color";
        /// <summary>
        /// Width, height and page hold this marker from construction until a caller sets them.
        /// </summary>
        public const int NOT_SET = -1000;
        public const int DEFAULT = 0;
        public const int DEFAULT_THRESHOLD = 128;
        public const int DEFAULT_SATURATION = 100;
        public const int DEFAULT_ROTATION = 0;

        private string mColorType; // what this bitmap currently looks like
        private string mOriginalColorType; // what this bitmap originally looked like
        private List<Action> mActions; // list of actions to be applied to the image

        private int mContrast;
        private int mThreshold;
        private int mBrightness;
        private int mSaturation;
        private int mWidth;
        private int mHeight;
        private string mFileName;
        private int mPage;
        private int mDeskew;
        private int mRotation;

        private Bitmap mThumbnail;
        private Bitmap mBitmapImage;
        private ColorInfo mColorInfo;


        public string ColorType
        {
            get { return mColorType; }
            set { mColorType = value; }
        }

        public List<Action> Actions
        {
            // The live list is returned, so adding to or clearing it through this property changes
            // IsFirstLoad.
            get { return mActions; }
        }

        public int Deskew
        {
            get { return mDeskew; }
            set { mDeskew = value; }
        }

        public int Rotation
        {
            get { return mRotation; }
            set { mRotation = value; }
        }

        public bool IsBW()
        {
            // The current type wins only when it is non-empty; for example, current "" with
            // original "BW" gives true, while current "Gray" with original "BW" gives false.
            if (mColorType != "") return (mColorType == BitmapInfo.COLOR_BW);
            else return (mOriginalColorType == BitmapInfo.COLOR_BW);
        }

        public bool IsGray()
        {
            // Same fallback as IsBW: the original type decides only while the current type is
            // still empty.
            if (mColorType != "") return (mColorType == BitmapInfo.COLOR_GRAY);
            else return (mOriginalColorType == BitmapInfo.COLOR_GRAY);
        }

        public bool IsColor()
        {
            // Same fallback as IsBW and IsGray, tested against the colour value.
            if (mColorType != "") return (mColorType == BitmapInfo.COLOR_COLOR);
            else return (mOriginalColorType == BitmapInfo.COLOR_COLOR);
        }

        public string OriginalColorType
        {
            get { return mOriginalColorType; }
            set { mOriginalColorType = value; }
        }

        public int Contrast
        {
            get { return mContrast; }
            set { mContrast = value; }
        }

        public int Threshold
        {
            get { return mThreshold; }
            set { mThreshold = value; }
        }

        public int Brightness
        {
            get { return mBrightness; }
            set { mBrightness = value; }
        }

        public int Saturation
        {
            get { return mSaturation; }
            set { mSaturation = value; }
        }

        public int Width
        {
            get { return mWidth; }
            set { mWidth = value; }
        }

        public int Height
        {
            get { return mHeight; }
            set { mHeight = value; }
        }

        public string FileName
        {
            get { return mFileName; }
            set { mFileName = value; }
        }

        public int Page
        {
            get { return mPage; }
            set { mPage = value; }
        }
        
        public Bitmap Thumbnail
        {
            get { return mThumbnail; }
            set { mThumbnail = value; }
        }

        public Bitmap BitmapImage
        {
            get { return mBitmapImage; }
            set { mBitmapImage = value; }
        }

        /// <summary>
        /// The colour settings (type and threshold) of this page. The object is kept, so a change
        /// made on it is seen by every action that holds it.
        /// </summary>
        public object ColorInfo
        {
            get
            {
                // The object is created only once, on first read, from the type and threshold held
                // at that moment.
                if (mColorInfo == null)
                {
                    mColorInfo = new ColorInfo();
                    mColorInfo.ColorType = mColorType;
                    mColorInfo.Threshold = mThreshold;
                }
                // The property is typed as object, so callers must cast to ColorInfo to read its
                // fields.
                return mColorInfo;
            }
        }

        /// <summary>True until the page's first edit is committed, which records its actions.</summary>
        public bool IsFirstLoad
        {
            get { return mActions.Count == 0; }
        }

        public bool Clean { get; set; }

        public bool Split { get; set; }

        /// <summary>The page's picture as it was loaded, before any edit.</summary>
        public Image LoadImage(string tempFolder)
        {
            // Asks ImageUtil to load this page at the configured default document resolution.
            return ImageUtil.LoadPage(this, ConfigUtil.DefaultDocumentResolution);
        }

        public bool FromCamera
        {
            // The constructor does not set a file name, so a new instance counts as from the
            // camera until FileName is given a non-empty value.
            get { return string.IsNullOrEmpty(mFileName); }
        }

        public BitmapInfo()
        {
            // defaults
            mColorType = "";
            // Width, height and page start as NOT_SET, threshold at 128, saturation at 100, and
            // contrast, brightness, deskew and rotation at zero.
            mWidth = BitmapInfo.NOT_SET;
            mHeight = BitmapInfo.NOT_SET;
            mPage = BitmapInfo.NOT_SET;
            mOriginalColorType = "";
            mContrast = 0;
            mThreshold = BitmapInfo.DEFAULT_THRESHOLD;
            mBrightness = 0;
            mSaturation = BitmapInfo.DEFAULT_SATURATION;
            // The list is created here so that Actions and IsFirstLoad never meet a null list.
            mActions = new List<Action>();
            mDeskew = 0;
            mRotation = 0;
        }
    }
}
