/*
 * Defines a power card that passes LDAmount 3 to the shared exhaust helper and applies one
 * DragonPower to its owner if the helper reports any card consumed. As with the other group cards
 * here, drawing it adds a generated clone to the hand, and the count of its other non-exhausted
 * copies drives CalculatedHits.
 */
using System.Threading.Tasks;
using BaseLib.Abstracts;
using lifemastermod.Scripts.Action;
using lifemastermod.Scripts.PatchesNModels;
using lifemastermod.Scripts.Power;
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

[Pool(typeof(TimestreamcCardPool))]
public class TimeDragon() : AbstractLMCard(2, CardType.Power, CardRarity.Event,
    TargetType.Self, true, true)
{
    protected override HashSet<CardTag> CanonicalTags => [LMCardTags.Group];
    public override IEnumerable<CardKeyword> CanonicalKeywords => base.CanonicalKeywords.Concat([]);

    protected override IEnumerable<IHoverTip> ExtraHoverTips =>
    [
        HoverTipFactory.FromKeyword(LMCardKeyWords.group)
    ];

    protected override IEnumerable<DynamicVar> CanonicalVars =>
    [
        new DynamicVar("LDAmount", 3m),
        new CalculationBaseVar(1m),
        new CalculationExtraVar(1),
        new CalculatedVar("CalculatedHits").WithMultiplier((card, _) => GetCountOfOtherSameNameCards(card))
    ];

    /// <summary>
    /// Uses the same rule as the sibling cards: it counts the owner's other same-Id cards that are
    /// in a pile and not exhausted, and returns 0 when there is no owner, such as for a card shown
    /// outside combat.
    /// </summary>
    private static int GetCountOfOtherSameNameCards(CardModel? currentCard)
    {
        if (currentCard?.Owner == null) return 0;
        return currentCard.Owner.PlayerCombatState.AllCards.Count(c => c != currentCard && c.Id == currentCard.Id && c.Pile != null && c.Pile.Type != PileType.Exhaust);
    }
    protected override async Task OnPlay(PlayerChoiceContext choiceContext, CardPlay cardPlay)
    {
        int consumedCount = await LDCardLogicUtils.ExhaustAllSameNameCards(cardPlay, this, (int)DynamicVars["LDAmount"].BaseValue, choiceContext);

        // The reward does not scale: consuming 1 card or 3 cards gives exactly one DragonPower of
        // amount 1 either way.
        if (consumedCount > 0)
        {
            await CreatureCmd.TriggerAnim(Owner.Creature, "Cast", Owner.Character.CastAnimDelay);

            // No source card is passed here, whereas TimeCocoon passes itself as the source.
            await PowerCmd.Apply<DragonPower>(choiceContext, Owner.Creature, 1m, Owner.Creature, null);
            
        }
    }

    /// <summary>
    /// Only a draw of this instance spawns a clone; other drawn cards pass through untouched.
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
    protected override void OnUpgrade()
    {
        // Upgrading lowers the energy cost by one and leaves every variable unchanged.
        EnergyCost.UpgradeBy(-1);
    }
}
