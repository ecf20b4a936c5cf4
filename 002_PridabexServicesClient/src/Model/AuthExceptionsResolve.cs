namespace Pridabex.Services.Client.Model
{
    public enum AuthException
    {
        MismatchingDevice,
        UserTokenInvalid,
        DeviceTokenInvalid
    }

    /// <summary>
    /// Navigation data telling the start screen which authentication problem to show.
    /// </summary>
    public class AuthExceptionsResolve
    {
        public AuthExceptionsResolve(AuthException authException)
        {
            AuthException = authException;
        }

        public AuthException AuthException { get; }
    }
}
