/*
 * Event data that carries the name of a button, which is fixed when the object is constructed.
 */
using System;
using System.Windows.Forms;
using System.Windows.Forms;
using BelreTo.Interface;
using BelreTo.Layout;

namespace BelreTo.Controls
{
    public class TwListEventArgs : EventArgs
    {
        public TwListEventArgs(string buttonName)
        {
            ButtonName = buttonName;
        }

        public string ButtonName
        {
            get;
            private set;
        }
    }
}
