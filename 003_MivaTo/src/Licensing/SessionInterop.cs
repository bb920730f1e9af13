/*
 * Counts the active sessions on a terminal server through the Windows session API. It opens a
 * server handle, enumerates the sessions into an unmanaged array, reads each entry, then frees the
 * array and closes the handle before returning. It also exposes fixed support flags and a direct
 * session-information query.
 */
using System;
using System.Runtime.InteropServices;
using System.Threading;

namespace Licensing
{
  internal partial class SessionInterop
  {
    [DllImport("wtsapi32.dll", EntryPoint = "WTSOpenServer")]
    private static extern IntPtr WTSOpenServer([MarshalAs(UnmanagedType.LPStr)] string serverName);

    [DllImport("wtsapi32.dll", EntryPoint = "WTSCloseServer")]
    private static extern void WTSCloseServer(IntPtr serverHandle);

    [DllImport("wtsapi32.dll", EntryPoint = "WTSEnumerateSessions")]
    private static extern int WTSEnumerateSessions(IntPtr serverHandle, [MarshalAs(UnmanagedType.U4)] int reserved, [MarshalAs(UnmanagedType.U4)] int version, ref IntPtr sessionInfo, [MarshalAs(UnmanagedType.U4)] ref int count);

    [DllImport("wtsapi32.dll", EntryPoint = "WTSQuerySessionInformation")]
    public static extern bool QuerySessionInformation(IntPtr serverHandle, int sessionId, SessionInterop.QueryBuffer infoClass, out IntPtr buffer, out uint bytesReturned);

    [DllImport("wtsapi32.dll", EntryPoint = "WTSFreeMemory")]
    private static extern void WTSFreeMemory(IntPtr memory);

    public static IntPtr OpenServerHandle(string serverName)
    {
      return SessionInterop.WTSOpenServer(serverName);
    }

    public static void CloseServerHandle(IntPtr serverHandle)
    {
      SessionInterop.WTSCloseServer(serverHandle);
    }

    public static int CountSessions(string serverName)
    {
      IntPtr server = SessionInterop.OpenServerHandle(serverName);
      int activeCount = 0;
      IntPtr buffer = IntPtr.Zero;
      int sessionCount = 0;
      // The reserved argument must be 0 and the version 1; a nonzero result means success and
      // fills buffer and sessionCount.
      int result = SessionInterop.WTSEnumerateSessions(server, 0, 1, ref buffer, ref sessionCount);
      // This size is the stride between array entries, so SessionInfo's field order must match the
      // native structure.
      int size = Marshal.SizeOf(typeof (SessionInterop.SessionInfo));
      long current = buffer.ToInt64();
      if (result != 0)
      {
        for (int index = 0; index < sessionCount; ++index)
        {
          Thread.Sleep(100);
          SessionInterop.SessionInfo info = (SessionInterop.SessionInfo) Marshal.PtrToStructure(new IntPtr(current), typeof (SessionInterop.SessionInfo));
          current += size;
          // A state of zero is the active connect state, so sessions in any other state are not
          // counted.
          if ((int) info.State == 0)
            ++activeCount;
        }
        // The array is freed only when enumeration succeeded, while the server handle below is
        // closed in both cases.
        SessionInterop.WTSFreeMemory(buffer);
      }
      SessionInterop.CloseServerHandle(server);
      return activeCount;
    }

    internal static bool IsSupported()
    {
      return true;
    }

    internal static bool IsDisabled()
    {
      return false;
    }

    /// <summary>
    /// Mirrors one native session entry, with the name marshalled from an ANSI string pointer.
    /// </summary>
    private struct SessionInfo
    {
      public int SessionId;
      [MarshalAs(UnmanagedType.LPStr)]
      public string WinStationName;
      public SessionInterop.QueryBuffer State;
    }
  }
}
