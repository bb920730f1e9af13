namespace Licensing
{
    internal partial class SessionInterop
    {
        /// <summary>WTS_INFO_CLASS as passed to WTSQuerySessionInformation, and a session's WTS_CONNECTSTATE_CLASS.</summary>
        public enum QueryBuffer
        {
        }
    }
}
