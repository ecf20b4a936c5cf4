using System.Diagnostics;

namespace Pridabex.Biz.Logging
{
    #region Enumerations

    /// <summary>
    ///   Defines the available log levels.
    /// </summary>
    public enum LogLevel
    {

        /// <summary>
        ///   Denotes a detailed, low-level debug trace.
        /// </summary>
        Detailed = 1,

        /// <summary>
        ///   Denotes a debugging message.
        /// </summary>
        Debug = 2,

        /// <summary>
        ///   Denotes an informational trace.
        /// </summary>
        Info = 3,

        /// <summary>
        ///   Denotes a warning trace.  Warnings should indicate
        ///   exceptional conditions that can be safely ignored.
        /// </summary>
        Warn = 4,

        /// <summary>
        ///   Denotes an error trace - one which didn't cause complete failure
        ///   of the operation.  When catching errors, and the error
        ///   gets swallowed, this level should be logged.
        /// </summary>
        Error = 5,

        /// <summary>
        ///   Denotes a fatal trace - generally equates to an unhandled exception
        ///   and the calling code can no longer reliably continue.
        /// </summary>
        Fatal = 6

    }

    #endregion

}
