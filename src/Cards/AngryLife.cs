/*
 * Defines a one-cost rare Power card that targets only its player. Playing it applies
 * AngryLifePower to the owner's own creature, with the stack amount taken from the "Dr" variable.
 * Upgrading raises "Dr" from 1 to 2. The extra hover tips only explain keywords.
 */
using BaseLib.Abstracts;
using BaseLib.Utils;
using System;
using System.Collections.Generic;
using System.Threading.Tasks;
using lifemastermod.Scripts.PatchesNModels;
using MegaCrit.Sts2.Core.Assets;
using MegaCrit.Sts2.Core.Commands;
using MegaCrit.Sts2.Core.Entities.Cards;
using MegaCrit.Sts2.Core.Entities.Creatures;
using MegaCrit.Sts2.Core.GameActions;
using MegaCrit.Sts2.Core.GameActions.Multiplayer;
using MegaCrit.Sts2.Core.HoverTips;
using MegaCrit.Sts2.Core.Localization.DynamicVars;
using MegaCrit.Sts2.Core.Models;
using lifemastermod.Scripts.Power;

namespace lifemastermod.Scripts.Cards;

public class AngryLife() : AbstractLMCard(1, CardType.Power, CardRarity.Rare, TargetType.Self)
{
    public override IEnumerable<CardKeyword> CanonicalKeywords => [.. base.CanonicalKeywords];

    protected override IEnumerable<IHoverTip> ExtraHoverTips =>
    [
        HoverTipFactory.FromKeyword(LMCardKeyWords.group),
        HoverTipFactory.FromKeyword(LMCardKeyWords.create),
    ];

    protected override IEnumerable<DynamicVar> CanonicalVars =>
    [
        new DynamicVar("Dr", 1)
    ];

    protected override async Task OnPlay(PlayerChoiceContext choiceContext, CardPlay cardPlay)
    {
        // Owner.Creature is both target and applier, so the power lands on the player. BaseValue
        // is read at play time, so an upgraded card applies 2 stacks.
        await PowerCmd.Apply<AngryLifePower>(choiceContext, Owner.Creature, DynamicVars["Dr"].BaseValue, Owner.Creature, this);

    }

    protected override void OnUpgrade()
    {
        this.DynamicVars["Dr"].UpgradeValueBy(1m);
    }
}
