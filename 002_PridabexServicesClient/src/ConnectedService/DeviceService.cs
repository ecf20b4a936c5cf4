/*
 * Wraps the device endpoints under org/v1/device: list all devices, read one by id, activate, and
 * update. Reads use GET. Activation is a POST to a sub-path, and an update PUTs the whole Device
 * to the base path. Neither write reads anything back.
 */
using Pridabex.API.Common.Organization.DTO;
using Pridabex.API.Common.Organization.Services;
using Pridabex.Services.Client.ConnectedService.Abstract;
using Pridabex.Services.Client.ConnectedService.Base;
using System;
using System.Collections.Generic;
using System.Threading.Tasks;

namespace Pridabex.Services.Client.ConnectedService
{
    internal class DeviceService : BaseService, IDevice
    {
        public DeviceService(IRequestProvider req) : base(req)
        {
            BasePath = "org/v1/device";
        }

        public async Task<IList<Device>> GetListAsync()
        {
            string uri = BuildUri("");
            return await RequestProvider.GetAsync<IList<Device>>(uri).ConfigureAwait(false);
        }

        public async Task<Device> GetAsync(Guid id)
        {
            // A Guid interpolates in its default hyphenated 36-character form, so the path ends in
            // "/" followed by that text.
            string uri = BuildUri($"/{id}");
            return await RequestProvider.GetAsync<Device>(uri).ConfigureAwait(false);
        }

        public async Task ActivateAsync(DeviceActivation data)
        {
            string uri = BuildUri("/activate");
            await RequestProvider.PostAsync(uri, data).ConfigureAwait(false);
        }

        public async Task UpdateAsync(Device data)
        {
            string uri = BuildUri("");
            await RequestProvider.PutAsync(uri, data).ConfigureAwait(false);
        }
    }
}
