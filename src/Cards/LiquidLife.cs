/*
 * Defines a rare self-targeting skill that exhausts up to two same-name cards through
 * LDCardLogicUtils. For each card consumed, it tries to give the owner a random in-combat potion.
 * Like the other group cards, it clones itself into the discard pile whenever it is drawn. It has
 * the Exhaust keyword, and upgrading lowers its cost.
 */
using lifemastermod.Scripts.Action;
using lifemastermod.Scripts.PatchesNModels;
using MegaCrit.Sts2.Core.Commands;
using MegaCrit.Sts2.Core.Entities.Cards;
using MegaCrit.Sts2.Core.Factories;
using MegaCrit.Sts2.Core.GameActions.Multiplayer;
using MegaCrit.Sts2.Core.HoverTips;
using MegaCrit.Sts2.Core.Localization.DynamicVars;
using MegaCrit.Sts2.Core.Models;
using MegaCrit.Sts2.Core.Nodes.CommonUi;

namespace lifemastermod.Scripts.Cards;

public class LiquidLife() : AbstractLMCard(
    2,
    CardType.Skill,
    CardRarity.Rare,
    TargetType.Self,
    true,
    true)
{
    protected override HashSet<CardTag> CanonicalTags => [LMCardTags.Group];

    public override IEnumerable<CardKeyword> CanonicalKeywords => base.CanonicalKeywords
        .Concat([CardKeyword.Exhaust]);

    protected override IEnumerable<IHoverTip> ExtraHoverTips => [HoverTipFactory.FromKeyword(LMCardKeyWords.group)];

    protected override IEnumerable<DynamicVar> CanonicalVars =>
    [
        new DynamicVar("LDAmount", 2m),
        new CalculationBaseVar(1m),
        new CalculationExtraVar(1m),
        new CalculatedVar("CalculatedHits").WithMultiplier(static (card, _) =>
            GetCountOfOtherSameNameCards(card))
    ];

    /// <summary>
    /// Same counting rule as the attack version: matching Id, excluding itself, excluding cards
    /// that have no pile or sit in Exhaust, and 0 with no owner.
    /// </summary>
    private static int GetCountOfOtherSameNameCards(CardModel? currentCard)
    {
        if (currentCard == null || currentCard.Owner == null)
        {
            return 0;
        }

        return currentCard.Owner.PlayerCombatState.AllCards.Count(c =>
            c != currentCard &&
            c.Id == currentCard.Id &&
            (c.Pile != null && c.Pile.Type != PileType.Exhaust));
    }

    protected override async Task OnPlay(PlayerChoiceContext choiceContext, CardPlay cardPlay)
    {
        var consumedCount = await LDCardLogicUtils.ExhaustAllSameNameCards(
            cardPlay,
            this,
            (int)DynamicVars["LDAmount"].BaseValue,
            choiceContext);
        // If nothing was consumed, there is no animation and no potion.
        if (consumedCount > 0)
        {
            await CreatureCmd.TriggerAnim(Owner.Creature, "Cast",
                Owner.Character.CastAnimDelay);
            // One potion attempt per consumed card. With LDAmount 2 and two copies consumed, the
            // loop runs twice and plays a cast animation before each roll. Potions come from the
            // run's combat potion RNG, and TryToProcure may fail, for example when potion slots
            // are full.
            for (var i = 0; i < consumedCount; i++)
            {
                await CreatureCmd.TriggerAnim(Owner.Creature, "Cast",
                    Owner.Character.CastAnimDelay);
                await PotionCmd.TryToProcure(
                    PotionFactory.CreateRandomPotionInCombat(Owner, Owner.RunState.Rng.CombatPotionGeneration)
                        .ToMutable(), Owner);
            }
        }
    }

    public override async Task AfterCardDrawn(PlayerChoiceContext choiceContext, CardModel card, bool fromHandDraw)
    {
        if (card == this)
        {
            var clone = CreateClone();
            CardCmd.PreviewCardPileAdd(await CardPileCmd.AddGeneratedCardToCombat(clone, PileType.Discard, Owner), 0.3f,
                CardPreviewStyle.HorizontalLayout);
        }
    }


    protected override void OnUpgrade()
    {
        // The cost drops from 2 to 1.
        EnergyCost.UpgradeBy(-1);
    }
}
