/*
 * Marks the marketing campaign daemon. CampaignDaemonService does its work through the static
 * Init and Check, so the contract has no members.
 */
namespace ixsaNex.Pridabex.Biz.AppServices.Common
{
    public interface ICampaignDaemonService
    {
    }
}
