/*
 * Event payload carrying one string, exposed read-only through the Data getter.
 */
using System;
using System.Runtime.CompilerServices;

namespace MivaToNS.Scan;

public class FileImageEventArgs : EventArgs
{
	private string data;

	public string Data
	{
		[MethodImpl(MethodImplOptions.NoInlining)]
		get
		{
			return data;
		}
	}
}
