/*
 * Sends the pending customers of marketing campaigns by e-mail or SMS on a background timer and
 * records for each customer whether sending succeeded. A static timer calls TimerExecute one
 * minute after the class is first used and then every ten minutes, and Check runs the same pass at
 * once on the thread pool; a shared ManualResetEvent lets only one pass run at a time. Each pass
 * walks the campaigns that SPsCampaign.GetCampaignRunning returns for this machine's name. It
 * fills template placeholders from the customer row, sends through one lazily created
 * NotificationService and writes the outcome back through CommonService.Update.
 */
using System;
using System.Threading;
using System.Threading.Tasks;

using ixsaNex.Pridabex.Data.Entities;
using ixsaNex.Pridabex.DalCompact;
using ixsaNex.Pridabex.Biz.AppServices.Common;
using System.Net.Mail;
using System.Text.RegularExpressions;
using System.Globalization;

namespace ixsaNex.Pridabex.Biz.AppServices.Marketing
{
    public class CampaignDaemonService : ICampaignDaemonService
    {
        private static System.Threading.Timer _timer;
        /// <summary>
        /// Signalled while no pass is running; TimerExecute resets it for the length of a pass and
        /// sets it again afterwards.
        /// </summary>
        private static ManualResetEvent _waitObject;
        private static NotificationService _notificationService;

        static CampaignDaemonService()
        {
            _waitObject = new ManualResetEvent(true);
            _timer = new Timer(new TimerCallback(TimerExecute));
            _timer.Change(new TimeSpan(0, 1, 0), new TimeSpan(0, 10, 0));
        }

        /// <summary>
        /// Calling this runs the static constructor if it has not yet run, which starts the timer.
        /// </summary>
        public static void Init()
        {
        }

        /// <summary>
        /// Runs a pass outside the timer; if another pass holds the event, this one waits up to a
        /// minute and then gives up.
        /// </summary>
        public static void Check()
        {
            Task.Factory.StartNew(delegate () { TimerExecute(null); });
        }

        private static async void TimerExecute(object c)
        {
            // If a pass holds the event for longer than a minute, WaitOne returns false and this
            // tick is skipped rather than queued.
            bool acquired;
            lock (_waitObject)
            {
                acquired = _waitObject.WaitOne(new TimeSpan(0, 1, 0));
                if (acquired) _waitObject.Reset();
            }
            if (acquired)
            {
                // Any exception from DoWork is logged in the catch so that Set below is always
                // reached; otherwise the event would stay reset and every later pass would be
                // skipped.
                try
                {
                    await DoWork();
                }
                catch (Exception e)
                {
                    global::Pridabex.Biz.Logging.Logger.Instance.Error(e, "CampaignDaemonService->TimerExecute");
                }
                _waitObject.Set();
            }
        }

        private static async Task DoWork()
        {
            // The same key and row are reused for every reload; CampaignRowDAL.Get fills
            // campaignReload in place.
            var campaignKey = new CampaignRowKey();
            var campaignReload = new CampaignRow();

            var common = new CommonService();

            var executions = SPsCampaign.GetCampaignRunning(Environment.MachineName);
            foreach (var campaign in executions)
            {
                campaignKey.CampaignID = campaign.CampaignID;
                CampaignRowDAL.Get(campaignKey, campaignReload);
                // The campaign is re-read and only processed while its state is 3, so a state
                // change made after the list was fetched is respected.
                if (campaignReload.CampaignEstadoID == (short)Campaign.EstadosCampaña.Pendiente)
                {
                    var lista = SPsCampaign.GetPendingCampaignCliente(campaign.CampaignID);
                    foreach (var custData in lista)
                    {
                        try
                        {
                            if (campaign.MedioID.HasValue)
                            {
                                switch (campaign.MedioID.Value)
                                {
                                    case 1://email
                                        // A missing address is thrown as an exception so that the
                                        // catch below stores its message as the customer's error
                                        // text.
                                        if (string.IsNullOrEmpty(custData.ClienteEmail)) throw new Exception("El cliente no tiene un correo electrónico definido en su ficha.");
                                        SendEmail(campaign.PlantillaXML, custData, campaign.Nombre);
                                        break;
                                    case 2://sms
                                        if (string.IsNullOrEmpty(custData.ClienteMovil)) throw new Exception("El cliente no tiene un teléfono móvil definido en su ficha.");
                                        await SendSMS(campaign.PlantillaXML, custData);
                                        break;
                                    // Call and mail media send nothing but still fall through to
                                    // stamping FechaEjecucion.
                                    case 3://call
                                    case 4://mail
                                        break;
                                    default:
                                        throw new ArgumentException();
                                }
                            }
                            else
                            {
                                // A campaign with no medium, or an unknown one, records an error
                                // for every one of its customers.
                                throw new ArgumentException();
                            }
                            // Only reached when sending did not throw; the catch instead sets
                            // HuboError, TextoError and the same execution date, so every
                            // processed row gets a date either way.
                            common.Update("CampaignCliente", "FechaEjecucion", DateTime.Now, "CampaignClienteId", custData.CampaignClienteId);
                        }
                        catch (Exception e)
                        {
                            common.Update("CampaignCliente", "HuboError", 1, "CampaignClienteId", custData.CampaignClienteId);
                            common.Update("CampaignCliente", "TextoError", e.Message, "CampaignClienteId", custData.CampaignClienteId);
                            common.Update("CampaignCliente", "FechaEjecucion", DateTime.Now, "CampaignClienteId", custData.CampaignClienteId);
                        }
                        // Re-reading after each customer lets a state change made elsewhere stop
                        // the loop once the current customer is done.
                        CampaignRowDAL.Get(campaignKey, campaignReload);
                        if (campaignReload.CampaignEstadoID != (short)Campaign.EstadosCampaña.Pendiente)
                            break;
                    }

                    CampaignRowDAL.Get(campaignKey, campaignReload);
                    // Only when the state is still 3 after the loop does the campaign move to
                    // state 4 with its end date; a stopped campaign keeps its state.
                    if (campaignReload.CampaignEstadoID == (short)Campaign.EstadosCampaña.Pendiente)
                    {
                        common.Update("Campaign", "CampaignEstadoID", 4, "CampaignID", campaign.CampaignID);
                        common.Update("Campaign", "Fechafinalizacion", DateTime.Now, "CampaignID", campaign.CampaignID);
                    }

                }
            }
        }

