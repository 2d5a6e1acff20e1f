/*
 * A Power card that multiplies itself: each time a copy is drawn, a clone is added to the discard
 * pile. On play it grants 1 Strength and calls LDCardLogicUtils.ExhaustAllSameNameCards. It then
 * grants more Strength in proportion to how many cards that call reports as exhausted. A
 * CalculatedVar counts how many other non-exhausted copies with the same Id the owner holds, and
 * it reads that count live from the combat state.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using System.Threading.Tasks;
using BaseLib.Abstracts;
using lifemastermod.Scripts.Action;
using lifemastermod.Scripts.Character;
using lifemastermod.Scripts.PatchesNModels;
using MegaCrit.Sts2.Core.Animation;
using MegaCrit.Sts2.Core.Assets;
using MegaCrit.Sts2.Core.Bindings.MegaSpine;
using MegaCrit.Sts2.Core.Commands;
using MegaCrit.Sts2.Core.Entities.Cards;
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
using MegaCrit.Sts2.Core.Nodes.CommonUi;
using MegaCrit.Sts2.Core.Nodes.Debug.Multiplayer;
using MegaCrit.Sts2.Core.Nodes.Rewards;
using MegaCrit.Sts2.Core.Nodes.Screens.MainMenu;
using MegaCrit.Sts2.Core.ValueProps;
using MegaCrit.Sts2.addons.mega_text;

namespace lifemastermod.Scripts.Cards;

public class FireElf() : AbstractLMCard(
    1, CardType.Power, CardRarity.Uncommon, TargetType.Self, true,
    true)
{
    protected override HashSet<CardTag> CanonicalTags => [LMCardTags.Group];
    public override IEnumerable<CardKeyword> CanonicalKeywords => [
        .. base.CanonicalKeywords
    ];
    protected override IEnumerable<IHoverTip> ExtraHoverTips =>
    [
        HoverTipFactory.FromKeyword(LMCardKeyWords.group),
        HoverTipFactory.FromPower<MegaCrit.Sts2.Core.Models.Powers.StrengthPower>(),
    ];

    /// <summary>
    /// CalculatedHits multiplies its base values by the live count of other same-Id cards, so the
    /// shown number changes as copies are cloned or exhausted.
    /// </summary>
    protected override IEnumerable<DynamicVar> CanonicalVars =>
    [
        new DamageVar(9, DamageProps.card),
        new DynamicVar("LDAmount", 3m),
        new DynamicVar("Dr", 1m),
        new CalculationBaseVar(1m),
        new CalculationExtraVar(1m),
        new CalculatedVar("CalculatedHits")
            .WithMultiplier((card, _) => GetCountOfOtherSameNameCards(card)),
    ];
    /// <summary>
    /// A card with no owner, such as one shown outside combat, yields 0 rather than failing.
    /// </summary>
    private static int GetCountOfOtherSameNameCards(CardModel? currentCard)
    {
        if (currentCard == null || currentCard.Owner == null)
        {
            return 0;
        }
        // The count excludes this card and cards in the exhaust pile, but includes copies in the
        // hand, draw pile and discard pile; for example, a hand copy plus two discard copies gives
        // 3.
        return currentCard.Owner.PlayerCombatState.AllCards.Count(c =>
            c != currentCard &&
            c.Id == currentCard.Id &&
            c.Pile != null &&
            c.Pile.Type != PileType.Exhaust);
    }
    protected override async Task OnPlay(PlayerChoiceContext choiceContext, CardPlay cardPlay)
    {

        await CreatureCmd.TriggerAnim(Owner.Creature, "Cast", Owner.Character.CastAnimDelay);
        // This first Strength stack is applied on every play, even when no copies are exhausted.
        await PowerCmd.Apply<MegaCrit.Sts2.Core.Models.Powers.StrengthPower>(choiceContext, Owner.Creature, 1, Owner.Creature, null);
        // The LDAmount value of 3 is passed along with the play and this card, and the returned
        // count drives the bonus below.
        int consumedCount = await LDCardLogicUtils.ExhaustAllSameNameCards(
            cardPlay,
            this,
            (int)DynamicVars["LDAmount"].BaseValue,
            choiceContext
        );

        // A count of 0 skips the second Apply entirely, so no zero-amount power is applied.
        if (consumedCount > 0)
        {
            // For example, if 2 cards are reported exhausted, Dr 1 gives 2 more Strength (3 in
            // total), and the upgraded Dr 2 gives 4 more (5 in total).
            await PowerCmd.Apply<MegaCrit.Sts2.Core.Models.Powers.StrengthPower>(
                choiceContext,
                Owner.Creature,
                consumedCount * DynamicVars["Dr"].BaseValue,
                Owner.Creature,
                null
            );
        }
    }
    public override async Task AfterCardDrawn(PlayerChoiceContext choiceContext, CardModel card, bool fromHandDraw)
    {
        // The hook runs for every drawn card, so only draws of this card make a clone; each clone
        // can trigger this hook itself when it is drawn later.
        if (card == this)
        {
            // Cloning this card carries over its current state to the copy, and the copy goes to
            // the discard pile, so it returns only after a reshuffle.
            var clone = this.CreateClone();
            var createdCard = await CardPileCmd.AddGeneratedCardToCombat(clone, PileType.Discard, Owner);

            // The preview uses a short 0.3 scale with a horizontal layout for each added copy.
            CardCmd.PreviewCardPileAdd(createdCard, 0.3f, CardPreviewStyle.HorizontalLayout);        // 逐張刻入廢牌堆

        }
    }
    protected override void OnUpgrade()
    {
        // An upgrade raises only the Strength per exhausted card, from 1 to 2.
        DynamicVars["Dr"].UpgradeValueBy(1);
    }

}
