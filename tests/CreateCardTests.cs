/*
 * Tests cards whose effect scales with, or switches on, a difference that At sets up by filling
 * the draw pile with Defends. Most theories run one card just below and at its threshold. They
 * assert damage, block, powers, energy, hand size or the pile the card ends in. Damage is read as
 * the monster's lost HP through Lost, so the monster's starting HP doesn't enter the expected
 * numbers. A few facts cover the rest: deck effects on entering combat, Mirror Elf, IceMoon
 * stacking and the dynamic-variable previews.
 */
using lifemastermod.Scripts.Action;
using lifemastermod.Scripts.Cards;
using lifemastermod.Scripts.Power;
using MegaCrit.Sts2.Core.Combat;
using MegaCrit.Sts2.Core.Commands;
using MegaCrit.Sts2.Core.Entities.Cards;
using MegaCrit.Sts2.Core.Entities.Creatures;
using MegaCrit.Sts2.Core.Models;
using MegaCrit.Sts2.Core.Models.Cards;
using MegaCrit.Sts2.Core.Models.Powers;
using Xunit;

namespace lifemastermod.Tests;

public class CreateCardTests
{
    /// <summary>
    /// A combat whose piles hold only Defends in the draw pile, so a card played from the hand sees this
    /// difference: 10 - difference of them, or 10 + difference when over the deck.
    /// </summary>
    private static async Task<TestGame> At(int difference, bool overDeck = false, int monsters = 1)
    {
        // The monster count passes straight through, so the all-enemy cards can be checked against
        // two targets.
        TestGame game = await TestGame.Start(monsters: monsters);
        // Emptying the piles first makes the Defends added next the only cards in the draw pile.
        // With difference 3 that is 10 - 3 = 7 of them, or 10 + 3 = 13 when overDeck is true.
        await game.ClearPiles();
        await game.AddMany<Defend>(overDeck ? 10 + difference : 10 - difference, PileType.Draw);
        return game;
    }

    /// <summary>
    /// Damage taken, as max HP minus current HP; a monster at 988 of 999 has lost 11.
    /// </summary>
    private static int Lost(Creature monster) => monster.MaxHp - monster.CurrentHp;

    /// <summary>
    /// Adds the card with game.Add and plays it through CombatManager.PlayCard with a null target.
    /// The test fails if the play is refused; the energy tests use this path.
    /// </summary>
    private static async Task PlayFromHand<T>(TestGame game) where T : CardModel
    {
        CardModel card = await game.Add<T>();
        Assert.True(await CombatManager.Instance.PlayCard(card, null));
    }

    /// <summary>
    /// The row at 0 shows the card deals nothing without a difference; at 1 it deals 11.
    /// </summary>
    [Theory]
    [InlineData(0, 0)]
    [InlineData(1, 11)]
    public async Task NeverEndMiracleDealsElevenFromADifferenceOfOne(int difference, int damage)
    {
        TestGame game = await At(difference);

        await game.Play<NeverEndMiracle>();

        Assert.Equal(damage, Lost(game.Monster));
    }

    /// <summary>
    /// Both hits land whatever the difference (2 × 15 = 30). Only the cards added to the hand
    /// depend on it, and each must be a type from LMList.GetREList.
    /// </summary>
    [Theory]
    [InlineData(0, 0)]
    [InlineData(1, 2)]
    public async Task NeverEndWishHitsTwiceForFifteenAndFromADifferenceOfOneAddsTwoReCards(int difference, int added)
    {
        TestGame game = await At(difference);

        await game.Play<NeverEndWish>();

        Assert.Equal(30, Lost(game.Monster));
        Assert.Equal(added, game.State.Hand.Cards.Count);
        Assert.All(game.State.Hand.Cards, c => Assert.Contains(LMList.GetREList(), r => r.GetType() == c.GetType()));
    }

    /// <summary>
    /// Block is 5 per point of difference, but only from 4 on: 4 gives 5 × 4 = 20, and 3 gives
    /// none.
    /// </summary>
    [Theory]
    [InlineData(3, 0)]
    [InlineData(4, 20)]
    public async Task ThronsGainsFiveBlockDifferenceTimesFromFour(int difference, int block)
    {
        TestGame game = await At(difference);

        await game.Play<Throns>();

        Assert.Equal(block, game.Player.Creature.Block);
    }

