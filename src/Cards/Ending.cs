/*
 * A free, rare attack that hits every enemy for 55 damage, but only when the count from
 * RECardLogicUtils.GetDeckDifference has reached the Dr threshold of 9. It repeats once for each
 * stack of IceMoonPower on the owner. The same count and threshold also decide whether the card
 * glows gold, so the glow shows whether playing it now would deal damage.
 */
using System;
using System.Collections.Generic;
using System.Threading.Tasks;
using BaseLib.Abstracts;
using BaseLib.Utils;
using MegaCrit.Sts2.Core.Assets;
using MegaCrit.Sts2.Core.Bindings.MegaSpine;
using lifemastermod.Scripts.Character;
using lifemastermod.Scripts.PatchesNModels;
using lifemastermod.Scripts.Power;
using MegaCrit.Sts2.Core.Commands;
using MegaCrit.Sts2.Core.Entities.Cards;
using MegaCrit.Sts2.Core.Entities.Creatures;
using MegaCrit.Sts2.Core.Entities.Merchant;
using MegaCrit.Sts2.Core.Entities.Multiplayer;
using MegaCrit.Sts2.Core.GameActions;
using MegaCrit.Sts2.Core.GameActions.Multiplayer;
using MegaCrit.Sts2.Core.HoverTips;
using MegaCrit.Sts2.Core.Localization;
using MegaCrit.Sts2.Core.Localization.DynamicVars;
using MegaCrit.Sts2.Core.Logging;
using MegaCrit.Sts2.Core.Models;
using MegaCrit.Sts2.Core.Models.Cards;
using MegaCrit.Sts2.Core.Nodes.Combat;
using MegaCrit.Sts2.Core.Nodes.Debug.Multiplayer;
using MegaCrit.Sts2.Core.Nodes.Rewards;
using MegaCrit.Sts2.Core.Nodes.Screens.MainMenu;
using MegaCrit.Sts2.Core.ValueProps;
using MegaCrit.Sts2.addons.mega_text;
using lifemastermod.Scripts.Action;
using MegaCrit.Sts2.Core.Entities.Players;
using Microsoft.VisualBasic;

namespace lifemastermod.Scripts.Cards;

/// <summary>
/// The Create tag declared below lets other cards that check for LMCardTags.Create, such as
/// FateBack, treat this card as a valid source.
/// </summary>
public class Ending() : AbstractLMCard(
    0, CardType.Attack, CardRarity.Rare, target: TargetType.AllEnemies, true,
    true)
{
    protected override HashSet<CardTag> CanonicalTags => [LMCardTags.Create];

    public override IEnumerable<CardKeyword> CanonicalKeywords => [..base.CanonicalKeywords,];

    protected override IEnumerable<IHoverTip> ExtraHoverTips => [

        HoverTipFactory.FromKeyword(LMCardKeyWords.create)
    ];

    protected override IEnumerable<DynamicVar> CanonicalVars =>
    [
        new DamageVar(55, DamageProps.card),
        new REcardsVar("RE", 0m),

        new DynamicVar("Dr", 9m)
    ];
    // 幫助邏輯取差值（可以放在類的靜態方法或直接在流程裡算）
    private int REcount => RECardLogicUtils.GetDeckDifference(this);
    /// <summary>
    /// The glow uses the same comparison as OnPlay, so a glowing card is one whose play will land
    /// its hits.
    /// </summary>
    protected override bool ShouldGlowGoldInternal =>
        REcount >= (int)DynamicVars["Dr"].BaseValue;
    protected override async Task OnPlay(PlayerChoiceContext choiceContext, CardPlay cardPlay)
    {
        // The count is read once, before the loop, so every pass checks the same value and either
        // all passes hit or none do.
        int times = REcount;
        int passes = 1;
        if (Owner.Creature.HasPower<IceMoonPower>())
        {
            // Each IceMoonPower stack adds one pass; for example, 2 stacks give 3 passes, and with
            // a count of 10 that is three hits of 55, or 75 when upgraded.
            passes += Owner.Creature.GetPowerAmount<IceMoonPower>();
        }
        for (int i = 0; i < passes; i++)
        {
            // If the count is below Dr, the card is still spent but deals no damage.
            if (times >= DynamicVars["Dr"].BaseValue)
            {
                await DamageCmd.Attack(DynamicVars.Damage.BaseValue)
                    .FromCard(this)
                    .TargetingAllOpponents(base.CombatState)
                    .WithHitFx("vfx/vfx_attack_slash")
                    .Execute(choiceContext);
            }
        }
    }
    protected override void OnUpgrade()
    {
        // An upgrade raises each hit from 55 to 75.
        DynamicVars.Damage.UpgradeValueBy(20);
    }
}
