// Stand-in of BaseLib: the max hand size, widened by modifiers among a player's powers and relics.
using MegaCrit.Sts2.Core.Entities.Players;
using MegaCrit.Sts2.Core.Models;

namespace BaseLib.Patches.Hooks;

/// <summary>A power or relic that changes its owner's max hand size.</summary>
public interface IMaxHandSizeModifier
{
    int ModifyMaxHandSize(Player player, int maxHandSize);
}

public static class MaxHandSizePatch
{
    public const int BaseMaxHandSize = 10;

    public static int GetMaxHandSize(Player player)
    {
        IEnumerable<AbstractModel> models = player.Creature.Powers.Cast<AbstractModel>().Concat(player.Relics);
        return models.OfType<IMaxHandSizeModifier>().Aggregate(BaseMaxHandSize, (size, m) => m.ModifyMaxHandSize(player, size));
    }
}
