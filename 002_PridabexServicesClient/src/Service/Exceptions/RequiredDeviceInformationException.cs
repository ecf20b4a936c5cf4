/*
 * Provides an internal ApplicationException subclass whose constructors pass nothing, a message,
 * or a message with its causing inner exception to the base.
 */
using System;

namespace Pridabex.Services.Client.Service.Exceptions
{
    class RequiredDeviceInformationException : ApplicationException
    {
        public RequiredDeviceInformationException() { }
        public RequiredDeviceInformationException( string msg ) : base( msg ) { }
        public RequiredDeviceInformationException( string msg, Exception inner ) : base( msg, inner ) { }
    }
}
