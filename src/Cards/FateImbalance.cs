/*
 * A free skill that draws cards and then puts Dazed status cards into the owner's discard pile. It
 * draws 4 and adds 3 Dazed, or draws 5 and adds 4 once upgraded.
 */
using System;
using System.Collections.Generic;
using BaseLib.Abstracts;
using MegaCrit.Sts2.Core.Assets;
using MegaCrit.Sts2.Core.Bindings.MegaSpine;
using lifemastermod.Scripts.Character;
using lifemastermod.Scripts.Power;
using MegaCrit.Sts2.Core.HoverTips;
using MegaCrit.Sts2.Core.Localization;
using MegaCrit.Sts2.Core.Localization.DynamicVars;
using MegaCrit.Sts2.Core.Logging;
using MegaCrit.Sts2.Core.Models;
using MegaCrit.Sts2.Core.Nodes.Combat;
using MegaCrit.Sts2.Core.Nodes.Debug.Multiplayer;
using MegaCrit.Sts2.Core.Nodes.Rewards;
using MegaCrit.Sts2.Core.Nodes.Screens.MainMenu;
using MegaCrit.Sts2.Core.ValueProps;
using MegaCrit.Sts2.Core.Entities.Cards;
using MegaCrit.Sts2.Core.Entities.Creatures;
using MegaCrit.Sts2.Core.Entities.Multiplayer;
using MegaCrit.Sts2.Core.GameActions;
using MegaCrit.Sts2.Core.GameActions.Multiplayer;
using MegaCrit.Sts2.Core.Models.Cards;
using MegaCrit.Sts2.addons.mega_text;
using MegaCrit.Sts2.Core.Commands;
using System.Threading.Tasks;
using MegaCrit.Sts2.Core.Helpers;
using lifemastermod.Scripts.Action;
using lifemastermod.Scripts.PatchesNModels;
using MegaCrit.Sts2.Core.Nodes.Cards;

namespace lifemastermod.Scripts.Cards;

public class FateImbalance() : AbstractLMCard(
    0, CardType.Skill, CardRarity.Rare, target: TargetType.Self, true,
    true)
{
    protected override IEnumerable<IHoverTip> ExtraHoverTips =>
    [
        HoverTipFactory.FromCard<Dazed>(),
    ];

    protected override IEnumerable<DynamicVar> CanonicalVars =>
    [
        new DynamicVar("HT", 4m),
        new DynamicVar("HT2", 3m),
    ];
    protected override async Task OnPlay(PlayerChoiceContext choiceContext, CardPlay cardPlay)
    {
        // The cast animation is awaited before any draw, so the draw follows the animation.
        await CreatureCmd.TriggerAnim(Owner.Creature, "Cast", Owner.Character.CastAnimDelay);

        // The draw happens before the Dazed cards are created, so none of them can be drawn by
        // this play.
        await CardPileCmd.Draw(choiceContext, DynamicVars["HT"].BaseValue, Owner);
        // Each Dazed is created for the owner and added as a generated card to the discard pile,
        // so it reaches the hand only after a later reshuffle.
        for (int i = 0; i < DynamicVars["HT2"].BaseValue; i++)
        {
            var card = CombatState.CreateCard<Dazed>(this.Owner);
            var createdCard = await CardPileCmd.AddGeneratedCardToCombat(card, PileType.Discard, Owner);
            // A preview is shown for each added card, one after another, scaled at 1.2.
            CardCmd.PreviewCardPileAdd(createdCard, 1.2f);        // 逐張刻入廢牌堆

        }
    }
    protected override void OnUpgrade()
    {
        // Both counts rise by one, so the extra draw comes with one extra Dazed.
        DynamicVars["HT"].UpgradeValueBy(1);
        DynamicVars["HT2"].UpgradeValueBy(1);
    }
}
