/*
 * Handles person sign-in and sign-out and raises a deferrable LoginSuccessful event; the service
 * also serves as an ITokenProvider.
 */
using DeferredEvents;
using Pridabex.Services.Client.ConnectedService.Abstract;
using System;
using System.Threading.Tasks;

namespace Pridabex.Services.Client.Service.Abstract
{
    internal interface IPersonAccountService : ITokenProvider
    {
        event EventHandler<DeferredEventArgs> LoginSuccessful;
        Task LoginAsync(string userName, string password);
        Task LogoutAsync();
    }
}
