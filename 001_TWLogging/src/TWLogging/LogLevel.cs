/*
 * Severity levels for log messages, numbered from 1 up to 4.
 */
namespace TWLogging
{
    internal enum LogLevel { INFO = 1, MEDIUM = 2, ERROR = 3, UNKNOWN = 4 }
}
