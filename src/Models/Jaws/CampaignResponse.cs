/*
 * Holds a settable sequence of Campaign objects, first supplied through the constructor.
 */
#nullable disable
namespace BRIVATIA.Bend.Admin.Models.Jaws;

public class CampaignResponse
{
    public IEnumerable<Campaign> Campaigns { get; set; }

    public CampaignResponse(IEnumerable<Campaign> campaigns)
    {
        Campaigns = campaigns;
    }
}
