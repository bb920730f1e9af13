using System.Runtime.CompilerServices;
using Diagnostics2;
using Startup2;

namespace m;

/// <summary>The main window's trace: each line goes to the program's debug log (Diagnostics2.Logger).</summary>
internal class p
{
	[MethodImpl(MethodImplOptions.NoInlining)]
	public p(string name, bool append)
	{
		Probes.Touch();
	}

	[MethodImpl(MethodImplOptions.NoInlining)]
	public void fh(string text)
	{
		Logger.GetInstance().WriteMessage(text, LogLevel.Info, true);
	}
}
