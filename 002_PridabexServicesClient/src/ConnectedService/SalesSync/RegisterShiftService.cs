/*
 * Sends the live register shift to "salessync/v1/registershift". A POST to the base path creates
 * the shift and a PUT to it sends its update. A PUT to "/receipt" sends one receipt, and a POST to
 * "/receipts" sends several receipts at once. Like BulkSalesService, it chooses no token by
 * itself.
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
    /// The current register shift: opened, closed, and its receipts as they are made.
    /// </summary>
    internal class RegisterShiftService : BaseService, IRegisterShift
    {
        public RegisterShiftService(IRequestProvider req) : base(req)
        {
            BasePath = "salessync/v1/registershift";
        }

        public async Task CreateAsync(RegisterShift shift)
        {
            await RequestProvider.PostAsync(BuildUri(""), shift).ConfigureAwait(false);
        }

        public async Task UpdateAsync(RegisterShift shift)
        {
            await RequestProvider.PutAsync(BuildUri(""), shift).ConfigureAwait(false);
        }

        /// <summary>
        /// This overload differs from the one above only by its argument type, and that type
        /// decides the path it uses: "/receipt" instead of the base path.
        /// </summary>
        public async Task UpdateAsync(Receipt receipt)
        {
            await RequestProvider.PutAsync(BuildUri("/receipt"), receipt).ConfigureAwait(false);
        }

        public async Task UploadReceiptsAsync(List<Receipt> receipts)
        {
            await RequestProvider.PostAsync(BuildUri("/receipts"), receipts).ConfigureAwait(false);
        }
    }
}
