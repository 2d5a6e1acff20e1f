/*
 * Tests the group mechanic of the mod's cards. When one is played, copies of its type in hand,
 * draw and discard count toward a total. Once the total reaches the card's threshold, an extra
 * effect fires, often scaled by the copies, and the copies are exhausted. Exhausted copies don't
 * count; RestPower stops counting and exhausting, and DragonPower keeps the count but leaves the
 * copies in place. A first theory checks that drawing each group card puts one clone of it in a
 * set pile. Damage is read against a monster at 999 HP.
 */
using lifemastermod.Scripts.Action;
using lifemastermod.Scripts.Cards;
using lifemastermod.Scripts.Power;
using MegaCrit.Sts2.Core.Combat;
using MegaCrit.Sts2.Core.Commands;
using MegaCrit.Sts2.Core.Entities.Cards;
using MegaCrit.Sts2.Core.Models;
using MegaCrit.Sts2.Core.Models.Cards;
using MegaCrit.Sts2.Core.Models.Powers;
using Xunit;

namespace lifemastermod.Tests;

public class GroupCardTests
{
    /// <summary>
    /// Draws count cards for the player through CardPileCmd.Draw with the game's context; the tests
    /// use this to fire effects tied to drawing.
    /// </summary>
    private static Task Draw(TestGame game, int count = 1) => CardPileCmd.Draw(game.Context, count, game.Player);

    /// <summary>
    /// Asserts that each card lies in the given pile. A card in no pile has a null Pile type and
    /// fails.
    /// </summary>
    private static void AllIn(PileType pile, IEnumerable<CardModel> cards) =>
        Assert.All(cards, c => Assert.Equal(pile, c.Pile?.Type));

    /// <summary>
    /// Each row names the pile the card's clone must land in: mostly Discard, Draw for Soil, and
    /// Hand for four cards.
    /// </summary>
    [Theory]
    [InlineData(typeof(MimicLife), PileType.Discard)]
    [InlineData(typeof(Bee), PileType.Discard)]
    [InlineData(typeof(Cheetah), PileType.Discard)]
    [InlineData(typeof(Dandelion), PileType.Discard)]
    [InlineData(typeof(FireElf), PileType.Discard)]
    [InlineData(typeof(WaterElf), PileType.Discard)]
    [InlineData(typeof(LightCat), PileType.Discard)]
    [InlineData(typeof(LiquidLife), PileType.Discard)]
    [InlineData(typeof(Panda), PileType.Discard)]
    [InlineData(typeof(Sardine), PileType.Discard)]
    [InlineData(typeof(ShadowBird), PileType.Discard)]
    [InlineData(typeof(Soil), PileType.Draw)]
    [InlineData(typeof(Tentacles), PileType.Discard)]
    [InlineData(typeof(ThunderMonster), PileType.Discard)]
    [InlineData(typeof(Vortex), PileType.Discard)]
    [InlineData(typeof(WindBird), PileType.Discard)]
    [InlineData(typeof(TimeCocoon), PileType.Hand)]
    [InlineData(typeof(TimeDragon), PileType.Hand)]
    [InlineData(typeof(Turtle), PileType.Hand)]
    [InlineData(typeof(VoidSeed), PileType.Hand)]
    [InlineData(typeof(PoisonElf), PileType.Discard)]
    public async Task DrawingAGroupCardPutsOneCloneOfItInItsPile(Type type, PileType pile)
    {
        TestGame game = await TestGame.StartCleared();
        await game.AddMany<Strike>(2, PileType.Draw);
        // Builds a combat card from the row type's canonical model. It goes on top of the draw
        // pile, so the single draw below takes it rather than a Strike.
        CardModel card = game.Combat.CreateCard((CardModel)ModelDb.Get(type), game.Player);
        await CardPileCmd.AddGeneratedCardToCombat(card, PileType.Draw, game.Player, CardPilePosition.Top);

        await Draw(game);

        Assert.Equal(PileType.Hand, card.Pile?.Type);
        // Exactly one other card of that type must be in the pile, so both no clone and a second
        // clone fail.
        Assert.Single(pile.GetPile(game.Player).Cards, c => c.GetType() == type && c != card);
    }

