using System;
using System.Threading.Tasks;

namespace Pridabex.Services.Client.Service.Abstract
{
    /// <summary>
    /// Keeps the device tokens and the device's organisation between runs.
    /// </summary>
    internal interface IDeviceInfoStorage
    {
        string Token { get; }
        string RefreshToken { get; }
        DateTime ExpireIn { get; }
        Corporation Corporation { get; }
        Device Device { get; }
        Task SaveTokenInfo(string token, string refreshToken, DateTime expireIn);
        Task SaveInfo(Corporation corp, Device dev);
    }
}
