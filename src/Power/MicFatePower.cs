using MegaCrit.Sts2.Core.Entities.Powers;

namespace lifemastermod.Scripts.Power;

/// <summary>
/// Multi stacking; while it is on its owner, ReAction may pick any draw-pile card.
/// </summary>
public class MicFatePower : AbstractLMPower
{
    public override PowerType Type => PowerType.Buff;
    public override PowerStackType StackType => PowerStackType.Multi;
}
