using System.Collections.Generic;
using System.Drawing;

namespace Filters
{
    /// <summary>
    /// The edit history of a picture: each committed step is the list of filters applied together.
    /// As a filter it replays every step in the order they were committed, which "apply to all"
    /// does on the other pictures.
    /// </summary>
    internal class ImageFilter : ImageFilters.ImageFilter
    {
        private readonly Stack<ImageFilters.ImageFilter> steps = new Stack<ImageFilters.ImageFilter>();

        /// <summary>The committed steps, the newest on top.</summary>
        internal Stack<ImageFilters.ImageFilter> boe()
        {
            return steps;
        }

        /// <summary>The number of committed steps.</summary>
        internal int boc()
        {
            return steps.Count;
        }

        /// <summary>Commits the filters as one step.</summary>
        internal void bog(List<ImageFilters.ImageFilter> filters)
        {
            ImageFilter step = new ImageFilter();
            foreach (ImageFilters.ImageFilter filter in filters)
            {
                step.steps.Push(filter);
            }
            steps.Push(step);
        }

        /// <summary>Replays the steps on the picture.</summary>
        internal Bitmap boh(Bitmap original)
        {
            return (Bitmap)Apply(original);
        }

        internal override Image Apply(Bitmap original)
        {
            ImageFilters.ImageFilter[] all = steps.ToArray();
            Image image = original;
            for (int index = all.Length - 1; index >= 0; index--)
            {
                image = all[index].Apply((Bitmap)image);
            }
            return image;
        }
    }
}
