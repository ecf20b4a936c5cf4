/*
 * Forwards ILoggerService calls to a static NLog logger that can be assigned at any time; while it
 * is null, every call is dropped by the null-conditional.
 */
using NLog;
using Pridabex.Services.Client.Service.Abstract;
using System;

namespace Pridabex.Services.Client.Service
{
    internal class DeferredLoggerService : ILoggerService
    {
        public static Logger Logger;

        public void Error(Exception ex, string message, params object[] args) => Logger?.Error(ex, message, args);
        public void Fatal(Exception ex, string message, params object[] args) => Logger?.Fatal(ex, message, args);
        public void Info(string message, params object[] args) => Logger?.Info(message, args);
        public void Trace(string message, params object[] args) => Logger?.Trace(message, args);
    }
}
