using MegaCrit.Sts2.Core.Entities.Powers;

namespace lifemastermod.Scripts.Power;

/// <summary>
/// Multi stacking; while it is on its owner, ReAction puts its clones in hand at once.
/// </summary>
public class ProsperousCrownPower : AbstractLMPower
{
    public override PowerType Type => PowerType.Buff;
    public override PowerStackType StackType => PowerStackType.Multi;
}
