/*
 * Declares a context menu strip subclass that adds nothing to its base.
 */
namespace BelreTo.Controls {
    using System.Windows.Forms;
    using Utils;
    using System.Runtime.CompilerServices;
    public class TwContextMenu : ContextMenuStrip {
        [MethodImpl(MethodImplOptions.NoInlining)]
        public TwContextMenu() {
        }
    }
}
