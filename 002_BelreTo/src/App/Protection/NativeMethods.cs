using System;
using System.Runtime.InteropServices;

namespace App.Protection
{
    /// <summary>
    /// user32 entries and structures of the list view header code.
    /// </summary>
    internal static class NativeMethods
    {
        [DllImport("user32.dll", EntryPoint = "SendMessage")]
        internal static extern IntPtr SendMessage(IntPtr hWnd, int msg, int wParam, IntPtr lParam);

        [DllImport("user32.dll", EntryPoint = "SendMessage")]
        internal static extern IntPtr eg(IntPtr hWnd, int msg, int wParam, IntPtr lParam);

        [DllImport("user32.dll", EntryPoint = "GetWindowRect")]
        internal static extern bool eh(HandleRef hWnd, out HeaderItemInfo rect);

        /// <summary>HDLAYOUT: the header's rectangle and window position.</summary>
        [StructLayout(LayoutKind.Sequential)]
        internal struct LayoutBuffers
        {
            internal IntPtr fk;
            internal IntPtr fl;
        }

        /// <summary>RECT: left, top, right, bottom.</summary>
        [StructLayout(LayoutKind.Sequential)]
        internal struct HeaderItemInfo
        {
            internal int ek;
            internal int el;
            internal int em;
            internal int en;

            /// <summary>The left edge, which LVM_GETITEMRECT moves with the horizontal scroll.</summary>
            internal int IItem
            {
                get { return ek; }
            }
        }

        /// <summary>WINDOWPOS: window, insert-after, x, y, cx, cy, flags.</summary>
        [StructLayout(LayoutKind.Sequential)]
        internal struct HeaderDrawInfo
        {
            internal IntPtr fo;
            internal IntPtr fp;
            internal int fq;
            internal int fr;
            internal int fs;
            internal int ft;
            internal int fu;
        }
    }
}
