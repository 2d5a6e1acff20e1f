/*
 * An uncommon two-cost skill that exhausts after use and replaces the owner's hand. It discards
 * every card in hand, then draws as many cards as MaxHandSizePatch.GetMaxHandSize reports for the
 * owner. An upgraded copy does this discard-and-draw twice.
 */
using System;
using System.Collections.Generic;
using System.ComponentModel.Design;
using System.Linq;
using System.Threading.Tasks;
using BaseLib.Abstracts;
using BaseLib.Patches.Hooks;
using BaseLib.Utils;
using lifemastermod.Scripts.Action;
using MegaCrit.Sts2.Core.Bindings.MegaSpine;
using MegaCrit.Sts2.Core.Commands;
using MegaCrit.Sts2.Core.Entities.Cards;
using MegaCrit.Sts2.Core.Entities.Powers;
using MegaCrit.Sts2.Core.GameActions.Multiplayer;
using MegaCrit.Sts2.Core.HoverTips;
using MegaCrit.Sts2.Core.Localization.DynamicVars;
using MegaCrit.Sts2.Core.Models;
using MegaCrit.Sts2.Core.Models.Cards;
using MegaCrit.Sts2.Core.Models.Characters;
using MegaCrit.Sts2.Core.Models.Monsters;
using MegaCrit.Sts2.Core.Models.Powers;
using MegaCrit.Sts2.Core.Nodes.CommonUi;
using MegaCrit.Sts2.Core.ValueProps;
using MegaCrit.Sts2.Core.Characters;
using MegaCrit.Sts2.Core.Entities.Relics;
using MegaCrit.Sts2.Core.GameActions;
using MegaCrit.Sts2.Core.Context;
using MegaCrit.Sts2.addons.mega_text;
using MegaCrit.Sts2.Core.Helpers;
using MegaCrit.Sts2.Core.Hooks;
using MegaCrit.Sts2.Core.MonsterMoves.Intents;

namespace lifemastermod.Scripts.Cards;

public class Tide() :
    AbstractLMCard(2, CardType.Skill, CardRarity.Uncommon, TargetType.Self)
{
    public override IEnumerable<CardKeyword> CanonicalKeywords =>
        base.CanonicalKeywords.Concat([CardKeyword.Exhaust]);
    protected override IEnumerable<DynamicVar> CanonicalVars =>
        [
            new DynamicVar("HT",1),
        ];
    protected override async Task OnPlay(PlayerChoiceContext choiceContext, CardPlay cardPlay)
    {
        // The hand pile is looked up again for each discard, so the second cycle discards the
        // cards that the first cycle drew.
        await CardCmd.Discard(choiceContext, PileType.Hand.GetPile(Owner).Cards);
        // The draw count is the max hand size itself, not the space left in the hand.
        await CardPileCmd.Draw(choiceContext, MaxHandSizePatch.GetMaxHandSize(Owner), Owner);
        if(IsUpgraded)
        {
            await CardCmd.Discard(choiceContext, PileType.Hand.GetPile(Owner).Cards);
            await CardPileCmd.Draw(choiceContext, MaxHandSizePatch.GetMaxHandSize(Owner), Owner);
        }
    }

    protected override void OnUpgrade()
    {
        // HT goes from 1 to 2 on upgrade. Whether OnPlay runs the second cycle depends on
        // IsUpgraded.
        DynamicVars["HT"].UpgradeValueBy(1);
    }

}
