/*
 * Campaign operations: create, delete, fetch and search campaigns by name, medium and state text,
 * launch or pause them, reset their medium, and list the media. It also manages a campaign's
 * customer list directly or from a selector SQL run with parameters. New campaigns come back
 * through out keys.
 */
using System;
using System.Collections.Generic;
using System.Threading.Tasks;

using ixsaNex.Pridabex.Data.Entities;
using Pridabex.API.Common.Marketing.Services;

namespace ixsaNex.Pridabex.Biz
{
    public interface ICampaign
    {
        void AddCampaign(CampaignRow campaign, out CampaignRowKey campaignKey);
        void DeleteCampaign(CampaignRowKey campaignKey);
        CampaignRow GetCampaign(CampaignRowKey campaignKey);
        List<CampaignSearchResult> SearchCampaign(String nombre, String medio, String estado);
        List<CampaignClienteRow> GetCustomersList(CampaignRowKey campaignKey);
        void LaunchCampaign(CampaignRowKey key);
        void PauseCampaign(CampaignRowKey key);
        void ResetCampaignMedio(CampaignRowKey key);
        List<MedioRow> GetAllMedios();

        List<CampaignClienteRow> ExecuteSelector(String rawSQL, List<SelectorParametro> parameters);
        Task SaveSelectorsAsync(ISelector selectorService);
        Task SaveTemplatesAsync(ITemplate templateService);
        void AddRangeCustomers(CampaignRowKey key, List<ClienteRowKey> listaClientes);
        void RemoveAllCustomers(CampaignRowKey key);
        void RemoveCustomer(CampaignRowKey campaignKey, ClienteRowKey customerKey);
        void AddCustomer(CampaignRowKey campaignKey, ClienteRowKey customerKey);

        void CloneCampaign(CampaignRowKey sourceKey, bool copyCustomers, out CampaignRowKey newCampaignKey);
        /// <summary>
        /// Builds a new campaign from the given customers whose sending failed and returns the new
        /// key.
        /// </summary>
        void CreateCampaignErrors(CampaignRowKey sourceKey, List<CampaignClienteRow> customersError, out CampaignRowKey newCampaignKey);
    }
}
