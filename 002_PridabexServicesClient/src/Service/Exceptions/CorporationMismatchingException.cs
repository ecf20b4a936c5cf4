/*
 * Declares an internal exception type derived from ApplicationException, with the usual empty,
 * message, and message-plus-inner-exception constructors.
 */
using System;

namespace Pridabex.Services.Client.Service.Exceptions
{
    class CorporationMismatchingException : ApplicationException
    {
        public CorporationMismatchingException() { }
        public CorporationMismatchingException( string msg ) : base( msg ) { }
        public CorporationMismatchingException( string msg, Exception inner ) : base( msg, inner ) { }
    }
}
