/*
 * Holds a currency string and an array of Summary entries, each with optional money, a description
 * and two integer counts.
 */
#nullable disable
namespace BRIVATIA.Bend.Admin.Models.Jaws;

public class GetCampaignResponse
{
    public Summary[] summary { get; set; }
    public string currency { get; set; }
}

public class Summary
{
    public float? money { get; set; }
    public string description { get; set; }
    public int countRemaining { get; set; }
    public int countTotal { get; set; }
}
