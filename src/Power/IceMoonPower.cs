using MegaCrit.Sts2.Core.Entities.Powers;

namespace lifemastermod.Scripts.Power;

/// <summary>
/// Multi stacking; each stack gives the deck-difference cards one more pass of their effect.
/// </summary>
public class IceMoonPower : AbstractLMPower
{
    public override PowerType Type => PowerType.Buff;
    public override PowerStackType StackType => PowerStackType.Multi;
}
