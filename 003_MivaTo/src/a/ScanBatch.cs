/*
 * Holds the state of one batch as four string lists plus width, height, count, index and a
 * completion flag. Each value has a public getter and an internal setter, so only code in this
 * assembly can replace a value while any caller can read it. No setter checks its input.
 */
using System.Collections.Generic;
using System.Runtime.CompilerServices;

namespace a;

internal class ScanBatch
{
	/// <summary>
	/// Null until SetFiles runs; the setter stores the caller's list reference, so later changes to
	/// that list show through GetFiles.
	/// </summary>
	private List<string> files;

	private List<string> pages;

	private List<string> warnings;

	private List<string> tags;

	private int width;

	private int height;

	private int count;

	private int index;

	private bool isComplete;

	[MethodImpl(MethodImplOptions.NoInlining)]
	[SpecialName]
	public List<string> GetFiles()
	{
		return files;
	}

	[MethodImpl(MethodImplOptions.NoInlining)]
	[SpecialName]
	internal void SetFiles(List<string> value)
	{
		files = value;
	}

	[MethodImpl(MethodImplOptions.NoInlining)]
	[SpecialName]
	public List<string> GetPages()
	{
		return pages;
	}

	[MethodImpl(MethodImplOptions.NoInlining)]
	[SpecialName]
	internal void SetPages(List<string> value)
	{
		pages = value;
	}

	[MethodImpl(MethodImplOptions.NoInlining)]
	[SpecialName]
	public List<string> GetWarnings()
	{
		return warnings;
	}

	[MethodImpl(MethodImplOptions.NoInlining)]
	[SpecialName]
	internal void SetWarnings(List<string> value)
	{
		warnings = value;
	}

	[MethodImpl(MethodImplOptions.NoInlining)]
	[SpecialName]
	public List<string> GetTags()
	{
		return tags;
	}

	[MethodImpl(MethodImplOptions.NoInlining)]
	[SpecialName]
	internal void SetTags(List<string> value)
	{
		tags = value;
	}

	[MethodImpl(MethodImplOptions.NoInlining)]
	[SpecialName]
	public int GetWidth()
	{
		return width;
	}

	[MethodImpl(MethodImplOptions.NoInlining)]
	[SpecialName]
	internal void SetWidth(int value)
	{
		width = value;
	}

	[MethodImpl(MethodImplOptions.NoInlining)]
	[SpecialName]
	public int GetHeight()
	{
		return height;
	}

	[MethodImpl(MethodImplOptions.NoInlining)]
	[SpecialName]
	internal void SetHeight(int value)
	{
		height = value;
	}

	[MethodImpl(MethodImplOptions.NoInlining)]
	[SpecialName]
	public int GetCount()
	{
		return count;
	}

	[MethodImpl(MethodImplOptions.NoInlining)]
	[SpecialName]
	internal void SetCount(int value)
	{
		// Stored as given, with no check against the length of any list, so it may be negative or
		// differ from the files or pages count.
		count = value;
	}

	[MethodImpl(MethodImplOptions.NoInlining)]
	[SpecialName]
	public int GetIndex()
	{
		return index;
	}

	[MethodImpl(MethodImplOptions.NoInlining)]
	[SpecialName]
	internal void SetIndex(int value)
	{
		index = value;
	}

	[MethodImpl(MethodImplOptions.NoInlining)]
	[SpecialName]
	public bool GetIsComplete()
	{
		return isComplete;
	}

	[MethodImpl(MethodImplOptions.NoInlining)]
	[SpecialName]
	internal void SetIsComplete(bool value)
	{
		isComplete = value;
	}
}