    [Fact]
    public async Task MimicLifeBlocksFourAndPlatesOnePerCopyExhaustedAtThree()
    {
        TestGame game = await TestGame.StartCleared();
        // Three copies in hand, draw and discard, together with the played card, reach three.
        // Plating 3 is one per exhausted copy.
        var copies = new[]
        {
            await game.Add<MimicLife>(), await game.Add<MimicLife>(PileType.Draw), await game.Add<MimicLife>(PileType.Discard),
        };

        await game.Play<MimicLife>();

        Assert.Equal(4, game.Player.Creature.Block);
        Assert.Equal(3, game.Player.Creature.GetPowerAmount<PlatingPower>());
        AllIn(PileType.Exhaust, copies);
    }

    [Fact]
    public async Task BeeDealsSevenAndDrawsOnePerCopyExhaustedAtTwo()
    {
        TestGame game = await TestGame.StartCleared();
        await game.AddMany<Strike>(3, PileType.Draw);
        // Two discarded copies and the played one reach two. The monster drops to 999 - 7 = 992,
        // and one draw per exhausted copy takes 2 of the 3 Strikes.
        var copies = await game.AddMany<Bee>(2, PileType.Discard);

        await game.Play<Bee>();

        Assert.Equal(992, game.Monster.CurrentHp);
        AllIn(PileType.Exhaust, copies);
        Assert.Equal(2, TestGame.Count<Strike>(game.State.Hand.Cards));
    }

    [Fact]
    public async Task CheetahDealsSixDrawsTwoAndTwoMoreAtSixCopies()
    {
        TestGame game = await TestGame.StartCleared();
        await game.AddMany<Strike>(8, PileType.Draw);

        // The first play alone deals 6 (999 - 6 = 993) and draws 2.
        CardModel first = await game.Play<Cheetah>();
        Assert.Equal(993, game.Monster.CurrentHp);
        Assert.Equal(2, game.State.Hand.Cards.Count);

        // These four, the first copy now in discard and the played one make six. The hand goes
        // from 2 to 6, and the first copy is exhausted with the four.
        var copies = await game.AddMany<Cheetah>(4, PileType.Discard);
        await game.Play<Cheetah>();
        Assert.Equal(6, game.State.Hand.Cards.Count);
        AllIn(PileType.Exhaust, copies.Append(first));
    }

    [Fact]
    public async Task DandelionGivesOneEnergyOnItsFirstArrivalInDiscardAndItsCloneGivesOneAgain()
    {
        TestGame game = await TestGame.StartCleared();
        CardModel dandelion = await game.Add<Dandelion>();
        // Energy comes from each card's first arrival in discard. Playing gives +1, and drawing it
        // back makes a clone whose arrival gives +1 more. Playing the original again gives
        // nothing.
        int energy = game.State.Energy;

        Assert.True(await CombatManager.Instance.PlayCard(dandelion, null));
        Assert.Equal(energy + 1, game.State.Energy);

        await Draw(game);
        Assert.Equal(PileType.Hand, dandelion.Pile?.Type);
        CardModel clone = Assert.Single(game.State.DiscardPile.Cards);
        Assert.Equal(energy + 2, game.State.Energy);

        Assert.True(await CombatManager.Instance.PlayCard(dandelion, null));
        Assert.Equal(energy + 2, game.State.Energy);
        AllIn(PileType.Discard, [clone, dandelion]);
    }

    [Fact]
    public async Task AnUpgradedDandelionClonesItselfTwiceUpgraded()
    {
        TestGame game = await TestGame.StartCleared();
        CardModel dandelion = game.Combat.CreateCard<Dandelion>(game.Player);
        // Upgraded before it enters the draw pile; drawing it must leave two upgraded clones in
        // discard, each giving one energy.
        CardCmd.Upgrade(dandelion);
        await CardPileCmd.AddGeneratedCardToCombat(dandelion, PileType.Draw, game.Player);
        int energy = game.State.Energy;

        await Draw(game);

        Assert.Equal(2, game.State.DiscardPile.Cards.Count);
        Assert.All(game.State.DiscardPile.Cards, c => Assert.True(c is Dandelion { IsUpgraded: true }));
        Assert.Equal(energy + 2, game.State.Energy);
    }

