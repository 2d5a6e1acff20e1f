/*
 * Defines a self-target skill that grants Block first and then passes LDAmount 2 to the shared
 * exhaust helper. If the helper reports any card consumed, every Status card in the owner's hand
 * is exhausted. Drawing the card adds a generated clone to the hand, and its other non-exhausted
 * copies are counted for CalculatedHits.
 */
using System.Threading.Tasks;
using BaseLib.Abstracts;
using BaseLib.Utils;
using lifemastermod.Scripts.Action;
using lifemastermod.Scripts.PatchesNModels;
using MegaCrit.Sts2.Core.Commands;
using MegaCrit.Sts2.Core.Entities.Cards;
using MegaCrit.Sts2.Core.GameActions.Multiplayer;
using MegaCrit.Sts2.Core.HoverTips;
using MegaCrit.Sts2.Core.Localization.DynamicVars;
using MegaCrit.Sts2.Core.Models;
using MegaCrit.Sts2.Core.Models.Cards;
using MegaCrit.Sts2.Core.Nodes.Combat;
using MegaCrit.Sts2.Core.Nodes.CommonUi;
using MegaCrit.Sts2.Core.ValueProps;

namespace lifemastermod.Scripts.Cards;

[Pool(typeof(ImpossibleCardPool))]
public class Turtle() : AbstractLMCard(0, CardType.Skill, CardRarity.Uncommon,
    TargetType.Self, true, true)
{
    protected override HashSet<CardTag> CanonicalTags => [LMCardTags.Group];
    
    public override IEnumerable<CardKeyword> CanonicalKeywords => base.CanonicalKeywords.Concat([]);

    protected override IEnumerable<IHoverTip> ExtraHoverTips =>
    [
        HoverTipFactory.FromKeyword(LMCardKeyWords.group)
    ];

    /// <summary>
    /// Marks the card as one that grants block, which matches the GainBlock call in OnPlay.
    /// </summary>
    public override bool GainsBlock => true;

    /// <summary>
    /// Block starts at 4 and an upgrade raises it to 7. LDAmount is the amount handed to the
    /// exhaust helper.
    /// </summary>
    protected override IEnumerable<DynamicVar> CanonicalVars =>
    [
        new BlockVar(4m, DamageProps.card),
        new DynamicVar("LDAmount", 2m),
        new CalculationBaseVar(1m),
        new CalculationExtraVar(1),
        new CalculatedVar("CalculatedHits").WithMultiplier((card, _) => GetCountOfOtherSameNameCards(card))
    ];

    /// <summary>
    /// Returns how many other same-Id cards the owner holds outside the exhaust pile, or 0 when
    /// there is no owner.
    /// </summary>
    private static int GetCountOfOtherSameNameCards(CardModel? currentCard)
    {
        if (currentCard?.Owner == null) return 0;
        return currentCard.Owner.PlayerCombatState.AllCards.Count(c => c != currentCard && c.Id == currentCard.Id && c.Pile != null && c.Pile.Type != PileType.Exhaust);
    }

    protected override async Task OnPlay(PlayerChoiceContext choiceContext, CardPlay cardPlay)
    {
        // Block is gained before the exhaust step, so it is granted even when the helper consumes
        // nothing.
        await CreatureCmd.GainBlock(Owner.Creature, DynamicVars.Block, cardPlay, false);
        int consumedCount = await LDCardLogicUtils.ExhaustAllSameNameCards(cardPlay, this, (int)DynamicVars["LDAmount"].BaseValue, choiceContext);

        if (consumedCount > 0)
        {
            // Only the hand is scanned; the array form lets the same loop cover more piles.
            var allPiles = new[] { PileType.Hand };
            var cardsToExhaust = new List<CardModel>();

            foreach (var type in allPiles)
            {
                var list = type.GetPile(Owner).Cards;
                // Status cards are copied into a separate list before any exhaust starts, so the
                // hand is not being enumerated while cards leave it.
                cardsToExhaust.AddRange(list.Where(c => c.Type == CardType.Status));
            }

            var exhaustTasks = new List<Task>();
            // Each exhaust is started without waiting for the previous one, and all of them are
            // awaited together below. With no Status cards in hand the list is empty and WhenAll
            // completes at once.
            foreach (var card in cardsToExhaust)
            {
                exhaustTasks.Add(CardCmd.Exhaust(choiceContext, card));
            }


            await Task.WhenAll(exhaustTasks);
        }
    }

    public override async Task AfterCardDrawn(PlayerChoiceContext choiceContext, CardModel card, bool fromHandDraw)
    {
        if (card == this)
        {
            CardModel clone = CreateClone();
            CardCmd.PreviewCardPileAdd(
                await CardPileCmd.AddGeneratedCardToCombat(clone, PileType.Hand, Owner));
        }
    }
    protected override void OnUpgrade()
    {
        // Raises Block from 4 to 7.
        DynamicVars.Block.UpgradeValueBy(3);
    }
}
