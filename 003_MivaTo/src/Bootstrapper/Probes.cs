namespace Bootstrapper
{
    /// <summary>
    /// Startup2.Probes under the name the licensing classes call it by.
    /// </summary>
    internal static class Probes
    {
        internal static void Touch()
        {
            Startup2.Probes.Touch();
        }
    }
}
