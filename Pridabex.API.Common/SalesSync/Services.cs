/*
 * Declares the asynchronous sales-sync contracts. ISyncService reads the SalesSyncInfo state and
 * has a parameterless SynchronizedAsync. The other two interfaces take RegisterShift and Receipt
 * objects, one at a time for shift creation and updates, and as lists for receipt uploads.
 */
using Pridabex.API.Common.SalesSync.DTO;
using System.Collections.Generic;
using System.Threading.Tasks;

namespace Pridabex.API.Common.SalesSync.Services
{
    public interface ISyncService
    {
        Task<SalesSyncInfo> GetAsync();
        Task SynchronizedAsync();
    }

    public interface IRegisterShift
    {
        Task CreateAsync(RegisterShift shift);
        Task UpdateAsync(RegisterShift shift);
        Task UpdateAsync(Receipt receipt);
        Task UploadReceiptsAsync(List<Receipt> receipts);
    }

    public interface IBulkSales
    {
        Task UploadReceiptsAsync(List<Receipt> receipts);
        Task UploadRegisterShiftAsync(RegisterShift shift);
    }
}
