/*
 * Wraps the sales-sync endpoint: one call reads the server's sync info, and the other posts to
 * report that a sync pass ended.
 */
using Pridabex.API.Common.SalesSync.DTO;
using Pridabex.API.Common.SalesSync.Services;
using Pridabex.Services.Client.ConnectedService.Abstract;
using Pridabex.Services.Client.ConnectedService.Base;
using System.Threading.Tasks;

namespace Pridabex.Services.Client.ConnectedService.SalesSync
{
    internal class SyncService : BaseService, ISyncService
    {
        public SyncService(IRequestProvider req) : base(req)
        {
            BasePath = "salessync/v1/sync";
        }

        public async Task<SalesSyncInfo> GetAsync()
        {
            string uri = BuildUri("");
            // ConfigureAwait(false) keeps the continuation off the caller's context, so a caller
            // blocking on the UI thread does not deadlock.
            return await RequestProvider.GetAsync<SalesSyncInfo>(uri).ConfigureAwait(false);
        }

        /// <summary>
        /// Tells the server that a sync pass ended.
        /// </summary>
        public async Task SynchronizedAsync()
        {
            string uri = BuildUri("/synchronized");
            // The body is an empty string, so the sub-path alone carries the signal.
            await RequestProvider.PostAsync(uri, string.Empty).ConfigureAwait(false);
        }
    }
}
