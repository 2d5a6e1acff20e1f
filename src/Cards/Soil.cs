/*
 * A zero-cost skill that exhausts its same-name copies and generates new cards into the draw pile.
 * It also adds a copy of itself to the draw pile each time it is drawn. OnPlay passes LDAmount to
 * LDCardLogicUtils.ExhaustAllSameNameCards. The count that call returns scales how many cards
 * CardFactory draws from LMList.GetLDList, and nothing is generated when the count is zero.
 * CalculatedHits uses GetCountOfOtherSameNameCards as its multiplier, so it tracks how many other
 * copies are still in combat.
 */
using MegaCrit.Sts2.Core.Commands;
using MegaCrit.Sts2.Core.Entities.Cards;
using MegaCrit.Sts2.Core.Localization.DynamicVars;
using MegaCrit.Sts2.Core.Models;
using MegaCrit.Sts2.Core.Factories;
using MegaCrit.Sts2.Core.Nodes.CommonUi;
using System.Linq;
using System.Collections.Generic;
using lifemastermod.Scripts.PatchesNModels;
using lifemastermod.Scripts.Action;
using MegaCrit.Sts2.Core.HoverTips;

namespace lifemastermod.Scripts.Cards;

public class Soil() : AbstractLMCard(
    cost: 0,
    type: CardType.Skill,
    rarity: CardRarity.Uncommon,
    target: TargetType.None,
    showInCardLibrary: true,
    autoAdd: true
)
{
    protected override HashSet<CardTag> CanonicalTags => [LMCardTags.Group];
    public override IEnumerable<CardKeyword> CanonicalKeywords => base.CanonicalKeywords.Concat([]);

    protected override IEnumerable<IHoverTip> ExtraHoverTips
    {
        get
        {
            return [
                HoverTipFactory.FromKeyword(LMCardKeyWords.group)
            ];
        }
    }
    protected override IEnumerable<DynamicVar> CanonicalVars
    {
        get
        {
            return [
                new DynamicVar("LDAmount", 2),
                new DynamicVar("Dr", 2),
                new CalculationBaseVar(1m),
                new CalculationExtraVar(1m),
                new CalculatedVar("CalculatedHits").WithMultiplier((CardModel card, MegaCrit.Sts2.Core.Entities.Creatures.Creature? target) => 
                    GetCountOfOtherSameNameCards(card))
            ];
        }
    }
    /// <summary>
    /// Counts the owner's combat cards that have the same Id, leaving out this instance and any
    /// card with no pile or in the Removed pile. It returns 0 when there is no card or no owner.
    /// For example, three Soils in hand plus one in the discard pile gives 3 for any one of them.
    /// </summary>
    private static int GetCountOfOtherSameNameCards(CardModel? currentCard)
    {
        if (currentCard == null || currentCard.Owner == null) return 0;
        
        return currentCard.Owner.PlayerCombatState.AllCards.Count(c => 
            c != currentCard && 
            c.Id == currentCard.Id && 
            c.Pile != null && 
            c.Pile.Type != PileType.Removed);
    }
    
    protected override async Task OnPlay(MegaCrit.Sts2.Core.GameActions.Multiplayer.PlayerChoiceContext choiceContext, CardPlay cardPlay)
    {
        int consumedCount = await LDCardLogicUtils.ExhaustAllSameNameCards(cardPlay, this, (int)DynamicVars["LDAmount"].BaseValue, choiceContext);
        
        if (consumedCount > 0)
        {
            var pool = LMList.GetLDList(); 
            // The number of cards requested is Dr times consumedCount: with Dr 2 and three cards
            // consumed, six cards are generated, drawn with the run's combat card generation RNG.
            IEnumerable<CardModel> newCards = CardFactory.GetForCombat(
                Owner, 
                pool, 
                (int)DynamicVars["Dr"].BaseValue * consumedCount, 
                Owner.RunState.Rng.CombatCardGeneration
            );

            foreach (var newCard in newCards)
            {
                // Each generated card goes to a random position in the draw pile and is shown in a
                // preview at scale 1.2.
                CardCmd.PreviewCardPileAdd(await CardPileCmd.AddGeneratedCardToCombat(
                    newCard, 
                    PileType.Draw, 
                    Owner, 
                    CardPilePosition.Random
                ), 1.2f, CardPreviewStyle.MessyLayout);
            }
        }
    }
    public override async Task AfterCardDrawn(MegaCrit.Sts2.Core.GameActions.Multiplayer.PlayerChoiceContext choiceContext, CardModel card, bool fromHandDraw)
    {
        // This reacts only to its own draw. Each draw of a Soil adds one more copy to the draw
        // pile, so the number of same-name copies grows as they are drawn.
        if (card == this)
        {
            var clone =this.CreateClone();
            CardCmd.PreviewCardPileAdd(await CardPileCmd.AddGeneratedCardToCombat(
                    clone, 
                    PileType.Draw, 
                    Owner, 
                    CardPilePosition.Random
                ), 0.3f, CardPreviewStyle.MessyLayout);
        }
    }

    protected override void OnUpgrade()
    {
        // After upgrade each consumed card yields three generated cards instead of two.
        DynamicVars["Dr"].UpgradeValueBy(1m);
    }
}
