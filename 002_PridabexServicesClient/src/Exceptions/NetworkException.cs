using System;

namespace Pridabex.Services.Client.Exceptions
{
    /// <summary>
    /// The server could not be reached: no connection, a refused connection or a timeout.
    /// </summary>
    public class NetworkException : Exception
    {
        public NetworkException() { }
        public NetworkException(string msg, Exception inner) : base(msg, inner) { }
    }
}
