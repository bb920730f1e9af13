/*
 * Two-value enum where Vertical is 0 and Horizontal is 1, following declaration order.
 */
using System.Windows.Forms;

namespace BelreTo.Controls
{
    public enum TALBEVANOrientation
    {
        Vertical,
        Horizontal,
    }
}
