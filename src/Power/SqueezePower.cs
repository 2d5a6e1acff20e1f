using MegaCrit.Sts2.Core.Entities.Powers;

namespace lifemastermod.Scripts.Power;

/// <summary>
/// Multi stacking; put on an enemy by SqueezeIt. This class adds no behaviour of its own.
/// </summary>
public class SqueezePower : AbstractLMPower
{
    public override PowerType Type => PowerType.Debuff;
    public override PowerStackType StackType => PowerStackType.Multi;
}
