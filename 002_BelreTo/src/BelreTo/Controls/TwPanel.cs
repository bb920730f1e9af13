using System.Windows.Forms;

namespace BelreTo.Controls
{
    /// <summary>
    /// Double-buffered panel that the BelreTo controls build on; it can take the focus, so
    /// controls such as TwTrackBar receive keys.
    /// </summary>
    public class TwPanel : Panel
    {
        public TwPanel()
        {
            SetStyle(ControlStyles.OptimizedDoubleBuffer | ControlStyles.AllPaintingInWmPaint | ControlStyles.ResizeRedraw | ControlStyles.Selectable, true);
        }
    }
}
