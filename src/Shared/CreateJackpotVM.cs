/*
 * Modal that creates a new RoyalJackpotConfig and converts the entered contribution just before it
 * is sent.
 */
using BRIVATIA.Bend.GameServer.Plugin.RoyalJackpot.Model;
using Belvarel.Blazor.Components;

namespace BRIVATIA.Bend.Admin.Shared;

public class CreateJackpotVM : ModalComponentBase, ISubmittable
{
    public API API { get; set; }
    public decimal RealContrib { get; set; }
    protected RoyalJackpotConfig Model { get; } = new RoyalJackpotConfig();

    public CreateJackpotVM()
    {
    }

    public Task<bool> SubmitAsync()
    {
        Model.Contrib = GetRealContrib(Model.MinValue, Model.MaxValue, RealContrib);
        return API.RoyalJackpotCreate(Model);
    }
    
    public decimal GetRealContrib(decimal min, decimal max, decimal chosenContrib)
    {
        // With min 0 the factor is 1, so the result is chosenContrib / 100: 5 becomes 0.05.
        return (chosenContrib / 100) * ((max - min) / 2) / (((max - min) / 2) + min);
    }
}
