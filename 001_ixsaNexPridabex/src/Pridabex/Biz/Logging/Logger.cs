using System;
using System.ComponentModel;
using System.Security;

namespace Pridabex.Biz.Logging
{
    /// <summary>
    ///   Default implementation of the <see cref="ILogger" /> class.
    ///   Log writers rely on the <see cref="NLogLogger" /> class to implement
    ///   the actual logging behavior.
    /// </summary>
    public class Logger : ILogger
    {

        #region Fields

        private readonly NLog.Logger _nlogLogger;
        private static ILogger _deferedLogger;

        #endregion

        #region Singleton

        private Logger()
            : this(null)
        { }

        private Logger(NLog.Logger source)
        {
            _nlogLogger = source ?? NLogLogger.Log;
        }

        public static void DeferedLogger(ILogger logger)
        {
            _deferedLogger = logger;
        }

        /// <summary>
        ///   Gets the <see cref="ILogger" /> instance based on the named logger
        /// </summary>
        /// <param name = "name">The name of the Logger to return.</param>
        public static ILogger GetLogger(String name)
        {
            return new Logger(NLogLogger.GetLogger(name));
        }

        public static ILogger GetLogger(System.Type source)
        {
            return new Logger(NLogLogger.GetLogger(source));
        }

        public static ILogger Instance { get; } = new Logger();

        #endregion

        #region Methods

        /// <summary>
        ///   Indicates whether trace logging is enabled.
        /// </summary>
        public Boolean IsTraceEnabled
        {
            get
            {
                return _nlogLogger.IsTraceEnabled;
            }
        }

        /// <summary>
        ///   <see cref="ILogger.Error" />
        /// </summary>
        public void Error(Exception exception,
            [Localizable(false)] String message,
            params Object[] args)
        {
            _nlogLogger.Error(exception, message, args);
            _deferedLogger?.Error(exception, message, args);
        }

        /// <summary>
        ///   <see cref="ILogger.Fatal" />
        /// </summary>
        public void Fatal(Exception exception,
            [Localizable(false)] String message,
            params Object[] args)
        {
            _nlogLogger.Fatal(exception, message, args);
            _deferedLogger?.Fatal(exception, message, args);
        }


        /// <summary>
        ///   <see cref="ILogger.Trace" />
        /// </summary>
        public void Trace([Localizable(false)] String message,
            params Object[] args)
        {
            _nlogLogger.Trace(message, args);
            _deferedLogger?.Trace(message, args);
        }
        #endregion

    }
}
