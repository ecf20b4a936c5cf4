using Pridabex.API.Common.Account.DTO;
using Pridabex.API.Common.Account.Services;
using Pridabex.Services.Client.ConnectedService.Abstract;
using Pridabex.Services.Client.ConnectedService.Base;
using System.Threading.Tasks;

namespace Pridabex.Services.Client.ConnectedService
{
    /// <summary>
    /// Creates a person's account; nobody is signed in yet, so it sends the application token.
    /// </summary>
    internal class RegisterService : ClientBaseService, IRegister
    {
        public RegisterService(IRequestProvider req) : base(req)
        {
            BasePath = "acc/v1/register";
        }

        public async Task RegisterAsync(RegisterPerson data)
        {
            string uri = BuildUri("");
            await RequestProvider.PostAsync(uri, data).ConfigureAwait(false);
        }
    }
}
