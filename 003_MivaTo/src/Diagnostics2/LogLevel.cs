namespace Diagnostics2
{
    /// <summary>
    /// Severity of a log entry, after TWLogging.LogLevel (INFO, MEDIUM, ERROR, UNKNOWN). Values
    /// start at 1, so a default zero value matches no named level; Info, Warn and Debug are the
    /// names other callers use for the same levels.
    /// </summary>
    internal enum LogLevel
    {
        Information = 1,
        Warning = 2,
        Error = 3,
        None = 4,
        Info = Information,
        Debug = Information,
        Warn = Warning
    }
}