    /// <summary>
    /// Each of the two monsters must lose exactly 55 at 9 and nothing at 8.
    /// </summary>
    [Theory]
    [InlineData(8, 0)]
    [InlineData(9, 55)]
    public async Task EndingDealsFiftyFiveToEachEnemyFromNine(int difference, int damage)
    {
        TestGame game = await At(difference, monsters: 2);

        await game.Play<Ending>();

        Assert.All(game.Monsters, m => Assert.Equal(damage, Lost(m)));
    }

    /// <summary>
    /// The same amount lands as Poison, Vulnerable, Weak and Piercing Wail on both monsters, so 4
    /// gives 4 of each. The card must end in the exhaust pile even at 0.
    /// </summary>
    [Theory]
    [InlineData(0, 0)]
    [InlineData(1, 1)]
    [InlineData(4, 4)]
    public async Task AbyssFlowerGivesEachEnemyFourDebuffsOfTheDifferenceAndExhausts(int difference, int amount)
    {
        TestGame game = await At(difference, monsters: 2);

        CardModel flower = await game.Play<AbyssFlower>();

        foreach (Creature monster in game.Monsters)
        {
            Assert.Equal(amount, monster.GetPowerAmount<PoisonPower>());
            Assert.Equal(amount, monster.GetPowerAmount<VulnerablePower>());
            Assert.Equal(amount, monster.GetPowerAmount<WeakPower>());
            Assert.Equal(amount, monster.GetPowerAmount<PiercingWailPower>());
        }
        Assert.Contains(flower, game.State.ExhaustPile.Cards);
    }

    /// <summary>
    /// Block is 21 in every row; the energy left after the play rises from 1 to 2 once the
    /// difference reaches 5.
    /// </summary>
    [Theory]
    [InlineData(4, 1)]
    [InlineData(5, 2)]
    public async Task IronWoodGivesTwentyOneBlockAndFromFiveAnEnergy(int difference, int energy)
    {
        TestGame game = await At(difference);

        await PlayFromHand<IronWood>(game);

        Assert.Equal(21, game.Player.Creature.Block);
        Assert.Equal(energy, game.State.Energy);
    }

    [Theory]
    [InlineData(2, 0)]
    [InlineData(3, 8)]
    public async Task IronGrassGivesFourPlatingPerLiveStatusCardFromThree(int difference, int plating)
    {
        // The theory's difference is passed to At as difference + 2, so difference 3 leaves 10 - 5
        // = 5 Defends in draw beside the two Dazed put in discard. Plating 8 is 4 for each of
        // those two status cards.
        TestGame game = await At(difference + 2);
        await game.AddMany<Dazed>(2, PileType.Discard);

        await game.Play<IronGrass>();

        Assert.Equal(plating, game.Player.Creature.GetPowerAmount<PlatingPower>());
    }

    /// <summary>
    /// Block is always 5. Blur 3 comes at both ends, 3 or less and 8 or more, and there is none
    /// from 4 to 7.
    /// </summary>
    [Theory]
    [InlineData(3, 3)]
    [InlineData(4, 0)]
    [InlineData(7, 0)]
    [InlineData(8, 3)]
    public async Task SlikwormGivesFiveBlockAndBlurAtEightOrMoreOrThreeOrLess(int difference, int blur)
    {
        TestGame game = await At(difference);

        await game.Play<Slikworm>();

        Assert.Equal(5, game.Player.Creature.Block);
        Assert.Equal(blur, game.Player.Creature.GetPowerAmount<BlurPower>());
    }

    /// <summary>
    /// In both rows the 6 damage is two hits of 3; at 5 the hand holds one card afterward.
    /// </summary>
    [Theory]
    [InlineData(4, 0)]
    [InlineData(5, 1)]
    public async Task GoldenHornDogHitsTwiceForThreeAndFromFiveDraws(int difference, int drawn)
    {
        TestGame game = await At(difference);

        await game.Play<GoldenHornDog>();

        Assert.Equal(6, Lost(game.Monster));
        Assert.Equal(drawn, game.State.Hand.Cards.Count);
    }

