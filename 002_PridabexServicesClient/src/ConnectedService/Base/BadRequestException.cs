using System;

namespace Pridabex.Services.Client.ConnectedService.Base
{
    /// <summary>
    /// The server refused the request's data (400) without naming a known reason.
    /// </summary>
    internal class BadRequestException : Exception
    {
        public BadRequestException(string msg) : base(msg) { }
    }
}
