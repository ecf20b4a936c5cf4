/*
 * Defines another internal ApplicationException subclass whose constructors forward an optional
 * message and inner exception straight to the base class.
 */
using System;

namespace Pridabex.Services.Client.Service.Exceptions
{
    class LegacyLicenseMismatchingException : ApplicationException
    {
        public LegacyLicenseMismatchingException() { }
        public LegacyLicenseMismatchingException( string msg ) : base( msg ) { }
        public LegacyLicenseMismatchingException( string msg, Exception inner ) : base( msg, inner ) { }
    }
}
