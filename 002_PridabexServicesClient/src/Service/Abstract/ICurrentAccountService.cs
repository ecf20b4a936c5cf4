/*
 * Gives the current person, device and organisation, with calls to initialize them and to reload
 * the person.
 */
using Pridabex.Services.Client.Model;
using System.Threading.Tasks;

namespace Pridabex.Services.Client.Service.Abstract
{
    internal interface ICurrentAccountService
    {
        bool IsPerson { get; }
        PersonAccount Person { get; }
        /// <summary>
        /// RegisteredWorkPlace reads a null Device as nothing loaded and then returns null.
        /// </summary>
        DeviceAccount Device { get; }
        Corporation Corporation { get; }
        Company Company { get; }
        WorkPlace WorkPlace { get; }
        bool IsAuthenticated { get; }
        Task InitializeAsync();
        Task ReloadPersonAsync();
    }
}
