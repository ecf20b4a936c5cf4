/*
 * Turns the campaign screen's launch, pause, clone and error-campaign actions into commands. Each
 * command pairs an action with an availability test, and both read the current campaign and ready
 * flags from the campaign controller. An action that goes ahead sends the current campaign's ID to
 * the campaign service as a row key, then calls Search on the controller so the list reloads with
 * the new state. RaiseCanExecutedChanged makes bound controls re-query availability after the
 * controller's state changes.
 */
using System;
using System.Linq;
using System.Printing;
using System.Windows;
using System.Windows.Input;
using System.Windows.Xps.Packaging;
using Pridabex.Windows.Source;
using Pridabex.Windows.Source.Base;
using ixsaNex.Pridabex.Data.Entities;

namespace Pridabex.Windows.Controller.ToolCommand
{
    internal class CampaignToolCommands : ToolCommandsEditBase
    {
        /// <summary>
        /// Each field stays null until its property is first read, so RaiseCanExecutedChanged only
        /// touches commands that have been requested.
        /// </summary>
        private DelegateCommand _cloneCampaignCommand, _executeCampaignCommand, _stopCampaignCommand, _createCampaignErrorsCommand;

        public CampaignToolCommands(CampaignController controller)
            : base(controller)
        {
        }
        /// <summary>
        /// Created on first read and then reused, so every binding shares one instance and receives
        /// its CanExecute notifications.
        /// </summary>
        public ICommand ExecuteCampaignCommand => _executeCampaignCommand ?? (_executeCampaignCommand = new DelegateCommand(ExecuteCampaignCommandExecute, ExecuteCampaignCommandCanExecute));

        private void ExecuteCampaignCommandExecute()
        {
            CampaignController controller = Controller as CampaignController;

            // Launches the campaign the controller currently shows. The Search that follows
            // reloads the list, so the status and ready flags behind the availability tests
            // reflect the launch.
            Service.Campaign.LaunchCampaign(new CampaignRowKey() { CampaignID = controller.Current.CampaignID });

            Controller.Search();
        }
        private bool ExecuteCampaignCommandCanExecute()
        {
            CampaignController controller = Controller as CampaignController;

            // Launch is offered only when the controller has a campaign ready for launch; once
            // that holds, the result is true whatever the medium.
            if (controller != null && controller.IsReadyForLaunch)
            {
                if (controller.Params.Medio == "sms")
                {
                    _ = Pridabex.Services.Client.ConnectedServicesDevice.Instance.IsAuthenticate;
                    return true;
                }

                return true;
            }

            return false;
        }

        public ICommand StopCampaignCommand => _stopCampaignCommand ?? (_stopCampaignCommand = new DelegateCommand(StopCampaignCommandExecute, StopCampaignCommandCanExecute));

        private void StopCampaignCommandExecute()
        {
            CampaignController controller = Controller as CampaignController;

            // The user must answer Yes. Any other answer leaves the campaign running and also
            // skips the refresh.
            if (MessageBoxPridaBex.Show(string.Format(Localization.TextResources.QuestionCancelCampaign, controller.Current.Nombre), "Pridabex", System.Windows.Forms.MessageBoxButtons.YesNo, System.Windows.Forms.MessageBoxIcon.Question) != MessageBoxResult.Yes)
            {
                return;
            }

            Service.Campaign.PauseCampaign(new CampaignRowKey() { CampaignID = controller.Current.CampaignID });

            Controller.Search();
        }
        private bool StopCampaignCommandCanExecute()
        {
            CampaignController controller = Controller as CampaignController;

            // Availability depends on the controller's ready-for-stop flag alone.
            return controller.IsReadyForStop;
        }

        public ICommand CloneCampaignCommand => _cloneCampaignCommand ?? (_cloneCampaignCommand = new DelegateCommand(CloneCampaignCommandExecute, CloneCampaignCommandCanExecute));

