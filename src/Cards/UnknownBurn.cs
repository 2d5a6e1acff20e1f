/*
 * Defines a self-target skill that grants Block and then moves up to HT randomly chosen cards,
 * excluding Status and Curse cards, from the owner's exhaust pile to the draw pile. Unlike the
 * group cards in this folder, it has no tag, no clone on draw and no call to the exhaust helper.
 */
using BaseLib.Abstracts;
using BaseLib.Utils;
using MegaCrit.Sts2.Core.Commands;
using MegaCrit.Sts2.Core.Entities.Cards;
using MegaCrit.Sts2.Core.GameActions.Multiplayer;
using MegaCrit.Sts2.Core.Localization.DynamicVars;
using MegaCrit.Sts2.Core.Models.Cards;
using MegaCrit.Sts2.Core.Nodes.Combat;
using MegaCrit.Sts2.Core.Nodes.CommonUi;
using MegaCrit.Sts2.Core.ValueProps;

namespace lifemastermod.Scripts.Cards;

[Pool(typeof(ImpossibleCardPool))]
public class UnknownBurn() : AbstractLMCard(1, CardType.Skill, CardRarity.Uncommon,
    TargetType.Self, true, true)
{
    public override IEnumerable<CardKeyword> CanonicalKeywords => base.CanonicalKeywords.Concat([]);
    protected override IEnumerable<DynamicVar> CanonicalVars =>
    [
        new BlockVar(5m, DamageProps.card),
        new DynamicVar("HT", 1m)
    ];

    protected override async Task OnPlay(PlayerChoiceContext choiceContext, CardPlay cardPlay)
    {
        await CreatureCmd.GainBlock(Owner.Creature, DynamicVars.Block, cardPlay, false);
        var owner = Owner;
        var exhaustPile = PileType.Exhaust.GetPile(owner);
        var validCards = exhaustPile.Cards
            .Where(c => c.Type != CardType.Status && c.Type != CardType.Curse)
            .ToList();

        // With no eligible exhausted card, the play only grants Block.
        if (validCards.Count > 0)
        {
            int amountToMove = (int)DynamicVars["HT"].BaseValue;
            // Caps the move at what is available: HT 2 with one eligible card moves 1.
            int actualCount = Math.Min(amountToMove, validCards.Count);
            // Ordering by a random key from the combat card-generation RNG shuffles the
            // candidates, and Take then keeps the first ones. OrderBy computes each key once per
            // card.
            var cardsToRetrieve = validCards
                .OrderBy(_ => Owner.RunState.Rng.CombatCardGeneration.NextInt(int.MaxValue))
                .Take(actualCount)
                .ToList();

            foreach (var card in cardsToRetrieve)
            {
                await CardPileCmd.Add(card, PileType.Draw);
            }
        }
    }

    protected override void OnUpgrade()
    {
        // An upgrade gives 7 Block and returns up to 2 cards.
        DynamicVars.Block.UpgradeValueBy(2);
        DynamicVars["HT"].UpgradeValueBy(1);
    }
}