    [Fact]
    public async Task FireElfGivesOneStrengthAndOneMorePerCopyExhaustedAtThree()
    {
        TestGame game = await TestGame.StartCleared();

        // With no copies, the play gives only the base 1.
        await game.Play<FireElf>();
        Assert.Equal(1, game.Player.Creature.GetPowerAmount<StrengthPower>());

        var copies = new[] { await game.Add<FireElf>(PileType.Draw), await game.Add<FireElf>(PileType.Discard) };
        await game.Play<FireElf>();
        // Strength reaches 4: the 1 already held, plus 1, plus one for each of the two asserted
        // copies.
        Assert.Equal(4, game.Player.Creature.GetPowerAmount<StrengthPower>());
        AllIn(PileType.Exhaust, copies);
    }

    [Fact]
    public async Task WaterElfGivesOneDexterityAndOneMorePerCopyExhaustedAtThree()
    {
        TestGame game = await TestGame.StartCleared();
        var copies = await game.AddMany<WaterElf>(2, PileType.Discard);

        await game.Play<WaterElf>();

        // Two discarded copies and the played one make three; Dexterity 3 is 1 plus one per
        // exhausted copy.
        Assert.Equal(3, game.Player.Creature.GetPowerAmount<DexterityPower>());
        AllIn(PileType.Exhaust, copies);
    }

    [Fact]
    public async Task LightCatHitsForSixPerOtherLiveCopyAndDrawsOneAtThree()
    {
        TestGame game = await TestGame.StartCleared();
        await game.AddMany<Strike>(2, PileType.Draw);
        // This exhausted copy adds nothing. The two live ones give 2 × 6 = 12 damage and are
        // exhausted. The one Strike drawn is then alone in hand, as the hand copy is gone.
        await game.Add<LightCat>(PileType.Exhaust);
        var copies = new[] { await game.Add<LightCat>(), await game.Add<LightCat>(PileType.Discard) };

        await game.Play<LightCat>();

        Assert.Equal(999 - 2 * 6, game.Monster.CurrentHp);
        AllIn(PileType.Exhaust, copies);
        Assert.IsType<Strike>(Assert.Single(game.State.Hand.Cards));
    }

    [Fact]
    public async Task LiquidLifeTriesOnePotionPerCopyExhaustedAtTwoAndExhausts()
    {
        TestGame game = await TestGame.StartCleared();
        var copies = await game.AddMany<LiquidLife>(2, PileType.Discard);

        CardModel played = await game.Play<LiquidLife>();

        // One potion per exhausted copy, 2 here, and the played card ends in exhaust as well.
        Assert.Equal(2, game.Player.Potions.Count);
        AllIn(PileType.Exhaust, copies.Append(played));
    }

    [Theory]
    [InlineData(999, 6)]
    [InlineData(2, 2)]
    public async Task PandaDealsSixAndPlatesTheDamageDealtAtThree(int monsterHp, int plating)
    {
        TestGame game = await TestGame.Start(monsterHp: monsterHp, monsters: 2);
        await game.ClearPiles();
        await game.AddMany<Panda>(2, PileType.Discard);

        await game.Play<Panda>();

        // Damage is capped by the monster's HP. At 2 HP it loses 2 and Plating is 2; at 999 it
        // loses 6 and Plating is 6.
        Assert.Equal(Math.Max(0, monsterHp - 6), game.Monster.CurrentHp);
        Assert.Equal(plating, game.Player.Creature.GetPowerAmount<PlatingPower>());
    }

