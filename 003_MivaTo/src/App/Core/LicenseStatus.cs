namespace App.Core
{
    /// <summary>
    /// State of the licence as the licence runtime (Licensing2.DataClient) last judged it. The
    /// default, Failed, is the state of a licence that was never granted.
    /// </summary>
    internal enum LicenseStatus
    {
        Failed,
        Denied,
        Expired,
        TrialExpired,
        TrialExpiredLocked,
        Trial,
        Valid
    }
}
