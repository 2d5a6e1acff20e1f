using MegaCrit.Sts2.Core.Entities.Powers;

namespace lifemastermod.Scripts.Power;

/// <summary>
/// Multi stacking; while it is on its owner, Group cards exhaust no same-name copies.
/// </summary>
public class RestPower : AbstractLMPower
{
    public override PowerType Type => PowerType.Buff;
    public override PowerStackType StackType => PowerStackType.Multi;
}
