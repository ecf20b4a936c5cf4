/*
 * Wraps the account endpoints of a remote API: each method builds a URL with BuildUri, then hands
 * it and any payload to the shared IRequestProvider for a GET, PUT or POST.
 */
using Pridabex.API.Common.Account.DTO;
using Pridabex.API.Common.Account.Services;
using Pridabex.Services.Client.ConnectedService.Abstract;
using Pridabex.Services.Client.ConnectedService.Base;
using System.Threading.Tasks;

namespace Pridabex.Services.Client.ConnectedService
{
	internal class AccountService : PersonBaseService, IAccount
	{
		public AccountService(IRequestProvider req) : base(req)
		{
			// Set in the constructor so it is in place before any method here calls BuildUri.
			BasePath = "acc/v1/account";
		}

		public async Task<Person> GetMeAsync()
		{
			string url = BuildUri($"");

			return await RequestProvider.GetAsync<Person>(url).ConfigureAwait(false);
		}

		public async Task UpdateAsync(PersonBase data)
		{
			string url = BuildUri($"");

			await RequestProvider.PutAsync(url, data).ConfigureAwait(false);
		}

		public async Task ChangePasswordAsync(ChangePassword model)
		{
			string url = BuildUri($"/changepassword");

			await RequestProvider.PostAsync(url, model).ConfigureAwait(false);
		}

		public async Task ResendEmailAsync()
		{
			string url = BuildUri($"/resendemail");

			// The endpoint takes no payload, so an empty string is posted as the body.
			await RequestProvider.PostAsync(url, string.Empty).ConfigureAwait(false);
		}
	}
}
