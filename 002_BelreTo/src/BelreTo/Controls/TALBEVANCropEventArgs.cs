/*
 * Event data wrapping one RectangleF, set at construction and exposed through the read-only Data
 * property.
 */
using System;
using System.Drawing;

namespace BelreTo.Controls
{
    public class TALBEVANCropEventArgs : EventArgs
    {
        private RectangleF data;

        public TALBEVANCropEventArgs(RectangleF data)
        {
            this.data = data;
        }
        public RectangleF Data
        {
            get { return data; }
        }
    }
}
