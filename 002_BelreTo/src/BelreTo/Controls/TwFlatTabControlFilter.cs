/*
 * Passes application-wide mouse messages to a flat tab control, using the cursor position
 * converted to the control's client coordinates. On left-button-up (0x202) it has the control
 * handle a menu-button click, and on mouse-move (0x200) it updates the hover state. It always
 * returns false, so every message still reaches its window.
 */
namespace BelreTo.Controls
{
    using System;
    using System.Windows.Forms;
    using System.Runtime.CompilerServices;
    public class TwFlatTabControlFilter : IMessageFilter
    {
        private TwFlatTabControl tabControl;

        public TwFlatTabControlFilter(TwFlatTabControl tabControl)
        {
            this.tabControl = tabControl;
        }

        [MethodImpl(MethodImplOptions.NoInlining)]
        public bool PreFilterMessage(ref Message msg)
        {
            switch (msg.Msg)
            {
                case 0x202:
                    if (msg.HWnd != IntPtr.Zero)
                    {
                        this.tabControl.HandleMenuButtonClick(this.tabControl.PointToClient(Cursor.Position));
                    }
                    return false;

                case 0x200:
                    if (msg.HWnd != IntPtr.Zero)
                    {
                        this.tabControl.UpdateHoverState(this.tabControl.PointToClient(Cursor.Position));
                    }
                    return false;
            }
            return false;
        }
    }
}
