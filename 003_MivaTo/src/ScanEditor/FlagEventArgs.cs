/*
 * Event data carrying one boolean, set in the constructor and exposed read-only through Flag.
 */
namespace ScanEditor
{
    internal class FlagEventArgs : System.EventArgs
    {
        private bool mvarFlag;

        public FlagEventArgs(bool flag)
        {
            mvarFlag = flag;
        }

        public bool Flag
        {
            get
            {
                return mvarFlag;
            }
        }
    }
}
