using System;

namespace Pridabex.Services.Client.Exceptions
{
    /// <summary>
    /// An SMS was refused because the account has no SMS credit left.
    /// </summary>
    public class SmsCreditException : Exception
    {
        public SmsCreditException() { }
    }
}
