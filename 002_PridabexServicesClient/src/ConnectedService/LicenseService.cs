/*
 * Calls the organization license API: HasAvailableAsync reads a boolean from the server, and
 * ApplyAsync posts to an address carrying the device id, with an empty body.
 */
using Pridabex.API.Common.Organization.Services;
using Pridabex.Services.Client.ConnectedService.Abstract;
using Pridabex.Services.Client.ConnectedService.Base;
using System;
using System.Threading.Tasks;

namespace Pridabex.Services.Client.ConnectedService
{
	internal class LicenseService : BaseService, ILicense
	{
		public LicenseService(IRequestProvider req) : base(req)
		{
			BasePath = "org/v1/license";
		}

		public async Task<bool> HasAvailableAsync()
		{
			string url = BuildUri($"/hasavailable");

			// ConfigureAwait(false) lets the continuation resume without the caller's
			// synchronization context, e.g. off the WPF UI thread.
			return await RequestProvider.GetAsync<bool>(url).ConfigureAwait(false);
		}

		public async Task ApplyAsync(Guid deviceId)
		{
			string url = BuildUri($"/apply/{deviceId}");

			await RequestProvider.PostAsync(url, string.Empty).ConfigureAwait(false);
		}
	}
}
