using System;

namespace Pridabex.Services.Client.Exceptions
{
    /// <summary>
    /// The credentials or the token were refused, so a new sign-in is needed.
    /// </summary>
    public class ServiceAuthenticationException : Exception
    {
        public ServiceAuthenticationException() { }
    }
}
