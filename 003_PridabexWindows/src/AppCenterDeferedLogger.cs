using System;
using System.Collections.Generic;
using System.Globalization;
using Microsoft.AppCenter.Crashes;
using Pridabex.Biz.Logging;

namespace Pridabex.Windows
{
    /// <summary>
    /// Second logger that Logger hands every entry to: errors and fatal errors go to the crash
    /// reporting service with their message; traces are not sent.
    /// </summary>
    class AppCenterDeferedLogger : ILogger
    {
        public bool IsTraceEnabled
        {
            get { return false; }
        }

        public void Error(Exception exception, string message, params object[] args)
        {
            Track(exception, "Error", message, args);
        }

        public void Fatal(Exception exception, string message, params object[] args)
        {
            Track(exception, "Fatal", message, args);
        }

        public void Trace(string message, params object[] args)
        {
        }

        private static void Track(Exception exception, string level, string message, object[] args)
        {
            string text = args == null || args.Length == 0 ? message : string.Format(CultureInfo.InvariantCulture, message, args);
            Crashes.TrackError(exception, new Dictionary<string, string> { { "Level", level }, { "Message", text } });
        }
    }
}
