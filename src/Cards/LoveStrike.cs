/*
 * Defines a common Strike-tagged attack that deals a single hit to one enemy. It then runs
 * ReAction.PerformReAction for the owner, and the RE value is passed as the amount.
 */
using lifemastermod.Scripts.Action;
using lifemastermod.Scripts.PatchesNModels;
using MegaCrit.Sts2.Core.Commands;
using MegaCrit.Sts2.Core.Entities.Cards;
using MegaCrit.Sts2.Core.GameActions.Multiplayer;
using MegaCrit.Sts2.Core.HoverTips;
using MegaCrit.Sts2.Core.Localization.DynamicVars;
using MegaCrit.Sts2.Core.Models;
using MegaCrit.Sts2.Core.ValueProps;

namespace lifemastermod.Scripts.Cards;

public class LoveStrike() : AbstractLMCard(
    1,
    CardType.Attack,
    CardRarity.Common,
    TargetType.AnyEnemy,
    true,
    true)
{
    protected override HashSet<CardTag> CanonicalTags => [CardTag.Strike];

    public override IEnumerable<CardKeyword> CanonicalKeywords => base.CanonicalKeywords
        .Concat([]);
    protected override IEnumerable<IHoverTip> ExtraHoverTips => [HoverTipFactory.FromKeyword(LMCardKeyWords.reproduce)];

    protected override IEnumerable<DynamicVar> CanonicalVars =>
    [
        new DamageVar(6m, ValueProp.Move),
        new DynamicVar("RE",2m)
    ];

    protected override async Task OnPlay(PlayerChoiceContext choiceContext, CardPlay cardPlay)
    {
        // The card targets any enemy, so a play without a target throws here instead of attacking
        // nothing.
        ArgumentNullException.ThrowIfNull(cardPlay.Target, nameof(cardPlay.Target));
        await DamageCmd.Attack(DynamicVars.Damage.BaseValue)
            .FromCard(this)
            .Targeting(cardPlay.Target)
            .Execute(choiceContext);
        int selectAmount = (int)DynamicVars["RE"].BaseValue;
        await ReAction.PerformReAction(choiceContext, Owner, selectAmount);
    }

    protected override void OnUpgrade()
    {
        // Damage rises from 6 to 9.
        DynamicVars.Damage.UpgradeValueBy(3m);
    }
}
