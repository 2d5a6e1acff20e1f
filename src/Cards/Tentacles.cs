/*
 * A rare one-cost Group attack that consumes same-named copies, hits one enemy twice and lowers
 * its Strength, and copies itself each time it is drawn. AfterCardDrawn puts a clone on top of the
 * discard pile, so copies build up over a combat. OnPlay first calls
 * LDCardLogicUtils.ExhaustAllSameNameCards with the LDAmount of 7; when that returns a count above
 * zero, a MicShadow goes to the top of the hand before the attack. GetCountOfOtherSameNameCards
 * feeds the CalculatedHits multiplier with the number of other same-Id cards still outside the
 * exhaust pile.
 */
using System;
using System.Collections.Generic;
using System.ComponentModel.Design;
using System.Linq;
using System.Threading.Tasks;
using BaseLib.Utils;
using lifemastermod.Scripts.Action;
using lifemastermod.Scripts.Characters;
using lifemastermod.Scripts.Extensions;
using lifemastermod.Scripts.Power;
using lifemastermod.Scripts.PatchesNModels;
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
using MegaCrit.Sts2.Core.Combat;
using MegaCrit.Sts2.Core.Nodes.Combat;
using MegaCrit.Sts2.Core.Nodes.Vfx.Backgrounds;
using MegaCrit.Sts2.Core.Entities.Relics;
using MegaCrit.Sts2.Core.GameActions;
using MegaCrit.Sts2.Core.Context;
using BaseLib.Abstracts;
using MegaCrit.Sts2.addons.mega_text;
using MegaCrit.Sts2.Core.Helpers;
using MegaCrit.Sts2.Core.Hooks;
using MegaCrit.Sts2.Core.MonsterMoves.Intents;
using MegaCrit.Sts2.Core.Rooms;

namespace lifemastermod.Scripts.Cards;

public class Tentacles() :
    AbstractLMCard(1, CardType.Attack, CardRarity.Rare, TargetType.AnyEnemy)
{
    protected override HashSet<CardTag> CanonicalTags =>
        [
            LMCardTags.Group
        ];
    public override IEnumerable<CardKeyword> CanonicalKeywords =>
        base.CanonicalKeywords.Concat([]);
    protected override IEnumerable<IHoverTip> ExtraHoverTips =>
    [
        HoverTipFactory.FromKeyword(LMCardKeyWords.group),
        HoverTipFactory.FromPower<StrengthPower>(),
        HoverTipFactory.FromCard<MicShadow>(),
    ];
    /// <summary>
    /// Damage is 3 per hit, or 6 after upgrade, over 2 hits. LDAmount 7 goes to the exhaust helper,
    /// and StrengthPower 2 is the amount OnPlay negates. CalculatedHits multiplies by
    /// GetCountOfOtherSameNameCards for this card and ignores the Creature argument.
    /// </summary>
    protected override IEnumerable<DynamicVar> CanonicalVars =>
        [
            new DamageVar(3, ValueProp.Move),
                new RepeatVar(2),
                new DynamicVar("LDAmount", 7),
                new DynamicVar("StrengthPower", 2),
                new CalculationBaseVar(1m),
                new CalculationExtraVar(1m),
                new CalculatedVar("CalculatedHits").WithMultiplier((CardModel card, MegaCrit.Sts2.Core.Entities.Creatures.Creature? _) => GetCountOfOtherSameNameCards(card)),

        ];
        /// <summary>
        /// Counts the owner's combat cards that have the same Id, leaving out this instance, cards
        /// with no pile and exhausted cards. Example: this card plus two clones in the discard pile
        /// and one exhausted clone gives 2. Returns 0 when there is no card or no owner.
        /// </summary>
        private static int GetCountOfOtherSameNameCards(CardModel? currentCard)
        {
            if (currentCard == null || currentCard.Owner == null)
            {
                return 0;
            }

            return currentCard.Owner.PlayerCombatState.AllCards
                .Count(c => c != currentCard &&
                            c.Id == currentCard.Id &&
                            c.Pile != null &&
                            c.Pile.Type != PileType.Exhaust);
        }
    protected override async Task OnPlay(PlayerChoiceContext choiceContext, CardPlay cardPlay)
    {
        // The exhaust step runs before the attack. A result of 0 means no MicShadow is created.
        int consumedCount = await LDCardLogicUtils.ExhaustAllSameNameCards(cardPlay, this, (int)DynamicVars["LDAmount"].BaseValue, choiceContext);
        if (consumedCount > 0)
        {
            await CardPileCmd.AddGeneratedCardToCombat(
                CombatState!.CreateCard<MicShadow>(Owner),
                PileType.Hand,
                Owner,
                CardPilePosition.Top);
        }
        // This check comes after the exhaust and MicShadow steps, so those still run when no
        // target is set. The same target takes both hits and the Strength loss.
        ArgumentNullException.ThrowIfNull(cardPlay.Target, "cardPlay.Target");
        await DamageCmd.Attack(DynamicVars.Damage.BaseValue).WithHitCount(DynamicVars.Repeat.IntValue).FromCard(this).Targeting(cardPlay.Target)
            .WithHitFx("vfx/vfx_attack_slash").Execute(choiceContext);

        ArgumentNullException.ThrowIfNull(cardPlay.Target, "cardPlay.Target");
        // The sign flip makes this a loss of 2 Strength on the target, with the owner's creature
        // as the source.
        await PowerCmd.Apply<StrengthPower>(choiceContext, cardPlay.Target, -DynamicVars["StrengthPower"].BaseValue, Owner.Creature, this);
    }
    public override async Task AfterCardDrawn(
        PlayerChoiceContext choiceContext,
        CardModel card,
        bool fromHandDraw)
    {
        // The hook fires for every drawn card, so only this instance's own draw is acted on.
        if (card != this)
        {
            return;
        }
        // The clone goes to the top of the discard pile with a quick preview. Each clone carries
        // this same hook, so drawing it later adds another copy.
        CardModel clone = CreateClone();
        CardCmd.PreviewCardPileAdd(await CardPileCmd.AddGeneratedCardToCombat(clone, PileType.Discard, Owner, CardPilePosition.Top), visibility: CardPreviewStyle.QuickPreview);
    }

    protected override void OnUpgrade()
    {
        // Only damage scales on upgrade, going from 3 to 6 per hit.
        DynamicVars.Damage.UpgradeValueBy(3);
    }

}
