/*
 * The device-side account. It starts a registration request that reports a string and a time span
 * through a callback, unlinks the device, and raises a deferrable activation event.
 */
using DeferredEvents;
using Pridabex.Services.Client.ConnectedService.Abstract;
using System;
using System.Threading;
using System.Threading.Tasks;

namespace Pridabex.Services.Client.Service.Abstract
{
    internal interface IDeviceAccountService : ITokenProvider
    {
        event EventHandler<DeferredEventArgs> ActivatedSuccessful;
        Task UnlinkAsync();
        Task InitRegisterRequestAsync(Func<string, TimeSpan, Task> OnUserCodeAdquired, bool fromPerson, CancellationToken ct);
    }
}
