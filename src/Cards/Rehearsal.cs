/*
 * A free skill that grants block and then returns cards tagged Group from the exhaust pile to the
 * top of the hand. At most HT cards are moved, chosen at random with the run's combat
 * card-generation RNG. If no card in the exhaust pile has the tag, the card only gives block.
 */
using MegaCrit.Sts2.Core.Commands;
using MegaCrit.Sts2.Core.Entities.Cards;
using MegaCrit.Sts2.Core.GameActions.Multiplayer;
using MegaCrit.Sts2.Core.HoverTips;
using MegaCrit.Sts2.Core.Localization.DynamicVars;
using MegaCrit.Sts2.Core.Models;
using MegaCrit.Sts2.Core.ValueProps;
using lifemastermod.Scripts.PatchesNModels;

namespace lifemastermod.Scripts.Cards;

public class Rehearsal : AbstractLMCard
{
    public Rehearsal() : base(
        cost: 0,
        type: CardType.Skill,
        rarity: CardRarity.Uncommon,
        target: TargetType.Self,
        showInCardLibrary: true,
        autoAdd: true
    )
    { }
    
    public override IEnumerable<CardKeyword> CanonicalKeywords =>
        base.CanonicalKeywords.Concat([
        ]);

    protected override IEnumerable<IHoverTip> ExtraHoverTips =>
    [
        HoverTipFactory.FromKeyword(LMCardKeyWords.group),
    ];
    
    protected override IEnumerable<DynamicVar> CanonicalVars =>
    [
        new BlockVar(2, DamageProps.card),
        new DynamicVar("HT", 1)
    ];
    
    protected override async Task OnPlay(PlayerChoiceContext choiceContext, CardPlay cardPlay)
    {
        // Block comes from the BlockVar, which is 2, and no upgrade changes it.
        await CreatureCmd.GainBlock(Owner.Creature, DynamicVars.Block, cardPlay, false);
        
        var player = Owner;
        var exhaustPile = PileType.Exhaust.GetPile(player).Cards;
        var validCards = exhaustPile.Where(c => c.Tags.Contains(LMCardTags.Group)).ToList(); 
        if (validCards.Count > 0)
        {
            var amountToMove = (int)DynamicVars["HT"].BaseValue;
            // This caps the move at what exists: with HT at 1 and three tagged cards, one card
            // moves; with the upgraded HT of 2 and only one tagged card, just that card moves.
            var actualCount = Math.Min(amountToMove, validCards.Count);
            // Each card gets its own key drawn from the run's RNG, so the ordering shuffles them and
            // Take keeps a random pick.
            var cardsToRetrieve = validCards
                .OrderBy(_ => base.Owner.RunState.Rng.CombatCardGeneration.NextInt(int.MaxValue))
                .Take(actualCount)
                .ToList();

            // Cards are added to the top of the hand one at a time, and each add is awaited before
            // the next.
            foreach (var card in cardsToRetrieve)
            {
                await CardPileCmd.Add(card, PileType.Hand, CardPilePosition.Top);
            }
        }
    }

    protected override void OnUpgrade() => DynamicVars["HT"].UpgradeValueBy(1);
}
