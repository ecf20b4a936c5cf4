/*
 * Logging contract with error and fatal entries that carry an exception, trace entries, and a flag
 * telling whether trace output is on.
 */
using System;

using System.Diagnostics;

using System.ComponentModel;

namespace Pridabex.Biz.Logging
{
    public interface ILogger
    {
        bool IsTraceEnabled { get; }
        void Error(Exception exception, [Localizable(false)]string message, params object[] args);
        void Fatal(Exception exception, [Localizable(false)]string message, params object[] args);
        void Trace([Localizable(false)]string message, params object[] args);
    }
}