    [Theory]
    [InlineData(3, 9)]
    [InlineData(4, 0)]
    [InlineData(7, 0)]
    [InlineData(8, 9)]
    public async Task OuroborosDrawsNineAndTakesNoDrawAtEightOrMoreOrThreeOrLess(int difference, int drawn)
    {
        // This uses overDeck, so difference 3 puts 13 Defends in draw. At 3 or less and at 8 or
        // more, nine cards are drawn along with one No Draw; in between, neither happens.
        TestGame game = await At(difference, overDeck: true);

        await game.Play<Ouroboros>();

        Assert.Equal(drawn, game.State.Hand.Cards.Count);
        Assert.Equal(drawn > 0 ? 1 : 0, game.Player.Creature.GetPowerAmount<NoDrawPower>());
    }

    /// <summary>
    /// At difference 0 each of the two monsters takes 10 twice, 20 in all; at 1 it takes 10 only
    /// once.
    /// </summary>
    [Theory]
    [InlineData(0, 20)]
    [InlineData(1, 10)]
    public async Task SkyBlueButterflyHitsEachEnemyForTenAndAgainAtNoDifference(int difference, int damage)
    {
        TestGame game = await At(difference, monsters: 2);

        await game.Play<SkyBlueButterfly>();

        Assert.All(game.Monsters, m => Assert.Equal(damage, Lost(m)));
    }

    /// <summary>
    /// Hits are difference / 3 + 2 in integer division: 2 gives 0 + 2 = 2, 3 gives 1 + 2 = 3, 9
    /// gives 3 + 2 = 5. Each hit is 6.
    /// </summary>
    [Theory]
    [InlineData(2, 2)]
    [InlineData(3, 3)]
    [InlineData(9, 5)]
    public async Task FrostGhostHitsForSixATimeAThirdOfTheDifferencePlusTwoTimes(int difference, int hits)
    {
        TestGame game = await At(difference);

        await game.Play<FrostGhost>();

        Assert.Equal(6 * hits, Lost(game.Monster));
    }

    /// <summary>
    /// The 11 damage is fixed. Strength equals the difference from 2 on, so 6 gives 6 and 1 gives
    /// none.
    /// </summary>
    [Theory]
    [InlineData(1, 0)]
    [InlineData(2, 2)]
    [InlineData(6, 6)]
    public async Task HaloLifeDealsElevenAndFromTwoGivesStrengthOfTheDifference(int difference, int strength)
    {
        TestGame game = await At(difference);

        await game.Play<HaloLife>();

        Assert.Equal(11, Lost(game.Monster));
        Assert.Equal(strength, game.Player.Creature.GetPowerAmount<StrengthPower>());
    }

    /// <summary>
    /// The energy left is 3 below 4, 4 from 4 to 7 and 5 from 8, one step at each threshold.
    /// </summary>
    [Theory]
    [InlineData(3, 3)]
    [InlineData(4, 4)]
    [InlineData(7, 4)]
    [InlineData(8, 5)]
    public async Task LifeSourceGivesAnEnergyFromFourAndAnotherFromEight(int difference, int energy)
    {
        TestGame game = await At(difference);

        await PlayFromHand<LifeSource>(game);

        Assert.Equal(energy, game.State.Energy);
    }

    /// <summary>
    /// Below 5 the card gives nothing and goes to discard. From 5 it gives 3 Thorns and ends in
    /// exhaust.
    /// </summary>
    [Theory]
    [InlineData(4, 0, PileType.Discard)]
    [InlineData(5, 3, PileType.Exhaust)]
    public async Task ThornHeartGivesThreeThornsFromFiveAndThenExhausts(int difference, int thorns, PileType pile)
    {
        TestGame game = await At(difference);

        CardModel heart = await game.Play<ThornHeart>();

        Assert.Equal(thorns, game.Player.Creature.GetPowerAmount<ThornsPower>());
        Assert.Equal(pile, heart.Pile?.Type);
    }

    /// <summary>
    /// Same split as ThornHeart, with Plating in place of Thorns.
    /// </summary>
    [Theory]
    [InlineData(4, 0, PileType.Discard)]
    [InlineData(5, 3, PileType.Exhaust)]
    public async Task GolemGivesThreePlatingFromFiveAndThenExhausts(int difference, int plating, PileType pile)
    {
        TestGame game = await At(difference);

        CardModel golem = await game.Play<Golem>();

        Assert.Equal(plating, game.Player.Creature.GetPowerAmount<PlatingPower>());
        Assert.Equal(pile, golem.Pile?.Type);
    }

