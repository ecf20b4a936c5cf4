/*
 * Drives the password-reset flow under acc/v1/forgotpassword. One POST asks for a reset by email
 * address, and a second POST to /reset submits the ResetPassword model. Neither reads a response.
 */
using Pridabex.API.Common.Account.DTO;
using Pridabex.API.Common.Account.Services;
using Pridabex.Services.Client.ConnectedService.Abstract;
using Pridabex.Services.Client.ConnectedService.Base;
using System;
using System.Threading.Tasks;

namespace Pridabex.Services.Client.ConnectedService
{
    internal class ForgotPasswordService : ClientBaseService, IForgotPassword
    {
        public ForgotPasswordService(IRequestProvider req) : base(req)
        {
            BasePath = "acc/v1/forgotpassword";
        }

        public async Task RequestAsync(string email)
        {
            string uri = BuildUri("");
            // The email is sent as the entire request body, a bare string with no wrapping object.
            await RequestProvider.PostAsync(uri, email).ConfigureAwait(false);
        }

        public async Task ResetPasswordAsync(ResetPassword model)
        {
            string uri = BuildUri("/reset");
            await RequestProvider.PostAsync(uri, model).ConfigureAwait(false);
        }
    }
}
