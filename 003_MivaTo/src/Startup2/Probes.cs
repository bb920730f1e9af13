namespace Startup2
{
    /// <summary>
    /// The obfuscator's constructor probe: its constructors call it first, and it does nothing.
    /// </summary>
    internal static class Probes
    {
        internal static void Touch()
        {
        }
    }
}
