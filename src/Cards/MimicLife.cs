/*
 * Basic zero-cost skill that gives block, exhausts same-name copies through a shared helper and
 * turns the number exhausted into Plating. Each time this card is drawn it adds a generated clone
 * of itself to the discard pile. That way copies build up over a combat and give the exhaust step
 * more to consume. A calculated variable counts the other live copies for display.
 */
using System.Threading.Tasks;
using lifemastermod.Scripts.Action;
using lifemastermod.Scripts.PatchesNModels;
using MegaCrit.Sts2.Core.Commands;
using MegaCrit.Sts2.Core.Entities.Cards;
using MegaCrit.Sts2.Core.GameActions.Multiplayer;
using MegaCrit.Sts2.Core.HoverTips;
using MegaCrit.Sts2.Core.Localization.DynamicVars;
using MegaCrit.Sts2.Core.Models;
using MegaCrit.Sts2.Core.Models.Powers;
using MegaCrit.Sts2.Core.MonsterMoves.Intents;
using MegaCrit.Sts2.Core.Nodes.CommonUi;
using MegaCrit.Sts2.Core.ValueProps;

namespace lifemastermod.Scripts.Cards;

public class MimicLife : AbstractLMCard {
    public MimicLife() : base(0, CardType.Skill, CardRarity.Basic, TargetType.Self) {}

    protected override HashSet<CardTag> CanonicalTags => [LMCardTags.Group];

    public override IEnumerable<CardKeyword> CanonicalKeywords =>
        [..base.CanonicalKeywords
        ];

    protected override IEnumerable<IHoverTip> ExtraHoverTips =>
        [HoverTipFactory.FromKeyword(LMCardKeyWords.group), HoverTipFactory.FromPower<PlatingPower>()];

    public override bool GainsBlock => true;

    protected override IEnumerable<DynamicVar> CanonicalVars => [
        new BlockVar(4, DamageProps.card),
        new DynamicVar("LDAmount", 3m),
        new DynamicVar("PlatingPower", 1m),
        new CalculationBaseVar(1m),
        new CalculationExtraVar(1m),
        new CalculatedVar("CalculatedHits").WithMultiplier((card, _) => GetCountOfOtherSameNameCards(card))
    ];

    /// <summary>
    /// Returns 0 when there is no card or owner. Otherwise it counts cards with the same Id,
    /// skipping this exact instance, cards with no pile and cards in the exhaust pile. Example:
    /// this card, two copies in discard and one exhausted copy gives 2.
    /// </summary>
    private static int GetCountOfOtherSameNameCards(CardModel? currentCard) {
        if (currentCard == null || currentCard.Owner == null) {
            return 0;
        }

        return currentCard.Owner.PlayerCombatState.AllCards
            .Count(c => ReferenceEquals(c, currentCard) ? 
                        false : 
                        c.Id == currentCard.Id && 
                        c.Pile != null && 
                        c.Pile.Type != PileType.Exhaust);
    }

    protected override async Task OnPlay(PlayerChoiceContext choiceContext, CardPlay cardPlay) {
        // Block is granted first and does not depend on how many copies get exhausted.
        await CreatureCmd.GainBlock(Owner.Creature, DynamicVars.Block, cardPlay, false);

        // Call the unified logic to exhaust cards of the same name from hand and combat
        var consumedCount = await LDCardLogicUtils.ExhaustAllSameNameCards(cardPlay, this,  (int)DynamicVars["LDAmount"].BaseValue, choiceContext);

        // Plating is applied only when at least one card was consumed. Example: 2 consumed times
        // PlatingPower 1 gives 2 Plating, or 4 after upgrade.
        if (consumedCount > 0) {
            // Grant Plating according to the number of exhausted cards
            await PowerCmd.Apply<PlatingPower>(choiceContext, Owner.Creature, consumedCount * DynamicVars["PlatingPower"].BaseValue, Owner.Creature, this);
        }
    }

    public override async Task AfterCardDrawn(PlayerChoiceContext choiceContext, CardModel card, bool fromHandDraw) {
        // The draw hook fires for every drawn card, so only a draw of this exact instance creates
        // a clone. The clone is previewed for 0.3 seconds on its way to discard.
        if (card == this) {
            var clone = this.CreateClone();
            CardCmd.PreviewCardPileAdd(await CardPileCmd.AddGeneratedCardToCombat(clone, PileType.Discard, Owner), 0.3f,
                CardPreviewStyle.HorizontalLayout);
        }
    }

    /// <summary>
    /// Block goes from 4 to 6 and Plating per consumed card from 1 to 2.
    /// </summary>
    protected override void OnUpgrade() {
        DynamicVars.Block.UpgradeValueBy(2m);
        DynamicVars["PlatingPower"].UpgradeValueBy(1m);
    }
}
