using System;

namespace Licensing
{
    /// <summary>
    /// Plain status holder. Unlike the other types, it has no explicit constructor and runs no
    /// probe.
    /// </summary>
    internal class StatusFlags
    {
        public bool IsEnabled;
        public int Level;
        public DateTime Stamp;
        public string Label;

        internal static bool FlagsAlwaysTrue()
        {
            return true;
        }

        internal static bool FlagsAlwaysFalse()
        {
            return false;
        }
    }
}
