/*
 * Logs an exception with a message and its format arguments.
 */
using System;

namespace Pridabex.Services.Client.Service.Abstract
{
    internal interface ILoggerService
    {
        void Error(Exception ex, string message, params object[] args);
    }
}
