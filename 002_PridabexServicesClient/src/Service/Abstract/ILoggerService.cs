using System;

namespace Pridabex.Services.Client.Service.Abstract
{
    internal interface ILoggerService
    {
        void Error(Exception ex, string message, params object[] args);
        void Fatal(Exception ex, string message, params object[] args);
        void Info(string message, params object[] args);
        void Trace(string message, params object[] args);
    }
}
