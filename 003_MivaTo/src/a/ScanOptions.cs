/*
 * Collects scan settings as plain fields: device, feeder and duplex flags, image adjustments,
 * format, size, resolution, selection area and a window handle. Some values use Get/Set method
 * pairs and others use properties, but every setter is internal and every getter public, so
 * settings are written inside the assembly and read anywhere. Nothing here validates, clamps or
 * links the values. Until set, strings are null, flags false, numbers zero and the handle
 * IntPtr.Zero.
 */
using System;
using System.Drawing;
using System.Runtime.CompilerServices;

namespace a;

internal class ScanOptions
{
	private string deviceName;

	private bool autoRotate;

	private bool useFeeder;

	private string outputFormat;

	private bool duplex;

	/// <summary>
	/// Brightness, contrast and threshold are stored as doubles without a range check, so any scale
	/// the consumer expects must be enforced before setting them.
	/// </summary>
	private double brightness;

	private double contrast;

	private double threshold;

	private string colorType;

	private string pageSize;

	private string resolution;

	/// <summary>
	/// Not clamped; a value such as 150 or -1 is stored unchanged.
	/// </summary>
	private int jpegQuality;

	private bool deskew;

	private bool autoCrop;

	/// <summary>
	/// Typed as object, so it holds whatever value the setter receives, boxed if it is a number;
	/// readers must test and cast it, and it is null until set.
	/// </summary>
	private object numImagesToScan;

	/// <summary>
	/// Defaults to IntPtr.Zero; the handle is stored as a raw value, and this class neither opens
	/// nor releases it.
	/// </summary>
	private IntPtr windowHandle;

	private bool ignoreBlankPages;

	private bool invertImage;

	private RectangleF selection;

	[MethodImpl(MethodImplOptions.NoInlining)]
	[SpecialName]
	public string GetDeviceName()
	{
		return deviceName;
	}

	[MethodImpl(MethodImplOptions.NoInlining)]
	[SpecialName]
	internal void SetDeviceName(string value)
	{
		deviceName = value;
	}

	[MethodImpl(MethodImplOptions.NoInlining)]
	[SpecialName]
	public bool GetAutoRotate()
	{
		return autoRotate;
	}

	[MethodImpl(MethodImplOptions.NoInlining)]
	[SpecialName]
	internal void SetAutoRotate(bool value)
	{
		autoRotate = value;
	}

	[MethodImpl(MethodImplOptions.NoInlining)]
	[SpecialName]
	public bool GetUseFeeder()
	{
		return useFeeder;
	}

	[MethodImpl(MethodImplOptions.NoInlining)]
	[SpecialName]
	internal void SetUseFeeder(bool value)
	{
		useFeeder = value;
	}

	[MethodImpl(MethodImplOptions.NoInlining)]
	[SpecialName]
	public string GetOutputFormat()
	{
		return outputFormat;
	}

	[MethodImpl(MethodImplOptions.NoInlining)]
	[SpecialName]
	internal void SetOutputFormat(string value)
	{
		outputFormat = value;
	}

	public bool Duplex
	{
		[MethodImpl(MethodImplOptions.NoInlining)]
		get
		{
			return duplex;
		}
		[MethodImpl(MethodImplOptions.NoInlining)]
		internal set
		{
			duplex = value;
		}
	}

	public double Brightness
	{
		[MethodImpl(MethodImplOptions.NoInlining)]
		get
		{
			return brightness;
		}
		[MethodImpl(MethodImplOptions.NoInlining)]
		internal set
		{
			brightness = value;
		}
	}

	public double Contrast
	{
		[MethodImpl(MethodImplOptions.NoInlining)]
		get
		{
			return contrast;
		}
		[MethodImpl(MethodImplOptions.NoInlining)]
		internal set
		{
			contrast = value;
		}
	}

	[MethodImpl(MethodImplOptions.NoInlining)]
	[SpecialName]
	public double GetThreshold()
	{
		return threshold;
	}

	[MethodImpl(MethodImplOptions.NoInlining)]
	[SpecialName]
	internal void SetThreshold(double value)
	{
		threshold = value;
	}

	/// <summary>
	/// Colour type, page size and resolution are free-form strings with no check against a known
	/// list; each is null until set.
	/// </summary>
	public string ColorType
	{
		[MethodImpl(MethodImplOptions.NoInlining)]
		get
		{
			return colorType;
		}
		[MethodImpl(MethodImplOptions.NoInlining)]
		internal set
		{
			colorType = value;
		}
	}

	public string PageSize
	{
		[MethodImpl(MethodImplOptions.NoInlining)]
		get
		{
			return pageSize;
		}
		[MethodImpl(MethodImplOptions.NoInlining)]
		internal set
		{
			pageSize = value;
		}
	}

	public string Resolution
	{
		[MethodImpl(MethodImplOptions.NoInlining)]
		get
		{
			return resolution;
		}
		[MethodImpl(MethodImplOptions.NoInlining)]
		internal set
		{
			resolution = value;
		}
	}

	public int JpegQuality
	{
		[MethodImpl(MethodImplOptions.NoInlining)]
		get
		{
			return jpegQuality;
		}
		[MethodImpl(MethodImplOptions.NoInlining)]
		internal set
		{
			jpegQuality = value;
		}
	}

	public bool Deskew
	{
		[MethodImpl(MethodImplOptions.NoInlining)]
		get
		{
			return deskew;
		}
		[MethodImpl(MethodImplOptions.NoInlining)]
		internal set
		{
			deskew = value;
		}
	}

	public bool AutoCrop
	{
		[MethodImpl(MethodImplOptions.NoInlining)]
		get
		{
			return autoCrop;
		}
		[MethodImpl(MethodImplOptions.NoInlining)]
		internal set
		{
			autoCrop = value;
		}
	}

	public object NumImagesToScan
	{
		[MethodImpl(MethodImplOptions.NoInlining)]
		get
		{
			return numImagesToScan;
		}
		[MethodImpl(MethodImplOptions.NoInlining)]
		internal set
		{
			numImagesToScan = value;
		}
	}

	[MethodImpl(MethodImplOptions.NoInlining)]
	[SpecialName]
	public IntPtr GetWindowHandle()
	{
		return windowHandle;
	}

	[MethodImpl(MethodImplOptions.NoInlining)]
	[SpecialName]
	internal void SetWindowHandle(IntPtr value)
	{
		windowHandle = value;
	}

	public bool IgnoreBlankPages
	{
		[MethodImpl(MethodImplOptions.NoInlining)]
		get
		{
			return ignoreBlankPages;
		}
		[MethodImpl(MethodImplOptions.NoInlining)]
		internal set
		{
			ignoreBlankPages = value;
		}
	}

	public bool InvertImage
	{
		[MethodImpl(MethodImplOptions.NoInlining)]
		get
		{
			return invertImage;
		}
		[MethodImpl(MethodImplOptions.NoInlining)]
		internal set
		{
			invertImage = value;
		}
	}

	/// <summary>
	/// RectangleF is a struct, so the getter returns a copy: changing X or Width on the returned
	/// value leaves the stored selection unchanged until the setter is called with the new
	/// rectangle.
	/// </summary>
	public RectangleF Selection
	{
		[MethodImpl(MethodImplOptions.NoInlining)]
		get
		{
			return selection;
		}
		[MethodImpl(MethodImplOptions.NoInlining)]
		internal set
		{
			selection = value;
		}
	}
}
