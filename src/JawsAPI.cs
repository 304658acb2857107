using System.Collections.Generic;
using System.Linq;
using System.Threading.Tasks;
using BRIVATIA.Bend.Admin.Models.Jaws;

namespace BRIVATIA.Bend.Admin
{
    /// <summary>
    /// Campaign (Trefa) calls, sent through API so they go to the selected endpoint with the
    /// token, the loader, the 401 logout and the error dialog of every other call.
    /// </summary>
    public class JawsAPI
    {
        private API API { get; }

        public JawsAPI(API api)
        {
            API = api;
        }

        public async Task<List<Campaign>> GetAllCampaigns()
        {
            var (success, response) = await API.GetAsync<CampaignResponse>("jaws/campaigns").ConfigureAwait(false);
            return success ? response.Campaigns.ToList() : null;
        }

        public async Task<bool> TrefaCreate(Campaign campaign)
        {
            var (success, response, error) = await API.PostAsync<object>("jaws/campaigns", campaign).ConfigureAwait(false);
            return success;
        }
    }
}
