/*
 * Reads the account's SMS balance and sends messages through the marketing SMS endpoint, using the
 * shared request provider for both.
 */
using Pridabex.API.Common.Marketing.DTO;
using Pridabex.API.Common.Marketing.Services;
using Pridabex.Services.Client.ConnectedService.Abstract;
using Pridabex.Services.Client.ConnectedService.Base;
using System.Threading.Tasks;

namespace Pridabex.Services.Client.ConnectedService
{
    internal class SmsService : BaseService, ISms
    {
        public SmsService(IRequestProvider req) : base(req)
        {
            BasePath = "mkt/v1/sms";
        }

        public async Task<decimal> GetBalanceAsync()
        {
            string uri = BuildUri("/balance");
            // The response is read as a single decimal value rather than as a DTO.
            return await RequestProvider.GetAsync<decimal>(uri).ConfigureAwait(false);
        }

        /// <summary>
        /// Without SMS credit the server refuses the message and this throws SmsCreditException.
        /// </summary>
        public async Task SendAsync(SmsMessage message)
        {
            string uri = BuildUri("");
            // The message goes to the endpoint's root, because BuildUri gets an empty suffix.
            await RequestProvider.PostAsync(uri, message).ConfigureAwait(false);
        }
    }
}