    [Fact]
    public async Task SardineHitsForThreeEachTimeItEntersOrLeavesDiscardAndSetsUpStrikesAtThree()
    {
        TestGame game = await TestGame.StartCleared();
        var copies = await game.AddMany<Sardine>(2, PileType.Draw);

        // Two copies in draw and the played one reach three. The monster drops to 999 - 3 = 996,
        // Setup Strike is 4, and the copies are exhausted.
        await game.Play<Sardine>();
        Assert.Equal(996, game.Monster.CurrentHp);
        Assert.Equal(4, game.Player.Creature.GetPowerAmount<SetupStrikePower>());
        AllIn(PileType.Exhaust, copies);

        // The next draw must take off 6 more, two hits of 3, bringing the monster to 990.
        await Draw(game);
        Assert.Equal(990, game.Monster.CurrentHp);
    }

    [Fact]
    public async Task ShadowBirdDealsSixAndPutsVulnerableThreeOnTheTargetAtThree()
    {
        TestGame game = await TestGame.StartCleared();
        await game.AddMany<ShadowBird>(2, PileType.Discard);

        // Three counted give 999 - 6 = 993 and Vulnerable 3 on the target.
        await game.Play<ShadowBird>();

        Assert.Equal(993, game.Monster.CurrentHp);
        Assert.Equal(3, game.Monster.GetPowerAmount<VulnerablePower>());
    }

    [Fact]
    public async Task SoilPutsTwoRandomLdCardsPerCopyInTheDrawPileAtTwo()
    {
        TestGame game = await TestGame.StartCleared();
        CardModel copy = await game.Add<Soil>(PileType.Discard);

        // One discarded copy and the played one reach two. The cleared draw pile then holds
        // exactly two cards, each of a type from LMList.GetLDList.
        await game.Play<Soil>();

        var ldTypes = LMList.GetLDList().Select(c => c.GetType()).ToList();
        Assert.Equal(2, game.State.DrawPile.Cards.Count);
        Assert.All(game.State.DrawPile.Cards, c => Assert.Contains(c.GetType(), ldTypes));
        AllIn(PileType.Exhaust, [copy]);
    }

    [Fact]
    public async Task TentaclesHitsThreeTwiceLowersStrengthByTwoAndGivesAMicShadowAtSeven()
    {
        TestGame game = await TestGame.StartCleared();
        await game.AddMany<Tentacles>(6, PileType.Discard);

        // Six in discard and the played one make seven. Two hits of 3 leave 993, the monster's
        // Strength drops to -2, and a MicShadow is the only card in hand.
        await game.Play<Tentacles>();

        Assert.Equal(993, game.Monster.CurrentHp);
        Assert.Equal(-2, game.Monster.GetPowerAmount<StrengthPower>());
        Assert.IsType<MicShadow>(Assert.Single(game.State.Hand.Cards));
    }

    [Fact]
    public async Task MicShadowHitsForNinePerTentaclesInCombat()
    {
        TestGame game = await TestGame.StartCleared();
        await game.Add<Tentacles>(PileType.Discard);
        await game.Add<Tentacles>(PileType.Exhaust);

        // Unlike the group count, the Tentacles in exhaust counts here: two of them give 2 × 9 =
        // 18.
        await game.Play<MicShadow>();

        Assert.Equal(999 - 2 * 9, game.Monster.CurrentHp);
    }

    [Fact]
    public async Task ThunderMonsterHitsAllForFiveAndGivesShadowStepAtFour()
    {
        TestGame game = await TestGame.StartCleared();
        await game.AddMany<ThunderMonster>(3, PileType.Discard);

        // Three discarded and the played one make four: 999 - 5 = 994 and Shadow Step 1.
        await game.Play<ThunderMonster>();

        Assert.Equal(994, game.Monster.CurrentHp);
        Assert.Equal(1, game.Player.Creature.GetPowerAmount<ShadowStepPower>());
    }

