using System;
using System.Windows.Forms;

namespace Input
{
    /// <summary>
    /// The window's hot keys: every key pressed in the program's windows is handed to ebv by its
    /// key code. The keyboard is watched through the program's message loop (the global Win32
    /// keyboard hook does not exist under Mono), from bjn until Dispose.
    /// </summary>
    internal class HotkeyMonitor : IMessageFilter, IDisposable
    {
        private const int WM_KEYDOWN = 0x100;
        private const int WM_SYSKEYDOWN = 0x104;

        internal delegate void HotkeyHandler(int keyCode);

        internal event HotkeyHandler ebv;

        /// <summary>Starts watching the keys.</summary>
        internal void bjn()
        {
            Application.AddMessageFilter(this);
        }

        public bool PreFilterMessage(ref Message m)
        {
            if ((m.Msg == WM_KEYDOWN || m.Msg == WM_SYSKEYDOWN) && ebv != null)
            {
                ebv((int)m.WParam & 0xFFFF);
            }
            return false;
        }

        public void Dispose()
        {
            Application.RemoveMessageFilter(this);
        }
    }
}
