/*
 * Multi-stacking buff; the class defines nothing beyond its type and stacking.
 */
using MegaCrit.Sts2.Core.Entities.Powers;

namespace lifemastermod.Scripts.Power;

public class LifeFeedingBackPower : AbstractLMPower
{
    public override PowerType Type => PowerType.Buff;
    public override PowerStackType StackType => PowerStackType.Multi;
}
