/*
 * Scan-specific exception offering the standard four constructors; each forwards to the matching
 * Exception constructor and then calls Probes.Touch.
 */
using System;
using System.Runtime.CompilerServices;
using System.Runtime.Serialization;
using Startup2;

namespace m;

[Serializable]
internal class ScanException : Exception
{
	[MethodImpl(MethodImplOptions.NoInlining)]
	public ScanException()
	{
		Probes.Touch();
	}

	[MethodImpl(MethodImplOptions.NoInlining)]
	public ScanException(string message)
		: base(message)
	{
		Probes.Touch();
	}

	[MethodImpl(MethodImplOptions.NoInlining)]
	public ScanException(string message, Exception inner)
		: base(message, inner)
	{
		Probes.Touch();
	}

	/// <summary>
	/// Needed so a serialized instance can be rebuilt; the base constructor restores message and
	/// inner exception first.
	/// </summary>
	[MethodImpl(MethodImplOptions.NoInlining)]
	protected ScanException(SerializationInfo info, StreamingContext context)
		: base(info, context)
	{
		Probes.Touch();
	}
}