        private void CloneCampaignCommandExecute()
        {
            CampaignController controller = Controller as CampaignController;

            // The clone passes true as its second argument and gets back the new campaign's key,
            // which is not used further. The refresh makes the copy appear in the list.
            Service.Campaign.CloneCampaign(new CampaignRowKey() { CampaignID = controller.Current.CampaignID }, true, out CampaignRowKey key);

            Controller.Search();
        }
        private bool CloneCampaignCommandCanExecute()
        {
            CampaignController controller = Controller as CampaignController;

            // Requires a selected campaign whose ID is not 0.
            return controller.Current != null && controller.Current.CampaignID != 0;
        }

        public ICommand CreateCampaignErrorsCommand => _createCampaignErrorsCommand ?? (_createCampaignErrorsCommand = new DelegateCommand(CreateCampaignErrorsCommandExecute, CreateCampaignErrorsCommandCanExecute));

        private void CreateCampaignErrorsCommandExecute()
        {
            CampaignController controller = Controller as CampaignController;

            var clientes = Service.Campaign.GetCustomersList(new CampaignRowKey() { CampaignID = controller.Current.CampaignID });

            // Customers with a non-empty error text are the ones counted. For example, 120
            // customers of which 7 carry an error text give a count of 7, which is shown in the
            // first question.
            var clientesErrores = clientes.Where(cliente => cliente.TextoError != string.Empty).ToList();

            if (clientesErrores.Count > 0)
            {
                // With failed customers, Yes creates a campaign for just those customers. No moves
                // on to a second question offering a full clone, so declining both only refreshes
                // the list.
                if (MessageBoxPridaBex.Show(string.Format(Localization.TextResources.QuestionCloneCampaignErrors, clientesErrores.Count), "Pridabex", System.Windows.Forms.MessageBoxButtons.YesNo, System.Windows.Forms.MessageBoxIcon.Question) == MessageBoxResult.Yes)
                {
                    Service.Campaign.CreateCampaignErrors(new CampaignRowKey() { CampaignID = controller.Current.CampaignID }, clientesErrores, out CampaignRowKey key);
                }
                else if (MessageBoxPridaBex.Show(string.Format(Localization.TextResources.QuestionCloneCampaign, clientesErrores.Count), "Pridabex", System.Windows.Forms.MessageBoxButtons.YesNo, System.Windows.Forms.MessageBoxIcon.Question) == MessageBoxResult.Yes)
                {
                    Service.Campaign.CloneCampaign(new CampaignRowKey() { CampaignID = controller.Current.CampaignID }, true, out CampaignRowKey key);
                }
            }
            else
            {
                // With no failed customers only the full-clone question is shown, formatted with a
                // count of 0.
                if (MessageBoxPridaBex.Show(string.Format(Localization.TextResources.QuestionCloneCampaign, clientesErrores.Count), "Pridabex", System.Windows.Forms.MessageBoxButtons.YesNo, System.Windows.Forms.MessageBoxIcon.Question) == MessageBoxResult.Yes)
                {
                    Service.Campaign.CloneCampaign(new CampaignRowKey() { CampaignID = controller.Current.CampaignID }, true, out CampaignRowKey key);
                }
            }

            Controller.Search();
        }
        private bool CreateCampaignErrorsCommandCanExecute()
        {

            CampaignController controller = Controller as CampaignController;

            // Needs a campaign with a non-zero ID that is no longer ready for launch.
            if (controller.Current == null || controller.Current.CampaignID == 0 || controller.IsReadyForLaunch)
            {
                return false;
            }

            return true;
        }

        /// <summary>
        /// Calls the base first so the inherited edit commands are refreshed too, then the four
        /// campaign commands. The null checks skip commands whose property has not been read yet.
        /// </summary>
        public override void RaiseCanExecutedChanged()
        {
            base.RaiseCanExecutedChanged();

            _executeCampaignCommand?.RaiseCanExecuteChanged();
            _stopCampaignCommand?.RaiseCanExecuteChanged();
            _cloneCampaignCommand?.RaiseCanExecuteChanged();
            _createCampaignErrorsCommand?.RaiseCanExecuteChanged();
        }

    }
}