        private static void SendEmail(string templateXml, CampaignClienteRow custData, string subject)
        {
            // An address that fails ValidarEmail is skipped without an exception, so DoWork still
            // records it as executed without error.
            if (ValidarEmail(custData.ClienteEmail))
            {
                var template = ReplaceValues(templateXml, custData);
                // One NotificationService is created on the first send and shared by every later
                // send.
                _notificationService = _notificationService ?? new NotificationService();
                _notificationService.SendHtml(custData.ClienteEmail, subject, template);
            }
        }

        private static async Task SendSMS(string templateXml, CampaignClienteRow custData)
        {
            // Only nine-character numbers starting with 6 or 7 are sent, so "612345678" passes
            // while "+34612345678" is skipped silently and counted as executed.
            if (custData.ClienteMovil.StartsWith("6") || custData.ClienteMovil.StartsWith("7"))
            {
                if (custData.ClienteMovil.Length == 9)
                {
                    var template = ReplaceValues(templateXml, custData);
                    _notificationService = _notificationService ?? new NotificationService();
                    await _notificationService.SendSMSAsync(template, custData.ClienteMovil, string.Empty);
                }
            }
        }

        private static bool ValidarEmail(string email)
        {
            string valor1 = @"\w+([-+.']\w+)*@\w+([-.]\w+)*\.\w+([-.]\w+)*";
            return (Regex.IsMatch(email, valor1) && Regex.Replace(email, valor1, String.Empty).Length == 0);
        }

        private static string ReplaceValues(string message, CampaignClienteRow ccrr)
        {
            // The en-US TextInfo title-cases names the same way whatever the thread culture is.
            TextInfo ti = new CultureInfo("en-US", false).TextInfo;

            // The lookarounds capture the text inside each pair of braces, without the braces and
            // lazily, so "{c:nombre} y {c:email}" gives "c:nombre" and "c:email".
            var regex = new Regex(@"(?<=\{).*?(?=\})");
            var allCommandMatches = regex.Matches(message);

            foreach (Match allCommandMatch in allCommandMatches)
            {
                // The key is what follows the first colon; with no colon IndexOf returns -1 and
                // the whole match is the key, so "{nombre}" also works.
                int startingBracket = allCommandMatch.Value.IndexOf(":");
                var p = allCommandMatch.Value.Substring(startingBracket + 1, allCommandMatch.Value.Length - (startingBracket + 1));
                switch (p)
                {
                    case "nombre":
                        // Names are lowered and then title-cased, so "MARIA LOPEZ" becomes "Maria
                        // Lopez"; Replace changes every occurrence of the same placeholder at
                        // once.
                        message = message.Replace("{" + allCommandMatch.Value + "}", (ti.ToTitleCase(ccrr.ClienteNombre.ToLower())));
                        break;
                    case "apellidos":
                        message = message.Replace("{" + allCommandMatch.Value + "}", (ti.ToTitleCase(ccrr.ClienteApellidos.ToLower())));
                        break;
                    case "email":
                        message = message.Replace("{" + allCommandMatch.Value + "}", ccrr.ClienteEmail);
                        break;
                    case "movil":
                        message = message.Replace("{" + allCommandMatch.Value + "}", ccrr.ClienteMovil);
                        break;
                }
            }
            // Placeholders with any other key stay in the text unchanged.
            return message;
        }
    }
}