    [Fact]
    public async Task ThornHeartAndGolemInTheDeckGiveThornsAndPlatingOnEnteringACombat()
    {
        // No card is played here: having these two in the deck passed to Start must already give 3
        // Thorns and 3 Plating.
        TestGame game = await TestGame.Start(deck: [ModelDb.Card<ThornHeart>(), ModelDb.Card<Golem>()]);

        Assert.Equal(3, game.Player.Creature.GetPowerAmount<ThornsPower>());
        Assert.Equal(3, game.Player.Creature.GetPowerAmount<PlatingPower>());
    }

    [Theory]
    [InlineData(1, 0, 0)]
    [InlineData(2, 0, 3)]
    [InlineData(2, 8, 2)]
    public async Task SquirrelDealsElevenAndFromTwoMovesUpToThreeDrawCardsUpgradedIntoAnUnfullDiscard(
        int difference, int discarded, int moved)
    {
        TestGame game = await At(difference, overDeck: true);
        // Moves the first discarded Defends of the 12-card draw pile (overDeck at 2) to discard
        // before the snapshot, so drawPile holds exactly what the card can pick from.
        await CardPileCmd.Add(game.State.DrawPile.Cards.Take(discarded).ToList(), PileType.Discard);
        var drawPile = game.State.DrawPile.Cards.ToList();

        await game.Play<Squirrel>();

        Assert.Equal(11, Lost(game.Monster));
        // When anything moves, exactly one choice is offered, and it must equal the whole draw
        // pile in the same order.
        Assert.Equal(moved > 0 ? 1 : 0, game.Offers.Count);
        Assert.All(game.Offers, offer => Assert.Equal(drawPile, offer));
        var upgraded = game.State.DiscardPile.Cards.Where(c => c.IsUpgraded).ToList();
        Assert.Equal(moved, upgraded.Count);
        Assert.All(upgraded, c => Assert.Contains(c, drawPile));
        // With 8 already discarded only 2 move, leaving 10 in the discard pile; with none
        // discarded all 3 move.
        Assert.Equal(discarded + moved, game.State.DiscardPile.Cards.Count);
    }

    [Fact]
    public async Task EachMirrorElfInHandDoublesTheDifferenceAndItCannotBePlayed()
    {
        TestGame game = await At(6);
        CardModel elf = await game.Add<MirrorElf>();
        await game.Add<MirrorElf>();
        await game.Add<MirrorElf>(PileType.Draw);

        // A Mirror Elf is refused by PlayCard. The difference is then read through HaloLife's
        // Strength, expected 12 from the 6 At sets up.
        Assert.False(await CombatManager.Instance.PlayCard(elf, null));
        await game.Play<HaloLife>();

        Assert.Equal(12, game.Player.Creature.GetPowerAmount<StrengthPower>());
    }

    [Fact]
    public async Task IceMoonStacksItsPowerAndEachStackAddsAPass()
    {
        TestGame game = await At(1);

        await game.Play<IceMoon>();
        Assert.Equal(1, game.Player.Creature.GetPowerAmount<IceMoonPower>());
        await game.Play<IceMoon>();
        await game.Play<NeverEndMiracle>();

        Assert.Equal(2, game.Player.Creature.GetPowerAmount<IceMoonPower>());
        // NeverEndMiracle deals 11 at difference 1, as its theory shows; with two IceMoon stacks
        // it lands three times, 3 × 11 = 33.
        Assert.Equal(33, Lost(game.Monster));
    }

    [Fact]
    public async Task TheDifferenceVariablesPreviewTheirBasePlusTheDifferenceOrAThirdOfIt()
    {
        TestGame game = await TestGame.Start();
        await game.ClearPiles();
        CardModel miracle = await game.Add<NeverEndMiracle>();
        CardModel ghost = await game.Add<FrostGhost>();

        // Previews are computed against the monster before PreviewValue is read.
        miracle.UpdateDynamicVarPreviews(game.Monster);
        ghost.UpdateDynamicVarPreviews(game.Monster);

        Assert.Equal(9m, miracle.DynamicVars["RE"].PreviewValue);
        // With cleared piles and only these two cards added, RE previews 9 and REG 5. 5 is the hit
        // count FrostGhost's theory ties to a difference of 9 (9 / 3 + 2).
        Assert.Equal(5m, ghost.DynamicVars["REG"].PreviewValue);
    }
}
