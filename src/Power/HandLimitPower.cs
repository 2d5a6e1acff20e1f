using BaseLib.Patches.Hooks;
using MegaCrit.Sts2.Core.Entities.Players;
using MegaCrit.Sts2.Core.Entities.Powers;

namespace lifemastermod.Scripts.Power;

/// <summary>
/// Multi stacking; raises its owner's max hand size by Amount.
/// </summary>
public class HandLimitPower : AbstractLMPower, IMaxHandSizeModifier
{
    public override PowerType Type => PowerType.Buff;
    public override PowerStackType StackType => PowerStackType.Multi;

    public int ModifyMaxHandSize(Player player, int maxHandSize)
    {
        return player.Creature == base.Owner ? maxHandSize + base.Amount : maxHandSize;
    }
}
