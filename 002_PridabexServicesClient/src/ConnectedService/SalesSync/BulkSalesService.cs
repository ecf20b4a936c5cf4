/*
 * Uploads past sales under "salessync/v1/bulksales". It derives from BaseService directly and sets
 * no token itself, so its requests carry whatever token provider the request provider already
 * holds, or the one set through AsPerson or AsDevice.
 */
using Pridabex.API.Common.SalesSync.DTO;
using Pridabex.API.Common.SalesSync.Services;
using Pridabex.Services.Client.ConnectedService.Abstract;
using Pridabex.Services.Client.ConnectedService.Base;
using System.Collections.Generic;
using System.Threading.Tasks;

namespace Pridabex.Services.Client.ConnectedService.SalesSync
{
    /// <summary>
    /// Past register shifts and their receipts, sent in bulk.
    /// </summary>
    internal class BulkSalesService : BaseService, IBulkSales
    {
        public BulkSalesService(IRequestProvider req) : base(req)
        {
            BasePath = "salessync/v1/bulksales";
        }

        public async Task UploadReceiptsAsync(List<Receipt> receipts)
        {
            // The whole list goes out as one JSON array in a single request; it is not split into
            // batches.
            await RequestProvider.PostAsync(BuildUri("/receipts"), receipts).ConfigureAwait(false);
        }

        public async Task UploadRegisterShiftAsync(RegisterShift shift)
        {
            await RequestProvider.PostAsync(BuildUri("/registershift"), shift).ConfigureAwait(false);
        }
    }
}
