using System.Drawing;
using O2S.Components.PDFRender4NET;

namespace MivaTo
{
    /// <summary>
    /// Holds the eight handle rectangles around a selection: four corners and the midpoints of each
    /// side, used to hit-test resize drags.
    /// </summary>
    public struct SelectionRecs
    {
        /// <summary>
        /// The top left rect.
        /// </summary>
        public Rectangle topLeft;

        /// <summary>
        /// The top right rect.
        /// </summary>
        public Rectangle topRight;

        /// <summary>
        /// The bottom left rect.
        /// </summary>
        public Rectangle bottomLeft;

        /// <summary>
        /// The bottom right rect.
        /// </summary>
        public Rectangle bottomRight;

        /// <summary>
        /// The top rect.
        /// </summary>
        public Rectangle top;

        /// <summary>
        /// The bottom rect.
        /// </summary>
        public Rectangle bottom;

        /// <summary>
        /// The left rect.
        /// </summary>
        public Rectangle left;

        /// <summary>
        /// The right rect.
        /// </summary>
        public Rectangle right;
    }
}
