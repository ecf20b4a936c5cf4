using System;
using System.ComponentModel;

namespace Pridabex.Biz.Logging
{

    /// <summary>
    ///   Simplified logging interface that relies on standardized log levels and
    ///   allows easy unit testing.
    /// </summary>
    public interface ILogger : ISafeLogger
    {
        #region Methods

        /// <summary>
        ///   Logs an error
        /// </summary>
        void Error(Exception exception, [Localizable(false)] String message, params Object[] args);

        /// <summary>
        ///   Logs a serious or fatal error
        /// </summary>
        void Fatal(Exception exception, [Localizable(false)] String message, params Object[] args);

        #endregion

        Boolean IsTraceEnabled { get; }
    }

}
