/*
 * Event data that carries the name of a menu item, set once in the constructor and exposed
 * read-only.
 */
namespace BelreTo.Controls
{
    using System;
    using System.Runtime.CompilerServices;
    public class TwMenuItemEventArgs : EventArgs
    {
        private string itemName;

        public TwMenuItemEventArgs(string itemName)
        {
            this.itemName = itemName;
        }

        public string ItemName
        {
            [MethodImpl(MethodImplOptions.NoInlining)]
            get
            {
                return this.itemName;
            }
        }
    }
}
