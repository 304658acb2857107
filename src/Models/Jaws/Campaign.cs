/*
 * Data holder with two settable DateTime values, ValidFrom and ValidTo.
 */
#nullable disable
namespace BRIVATIA.Bend.Admin.Models.Jaws;

public class Campaign
{
    public DateTime ValidFrom { get; set; }
    public DateTime ValidTo { get; set; }
}
