/*
 * Modal that edits an existing RoyalJackpotConfig and converts the entered contribution before
 * saving it.
 */
using Microsoft.AspNetCore.Components;
using BRIVATIA.Bend.GameServer.Plugin.RoyalJackpot.Model;
using Belvarel.Blazor.Components;

namespace BRIVATIA.Bend.Admin.Shared;

public class ChangeJackpotVM : ModalComponentBase, ISubmittable
{
    public API API { get; set; }
    public RoyalJackpotConfig Jackpot { get; set; }
    public decimal RealContrib { get; set; }

    public ChangeJackpotVM()
    {
    }

    public Task<bool> SubmitAsync()
    {
        Jackpot.Contrib = GetRealContrib(Jackpot.MinValue, Jackpot.MaxValue, RealContrib);
        return API.RoyalJackpotUpdate(Jackpot);
    }
    
    public decimal GetRealContrib(decimal min, decimal max, decimal chosenContrib)
    {
        // Scales the percentage by half the range over the midpoint: min 100, max 300 and chosen
        // 10 give 0.1 × 100 / 200 = 0.05.
        return (chosenContrib / 100) * ((max - min) / 2) / (((max - min) / 2) + min);
    }
}
