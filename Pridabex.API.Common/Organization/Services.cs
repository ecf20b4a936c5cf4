/*
 * Declares the asynchronous organisation service contracts: reading the corporation, the countries
 * and the companies, adding a company either directly or from a CompanyRegistered record, listing
 * and activating devices, and asking whether a licence is available.
 */
using Pridabex.API.Common.Organization.DTO;
using System.Collections.Generic;
using System.Threading.Tasks;

namespace Pridabex.API.Common.Organization.Services
{
    public interface ICorporation
    {
        Task<Corporation> GetAsync();
    }

    public interface ICountry
    {
        Task<IList<Country>> GetAsync();
    }

    public interface ICompany
    {
        Task<IList<Company>> GetAsync();
        Task<Company> AddAsync(Company company);
        Task<Company> AddRegisteredAsync(CompanyRegistered company);
    }

    public interface IDevice
    {
        Task<IList<Device>> GetListAsync();
        Task ActivateAsync(DeviceActivation data);
    }

    public interface ILicense
    {
        Task<bool> HasAvailableAsync();
    }
}
