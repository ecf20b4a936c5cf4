using Pridabex.Services.Client.ConnectedService.Base;
using Pridabex.Services.Client.Service;
using Pridabex.Services.Client.Service.Abstract;

namespace Pridabex.Services.Client.ConnectedService.Extensions
{
    internal static class TokenExtensions
    {
        /// <summary>
        /// Makes the service send the person token from now on and returns the same service.
        /// </summary>
        public static T AsPerson<T>(this T service) where T : class
        {
            (service as BaseService)?.UseTokenProvider(DependencyResolver.Instance.Resolve<IPersonAccountService>());
            return service;
        }

        /// <summary>
        /// Makes the service send the device token from now on and returns the same service.
        /// </summary>
        public static T AsDevice<T>(this T service) where T : class
        {
            (service as BaseService)?.UseTokenProvider(DependencyResolver.Instance.Resolve<IDeviceAccountService>());
            return service;
        }
    }
}
