/*
 * Event data holding one pair of points; the constructor sets it and the getter-only Path property
 * reads it back.
 */
using System;
using System.Collections.Generic;
using System.Drawing;
using System.Xml.Serialization;

namespace BelreTo.Controls
{
    public class TALBEVANBrushEventArgs : EventArgs
    {
        [System.Runtime.CompilerServices.MethodImpl(System.Runtime.CompilerServices.MethodImplOptions.NoInlining)]
        public TALBEVANBrushEventArgs(KeyValuePair<Point, Point> data) {
            path = data;
        }
        /// <summary>
        /// KeyValuePair is a struct, so each handler receives a copy of the pair.
        /// </summary>
        private KeyValuePair<Point, Point> path;
        public KeyValuePair<Point, Point> Path
        {
            get { return path; }
        }
    }
}
