/*
 * Defines an untargeted skill that passes LDAmount 4 to the shared exhaust helper. For each card
 * the helper reports as consumed, it generates Dr cards from the pool returned by LMList.GetREList
 * and adds them to the draw pile. Drawing this card adds a generated clone to the hand, and its
 * other non-exhausted copies set the CalculatedHits multiplier.
 */
using System.Threading.Tasks;
using BaseLib.Abstracts;
using BaseLib.Utils;
using lifemastermod.Scripts.Action;
using lifemastermod.Scripts.PatchesNModels;
using MegaCrit.Sts2.Core.Commands;
using MegaCrit.Sts2.Core.Entities.Cards;
using MegaCrit.Sts2.Core.Factories;
using MegaCrit.Sts2.Core.GameActions.Multiplayer;
using MegaCrit.Sts2.Core.HoverTips;
using MegaCrit.Sts2.Core.Localization.DynamicVars;
using MegaCrit.Sts2.Core.Models;
using MegaCrit.Sts2.Core.Models.Cards;
using MegaCrit.Sts2.Core.Nodes.Combat;
using MegaCrit.Sts2.Core.Nodes.CommonUi;
using MegaCrit.Sts2.Core.ValueProps;

namespace lifemastermod.Scripts.Cards;

[Pool(typeof(TimestreamcCardPool))]
public class VoidSeed() : AbstractLMCard(1, CardType.Skill, CardRarity.Uncommon,
    TargetType.None, true, true)
{
    protected override HashSet<CardTag> CanonicalTags => [LMCardTags.Group];
    
    public override IEnumerable<CardKeyword> CanonicalKeywords => base.CanonicalKeywords.Concat([]);

    protected override IEnumerable<IHoverTip> ExtraHoverTips =>
    [
        HoverTipFactory.FromKeyword(LMCardKeyWords.group),
        HoverTipFactory.FromKeyword(LMCardKeyWords.create)
    ];

    /// <summary>
    /// Dr is the number of cards generated for each consumed card.
    /// </summary>
    protected override IEnumerable<DynamicVar> CanonicalVars =>
    [
        new DynamicVar("LDAmount", 4m),
        new DynamicVar("Dr", 2m),
        new CalculationBaseVar(1m),
        new CalculationExtraVar(1),
        new CalculatedVar("CalculatedHits").WithMultiplier((card, _) => GetCountOfOtherSameNameCards(card))
    ];

    /// <summary>
    /// Counts the owner's other same-Id cards that sit in a pile other than Exhaust, and returns 0
    /// when there is no owner.
    /// </summary>
    private static int GetCountOfOtherSameNameCards(CardModel? currentCard)
    {
        if (currentCard?.Owner == null) return 0;
        return currentCard.Owner.PlayerCombatState.AllCards.Count(c => c != currentCard && c.Id == currentCard.Id && c.Pile != null && c.Pile.Type != PileType.Exhaust);
    }
    protected override async Task OnPlay(PlayerChoiceContext choiceContext, CardPlay cardPlay)
    {
        int consumedCount = await LDCardLogicUtils.ExhaustAllSameNameCards(cardPlay, this, (int)DynamicVars["LDAmount"].BaseValue, choiceContext);

        if (consumedCount > 0)
        {
            var pool = LMList.GetREList();
            // The total is Dr times the consumed count, so 2 × 3 gives 6 cards, picked from the
            // pool with the combat card-generation RNG.
            var cards = CardFactory.GetForCombat(Owner,pool,(int)DynamicVars["Dr"].BaseValue * consumedCount, Owner.RunState.Rng.CombatCardGeneration);

            foreach (var item in cards)
            {
                // Each generated card is upgraded whenever this card is upgraded.
                if (IsUpgraded)
                {
                    CardCmd.Upgrade(item);
                }
                // Each card is previewed as it lands in the draw pile, with 1.2 passed as the
                // preview argument.
                CardCmd.PreviewCardPileAdd(
                    await CardPileCmd.AddGeneratedCardToCombat(item, PileType.Draw, Owner), 1.2f);
            }
        }
    }

    /// <summary>
    /// Only a draw of this exact instance adds a clone to the hand.
    /// </summary>
    public override async Task AfterCardDrawn(PlayerChoiceContext choiceContext, CardModel card, bool fromHandDraw)
    {
        if (card == this)
        {
            CardModel clone = CreateClone();
            CardCmd.PreviewCardPileAdd(
                await CardPileCmd.AddGeneratedCardToCombat(clone, PileType.Hand, Owner));
        }
    }
    /// <summary>
    /// Upgrading changes no value; its only effect is the IsUpgraded check in OnPlay.
    /// </summary>
    protected override void OnUpgrade()
    {
    }
}
