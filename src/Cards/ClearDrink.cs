/*
 * Defines a two-cost token attack that deals heavy damage to one enemy, then runs
 * GrowAction.PerformGrowTransform with the "RE" amount of 99. The card exhausts when played until
 * it is upgraded. The upgrade adds damage and drops Exhaust, so the card is no longer exhausted
 * after play.
 */
using BaseLib.Abstracts;
using BaseLib.Utils;
using lifemastermod.Scripts.Action;
using lifemastermod.Scripts.PatchesNModels;
using MegaCrit.Sts2.Core.Assets;
using MegaCrit.Sts2.Core.Commands;
using MegaCrit.Sts2.Core.Entities.Cards;
using MegaCrit.Sts2.Core.Entities.Creatures;
using MegaCrit.Sts2.Core.Entities.Orbs;
using MegaCrit.Sts2.Core.Events.Custom.CrystalSphere;
using MegaCrit.Sts2.Core.GameActions;
using MegaCrit.Sts2.Core.GameActions.Multiplayer;
using MegaCrit.Sts2.Core.HoverTips;
using MegaCrit.Sts2.Core.Localization;
using MegaCrit.Sts2.Core.Localization.DynamicVars;
using MegaCrit.Sts2.Core.Nodes;
using MegaCrit.Sts2.Core.ValueProps;
using MegaCrit.Sts2.Core.Nodes.CommonUi;

namespace lifemastermod.Scripts.Cards;

public class ClearDrink() : AbstractLMCard(2, CardType.Attack, CardRarity.Token, TargetType.AnyEnemy)
{
    /// <summary>
    /// Exhaust is appended to the base keywords here and removed again by OnUpgrade.
    /// </summary>
    public override IEnumerable<CardKeyword> CanonicalKeywords => [.. base.CanonicalKeywords, CardKeyword.Exhaust];
    protected override IEnumerable<IHoverTip> ExtraHoverTips =>
    [
        HoverTipFactory.FromKeyword(LMCardKeyWords.grow),
    ];

    protected override IEnumerable<DynamicVar> CanonicalVars =>
    [
        new DamageVar(26m, DamageProps.card),
        new DynamicVar("RE", 99)
    ];

    protected override async Task OnPlay(PlayerChoiceContext choiceContext, CardPlay cardPlay)
    {
        // Throws if no enemy was chosen, before any damage or transform happens.
        ArgumentNullException.ThrowIfNull(cardPlay.Target, "cardPlay.Target");
        await DamageCmd.Attack(DynamicVars.Damage.BaseValue)
            .FromCard(this)
            .Targeting(cardPlay.Target)
            .Execute(choiceContext);
        // 启动孕育变身
        int selectAmount = (int)DynamicVars["RE"].BaseValue;
        // 99 is passed as the selection amount, well above the 4 to 6 that ChildBirth passes.
        int successCount = await GrowAction.PerformGrowTransform(choiceContext, Owner, selectAmount);
    }

    protected override void OnUpgrade()
    {
        DynamicVars.Damage.UpgradeValueBy(4m);
        // The upgrade takes damage from 26 to 30 and removes the Exhaust keyword.
        RemoveKeyword(CardKeyword.Exhaust);
    }
}
