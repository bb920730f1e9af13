/*
 * Checks whether a socket's connection still looks open.
 */
using System.Runtime.CompilerServices;
using System.Windows.Forms;

namespace Sockets2
{
    internal static class SocketHelper
    {
        [MethodImpl(MethodImplOptions.NoInlining)]
        public static bool IsSocketReadable(System.Net.Sockets.Socket socket)
        {
            try
            {
                // A 1-microsecond read poll that reports readable with 0 bytes available means the
                // peer closed, giving false. Otherwise the result is true, even with no data
                // waiting.
                return !(socket.Poll(1, System.Net.Sockets.SelectMode.SelectRead) && socket.Available == 0);
            }
            catch (System.Net.Sockets.SocketException) { return false; }
        }

        internal static bool ReturnTrue()
        {
            return true;
        }

        internal static bool ReturnFalse()
        {
            return false;
        }
    }
}