    [Fact]
    public async Task VortexPutsPiercingWailThreeAndWeakOnePerCopyOnEachEnemyAtTwo()
    {
        TestGame game = await TestGame.StartCleared();
        await game.AddMany<Vortex>(2, PileType.Discard);

        // Two copies give Weak 2, one each, and Piercing Wail a flat 3.
        await game.Play<Vortex>();

        Assert.Equal(3, game.Monster.GetPowerAmount<PiercingWailPower>());
        Assert.Equal(2, game.Monster.GetPowerAmount<WeakPower>());
    }

    [Fact]
    public async Task WindBirdGivesTenDrawsNextTurnAtFiveAndDrawsOneOnArrivingInDiscard()
    {
        TestGame game = await TestGame.StartCleared();
        await game.AddMany<Strike>(3, PileType.Draw);
        var copies = await game.AddMany<WindBird>(4, PileType.Draw);

        // Four copies in draw and the played one make five, giving Draw Cards Next Turn 10.
        // Arriving in discard draws one Strike, the only card left in hand.
        await game.Play<WindBird>();

        Assert.Equal(10, game.Player.Creature.GetPowerAmount<DrawCardsNextTurnPower>());
        AllIn(PileType.Exhaust, copies);
        Assert.IsType<Strike>(Assert.Single(game.State.Hand.Cards));
    }

    [Fact]
    public async Task TimeCocoonPutsTimeCocoonTwoPerCopyOnTheTargetAtTwo()
    {
        TestGame game = await TestGame.StartCleared();
        await game.Add<TimeCocoon>();
        await game.Add<TimeCocoon>(PileType.Discard);

        // One copy in hand, one in discard and the played one reach the total; Time Cocoon 4 on
        // the monster is 2 per copy.
        await game.Play<TimeCocoon>();

        Assert.Equal(4, game.Monster.GetPowerAmount<TimeCocoonPower>());
    }

    [Fact]
    public async Task TimeDragonGivesDragonPowerOneAtThree()
    {
        TestGame game = await TestGame.StartCleared();
        var copies = await game.AddMany<TimeDragon>(2, PileType.Discard);

        // Two discarded copies and the played one reach three: Dragon Power 1, and the copies are
        // exhausted.
        await game.Play<TimeDragon>();

        Assert.Equal(1, game.Player.Creature.GetPowerAmount<DragonPower>());
        AllIn(PileType.Exhaust, copies);
    }

    [Fact]
    public async Task TurtleBlocksFourAndExhaustsTheStatusCardsInHandAtTwo()
    {
        TestGame game = await TestGame.StartCleared();
        CardModel dazed = await game.Add<Dazed>();
        CardModel strike = await game.Add<Strike>();
        await game.Add<Turtle>(PileType.Draw);

        // The copy in draw and the played one reach two: Block 4, the Dazed in hand exhausted, and
        // the Strike left in hand.
        await game.Play<Turtle>();

        Assert.Equal(4, game.Player.Creature.Block);
        AllIn(PileType.Exhaust, [dazed]);
        AllIn(PileType.Hand, [strike]);
    }

    [Fact]
    public async Task VoidSeedPutsTwoRandomReCardsPerCopyInTheDrawPileAtFourUpgradedWhenItIs()
    {
        var reTypes = LMList.GetREList().Select(c => c.GetType()).ToList();
        // Runs once plain and once upgraded. Three discarded copies and the seed make four; the 6
        // draw-pile cards are 2 per copy, upgraded only when the seed was.
        foreach (bool upgraded in new[] { false, true })
        {
            TestGame game = await TestGame.StartCleared();
            await game.AddMany<VoidSeed>(3, PileType.Discard);
            CardModel seed = await game.Add<VoidSeed>();
            if (upgraded) CardCmd.Upgrade(seed);

            await game.Play(seed);

            Assert.Equal(6, game.State.DrawPile.Cards.Count);
            Assert.All(game.State.DrawPile.Cards, c => Assert.Contains(c.GetType(), reTypes));
            Assert.All(game.State.DrawPile.Cards, c => Assert.Equal(upgraded, c.IsUpgraded));
        }
    }

