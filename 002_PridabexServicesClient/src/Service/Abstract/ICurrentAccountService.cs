using Pridabex.Services.Client.ConnectedService.Abstract;
using Pridabex.Services.Client.Model;
using System.Threading.Tasks;

namespace Pridabex.Services.Client.Service.Abstract
{
    internal interface ICurrentAccountService
    {
        bool IsPerson { get; }
        PersonAccount Person { get; }
        bool IsDevice { get; }
        DeviceAccount Device { get; }
        Corporation Corporation { get; }
        Company Company { get; }
        WorkPlace WorkPlace { get; }
        bool IsAuthenticated { get; }
        ITokenProvider AsDevice();
        ITokenProvider AsPerson();
        Task InitializeAsync();
        Task ReloadPersonAsync();
        Task ReloadDeviceAsync();
    }
}
