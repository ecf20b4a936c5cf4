using System;

namespace Pridabex.API.Common.Account.PDO
{
    /// <summary>
    /// The server refused the password because it breaks its rules.
    /// </summary>
    public class PasswordValidatorException : Exception
    {
        public PasswordValidatorException() { }
        public PasswordValidatorException(string msg) : base(msg) { }
    }

    /// <summary>
    /// The e-mail already belongs to an account.
    /// </summary>
    public class EmailExistsException : Exception
    {
        public EmailExistsException() { }
        public EmailExistsException(string msg) : base(msg) { }
    }
}
