/*
 * A power card that applies IceMoonPower to its owner with an amount of AaDarkTide, which is 1.
 * The other cards here read that amount to add extra passes to their effects, so each stack lets
 * them repeat once more. Upgrading lowers the cost from 3 to 2 and leaves the amount unchanged.
 */
using System.Threading.Tasks;
using lifemastermod.Scripts.Power;
using lifemastermod.Scripts.PatchesNModels;
using MegaCrit.Sts2.Core.Commands;
using MegaCrit.Sts2.Core.Entities.Cards;
using MegaCrit.Sts2.Core.GameActions.Multiplayer;
using MegaCrit.Sts2.Core.HoverTips;
using MegaCrit.Sts2.Core.Localization.DynamicVars;

namespace lifemastermod.Scripts.Cards;

public class IceMoon : AbstractLMCard
{
    public IceMoon() : base(3, CardType.Power, CardRarity.Rare, TargetType.Self)
    {
    }

    public override IEnumerable<CardKeyword> CanonicalKeywords =>
    [
        .. base.CanonicalKeywords,
    ];

    protected override IEnumerable<IHoverTip> ExtraHoverTips =>
    [
        HoverTipFactory.FromKeyword(LMCardKeyWords.create),
    ];

    protected override IEnumerable<DynamicVar> CanonicalVars =>
    [
        new DynamicVar("AaDarkTide", 1m),
    ];

    protected override async Task OnPlay(PlayerChoiceContext choiceContext, CardPlay cardPlay)
    {
        // The cast animation plays and its delay is awaited before the power is applied.
        await CreatureCmd.TriggerAnim(Owner.Creature, "Cast", Owner.Character.CastAnimDelay);
        await PowerCmd.Apply<IceMoonPower>(
            choiceContext,
            Owner.Creature,
            DynamicVars["AaDarkTide"].BaseValue,
            Owner.Creature,
            this);
    }

    //可变
    protected override void OnUpgrade()
    {
        EnergyCost.UpgradeBy(-1);
    }
}
