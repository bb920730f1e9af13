using System.Drawing;
using BelreTo.Utils;

namespace ImageFilters {
    /// <summary>
    /// Base Class to perform the active adjustment on Image. 
    /// </summary>
    /// <remarks>
    /// Typical Workflow :
    /// Perform the edit operation and get the edited Image , using <see cref="Apply"/>
    /// </remarks>
    abstract class ImageFilter {
        /// <summary>
        /// Perform the property action on a particular Image
        /// </summary>
        /// <param name="original">The original Bitmap</param>
        /// <returns>The image after the edit operation's</returns>
        abstract internal Image Apply(Bitmap original);
    }
}