    [Fact]
    public async Task PoisonElfDealsSixRedrawsFiveAndKillsItsOwnerAtFour()
    {
        TestGame game = await TestGame.StartCleared();
        await game.AddMany<Strike>(7, PileType.Draw);
        var defends = await game.AddMany<Defend>(2, PileType.Hand);

        // With seven Strikes in draw and two Defends in hand, the first play deals 6. It discards
        // both Defends, draws five Strikes and leaves the player at 69 HP.
        CardModel first = await game.Play<PoisonElf>();
        Assert.Equal(993, game.Monster.CurrentHp);
        AllIn(PileType.Discard, defends);
        Assert.Equal(5, TestGame.Count<Strike>(game.State.Hand.Cards));
        Assert.Equal(69, game.Player.Creature.CurrentHp);

        var copies = await game.AddMany<PoisonElf>(2, PileType.Draw);
        // The first copy now in discard, two in draw and the played one make four, which brings
        // the player to 0 HP.
        await game.Play<PoisonElf>();
        Assert.Equal(0, game.Player.Creature.CurrentHp);
        AllIn(PileType.Exhaust, copies.Append(first));
    }

    [Fact]
    public async Task FateStarDragBringsUpToTwoExhaustedNonStatusCardsToHandOnArrivingInDiscard()
    {
        // Piles are not cleared here. Of three exhausted Strikes only two may return to hand, and
        // every Dazed stays in exhaust.
        TestGame game = await TestGame.Start();
        var strikes = await game.AddMany<Strike>(3, PileType.Exhaust);
        var dazed = await game.AddMany<Dazed>(3, PileType.Exhaust);

        await game.Play<FateStarDrag>();

        Assert.Equal(2, strikes.Count(c => c.Pile?.Type == PileType.Hand));
        Assert.Single(strikes, c => c.Pile?.Type == PileType.Exhaust);
        AllIn(PileType.Exhaust, dazed);
    }

    [Fact]
    public async Task BelowTheNeededTotalNothingIsExhaustedAndCopiesInExhaustDoNotCount()
    {
        TestGame game = await TestGame.StartCleared();
        CardModel inDraw = await game.Add<MimicLife>(PileType.Draw);
        await game.Add<MimicLife>(PileType.Exhaust);

        // One copy in draw and the played one make two; the exhausted copy adds nothing. So no
        // Plating is given, and the draw copy stays.
        CardModel first = await game.Play<MimicLife>();
        Assert.False(game.Player.Creature.HasPower<PlatingPower>());
        AllIn(PileType.Draw, [inDraw]);

        // The draw copy, the first one now in discard and the played one make three. Plating 2
        // counts the two that are exhausted.
        await game.Play<MimicLife>();
        Assert.Equal(2, game.Player.Creature.GetPowerAmount<PlatingPower>());
        AllIn(PileType.Exhaust, [inDraw, first]);
    }

    [Fact]
    public async Task UnderRestPowerNothingIsExhaustedOrCounted()
    {
        TestGame game = await TestGame.StartCleared();
        await PowerCmd.Apply<RestPower>(game.Context, game.Player.Creature, 1, game.Player.Creature, null);
        var copies = await game.AddMany<MimicLife>(3, PileType.Discard);

        // Three discarded copies and the played one would reach the total, yet under RestPower no
        // Plating comes and the copies stay in discard.
        await game.Play<MimicLife>();

        Assert.False(game.Player.Creature.HasPower<PlatingPower>());
        AllIn(PileType.Discard, copies);
    }

    [Fact]
    public async Task UnderDragonPowerTheCountComesBackAndTheCopiesStay()
    {
        TestGame game = await TestGame.StartCleared();
        await PowerCmd.Apply<DragonPower>(game.Context, game.Player.Creature, 1, game.Player.Creature, null);
        var copies = await game.AddMany<MimicLife>(3, PileType.Discard);

        // Plating 3 is what the same setup gives without DragonPower, but here the copies remain
        // in discard.
        await game.Play<MimicLife>();

        Assert.Equal(3, game.Player.Creature.GetPowerAmount<PlatingPower>());
        AllIn(PileType.Discard, copies);
    }
}
