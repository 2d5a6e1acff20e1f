/*
 * Checks the mod's remaining cards by playing each in a started game and reading HP, block, powers
 * and the pile each card ends in. Many tests call ClearPiles first, so only the cards they add can
 * be drawn, discarded or exhausted. Card choices are steered by replacing game.Pick. Random
 * exhaust-pile picks are compared across run seeds through Picks. ExhaustTally is a test-only
 * relic that counts arrivals in the exhaust pile, used to show a card is not exhausted twice.
 */
using BaseLib.Patches.Hooks;
using lifemastermod.Scripts.Action;
using lifemastermod.Scripts.Cards;
using lifemastermod.Scripts.PatchesNModels;
using lifemastermod.Scripts.Power;
using MegaCrit.Sts2.Core.Combat;
using MegaCrit.Sts2.Core.Commands;
using MegaCrit.Sts2.Core.Entities.Cards;
using MegaCrit.Sts2.Core.Entities.Relics;
using MegaCrit.Sts2.Core.Models;
using MegaCrit.Sts2.Core.Models.Cards;
using MegaCrit.Sts2.Core.Models.Powers;
using Xunit;

namespace lifemastermod.Tests;

public class OtherCardTests
{
    [Fact]
    public async Task DarkDreamSwapsTheHandForXLdAndXReCards()
    {
        TestGame game = await TestGame.Start();
        await game.ClearPiles();
        List<CardModel> held = await game.AddMany<Strike>(2, PileType.Hand);
        CardModel dream = await game.Add<DarkDream>();
        // Tops energy up to exactly 2 whatever the start value. DarkDream is expected to spend it
        // all as X, leaving 0.
        await PlayerCmd.GainEnergy(2 - game.State.Energy, game.Player);

        // Played through CombatManager directly, so the returned bool shows whether the play was
        // allowed.
        Assert.True(await CombatManager.Instance.PlayCard(dream, null));

        Assert.Equal(0, game.State.Energy);
        Assert.All(held, c => Assert.Same(game.State.DiscardPile, c.Pile));
        var hand = game.State.Hand.Cards.Select(c => c.GetType()).ToList();
        // The two held Strikes are discarded and four cards arrive, two matching types in each
        // list, as X is 2.
        Assert.Equal(4, hand.Count);
        Assert.Equal(2, hand.Count(t => LMList.GetLDList().Any(c => c.GetType() == t)));
        Assert.Equal(2, hand.Count(t => LMList.GetREList().Any(c => c.GetType() == t)));
    }

    [Fact]
    public async Task DateChangeDiscardsTheOtherHandCardsAndPutsClonesOfThemInHand()
    {
        TestGame game = await TestGame.Start();
        await game.ClearPiles();
        CardModel strike = await game.Add<Strike>();
        CardModel defend = await game.Add<Defend>();

        await game.Play<DateChange>();

        Assert.Same(game.State.DiscardPile, strike.Pile);
        Assert.Same(game.State.DiscardPile, defend.Pile);
        // The originals go to the discard pile, and the hand ends with clones in the same order.
        Assert.Equal(["Strike", "Defend"], Names(game.State.Hand));
    }

    [Fact]
    public async Task DateReplaceDrawsSixAndDiscardsThemWhenTheHandWouldReachTen()
    {
        // Three held cards plus six drawn is 9, so all six stay. Four held would reach ten, so all
        // six drawn are discarded. Either way 8 - 6 = 2 remain in the draw pile.
        foreach ((int held, int kept) in new[] { (3, 6), (4, 0) })
        {
            TestGame game = await TestGame.Start();
            await game.ClearPiles();
            await game.AddMany<Defend>(held, PileType.Hand);
            await game.AddMany<Strike>(8, PileType.Draw);

            await game.Play<DateReplace>();

            Assert.Equal(kept, TestGame.Count<Strike>(game.State.Hand.Cards));
            Assert.Equal(6 - kept, TestGame.Count<Strike>(game.State.DiscardPile.Cards));
            Assert.Equal(2, game.State.DrawPile.Cards.Count);
        }
    }

    [Fact]
    public async Task DeathFateHitsThirtyThreeAndExhaustsTheCombatCopiesOfThePickedDeckCards()
    {
        TestGame game = await TestGame.Start();
        await game.Add<MimicLife>(PileType.Discard);
        // Picks every offered MimicLife. The offer is drawn from deck cards, here MimicLife and
        // NeverEndMiracle.
        game.Pick = (options, _) => options.Where(c => c is MimicLife);

        await game.Play<DeathFate>();

        // 999 - 33 = 966.
        Assert.Equal(966, game.Monster.CurrentHp);
        Assert.Equal(["MimicLife", "NeverEndMiracle"], game.Offers.Single().Select(c => c.Id.Entry).Order());
        var live = game.State.Hand.Cards.Concat(game.State.DrawPile.Cards).Concat(game.State.DiscardPile.Cards).ToList();
        // No MimicLife stays in hand, draw or discard, not even the one added straight to discard,
        // and at least two reach exhaust.
        Assert.Equal(0, TestGame.Count<MimicLife>(live));
        Assert.Equal(1, TestGame.Count<NeverEndMiracle>(live));
        Assert.True(TestGame.Count<MimicLife>(game.State.ExhaustPile.Cards) >= 2);
    }

    [Fact]
    public async Task DeathFateExhaustsEachCombatCopyOnceWhenTwoDeckCopiesOfItArePicked()
    {
        // The extra deck MimicLife means the offer holds two deck copies of it.
        TestGame game = await TestGame.Start(deck: [ModelDb.Card<MimicLife>()]);
        var tally = (ExhaustTally)game.Player.ObtainRelic(ModelDb.Relic<ExhaustTally>());
        game.Pick = (options, _) => options.Where(c => c is MimicLife);

        await game.Play<DeathFate>();

        Assert.Equal(2, game.Offers.Single().Count(c => c is MimicLife));
        // The tally of exhaust arrivals equals the MimicLife count in exhaust, so no combat copy
        // was moved there twice.
        Assert.Equal(TestGame.Count<MimicLife>(game.State.ExhaustPile.Cards), tally.Exhausts);
    }

    /// <summary>Counts every move of a card into the exhaust pile.</summary>
    public sealed class ExhaustTally : RelicModel
    {
        public override RelicRarity Rarity => RelicRarity.Event;

        /// <summary>
        /// Counts arrivals in the exhaust pile from the time the relic is obtained.
        /// </summary>
        public int Exhausts { get; private set; }

        public override Task AfterCardChangedPiles(CardModel card, PileType oldPileType, AbstractModel? source)
        {
            // Reads the card's current pile rather than oldPileType, so only moves into exhaust
            // count.
            if (card.Pile?.Type == PileType.Exhaust) Exhausts++;
            return Task.CompletedTask;
        }
    }

    [Fact]
    public async Task EliminateBlocksOnePerGroupOrCreateCardInDiscardThenExhaustsThem()
    {
        TestGame game = await TestGame.Start();
        await game.ClearPiles();
        // Two MimicLife and one NeverEndMiracle qualify, while Strike does not and stays in
        // discard.
        List<CardModel> fed = [.. await game.AddMany<MimicLife>(2, PileType.Discard), await game.Add<NeverEndMiracle>(PileType.Discard)];
        await game.Add<Strike>(PileType.Discard);

        await game.Play<Eliminate>();

        // One block per qualifying card: 3.
        Assert.Equal(3, game.Player.Creature.Block);
        Assert.All(fed, c => Assert.Same(game.State.ExhaustPile, c.Pile));
        Assert.Equal(["Strike"], Names(game.State.DiscardPile));
    }

    [Fact]
    public async Task InactivationHitsThirteenAndExhaustsTheCreateCardsInDiscard()
    {
        TestGame game = await TestGame.Start();
        await game.ClearPiles();
        CardModel miracle = await game.Add<NeverEndMiracle>(PileType.Discard);
        CardModel mimic = await game.Add<MimicLife>(PileType.Discard);

        await game.Play<Inactivation>();

        // 999 - 13 = 986. Only NeverEndMiracle is exhausted, and MimicLife stays in discard.
        Assert.Equal(986, game.Monster.CurrentHp);
        Assert.Same(game.State.ExhaustPile, miracle.Pile);
        Assert.Same(game.State.DiscardPile, mimic.Pile);
    }

    [Fact]
    public async Task HungryAndThirstyReturnsTwoExhaustedCardsButNoStatusToHand()
    {
        TestGame game = await TestGame.Start();
        // The three Dazed never qualify, so Strike and Defend are the two returned.
        await game.AddMany<Dazed>(3, PileType.Exhaust);
        CardModel strike = await game.Add<Strike>(PileType.Exhaust);
        CardModel defend = await game.Add<Defend>(PileType.Exhaust);

        await game.Play<HungryAndThirsty>();

        Assert.Same(game.State.Hand, strike.Pile);
        Assert.Same(game.State.Hand, defend.Pile);
        Assert.Equal(["Dazed", "Dazed", "Dazed"], Names(game.State.ExhaustPile));
    }

    [Fact]
    public async Task UnknownBurnBlocksFiveAndPutsAnExhaustedCardButNoStatusInTheDrawPile()
    {
        TestGame game = await TestGame.Start();
        await game.Add<Dazed>(PileType.Exhaust);
        CardModel strike = await game.Add<Strike>(PileType.Exhaust);

        await game.Play<UnknownBurn>();

        Assert.Equal(5, game.Player.Creature.Block);
        Assert.Same(game.State.DrawPile, strike.Pile);
        Assert.Equal(["Dazed"], Names(game.State.ExhaustPile));
    }

    [Fact]
    public async Task RehearsalBlocksTwoAndReturnsAnExhaustedGroupCardToHand()
    {
        TestGame game = await TestGame.Start();
        await game.Add<Strike>(PileType.Exhaust);
        CardModel mimic = await game.Add<MimicLife>(PileType.Exhaust);

        await game.Play<Rehearsal>();

        Assert.Equal(2, game.Player.Creature.Block);
        Assert.Same(game.State.Hand, mimic.Pile);
        Assert.Equal(["Strike"], Names(game.State.ExhaustPile));
    }

    [Fact]
    public async Task RandomPicksFromTheExhaustPileFollowTheRunsSeed()
    {
        // Each of these cards picks at random from the exhaust pile, and Picks runs one in a fresh
        // game for a given seed.
        Func<TestGame, Task>[] plays =
        [
            g => g.Play<HungryAndThirsty>(), g => g.Play<UnknownBurn>(),
            g => g.Play<Rehearsal>(), g => g.Play<FateStarDrag>(),
        ];
        foreach (Func<TestGame, Task> play in plays)
        {
            // A card must leave exhaust, the same seed must move the same indices, and seed 2 must
            // move different ones.
            List<int> picks = await Picks(1, play);
            Assert.NotEmpty(picks);
            Assert.Equal(picks, await Picks(1, play));
            Assert.NotEqual(picks, await Picks(2, play));
        }
    }

    [Fact]
    public async Task RetroactionSwapsDiscardAndDrawReturnsToHandAndPlaysTwiceATurn()
    {
        TestGame game = await TestGame.Start();
        await game.ClearPiles();
        await game.AddMany<Strike>(2, PileType.Discard);
        await game.AddMany<Defend>(6, PileType.Draw);
        CardModel retro = await game.Add<Retroaction>();

        // The first play swaps the piles: the two Strikes become the draw pile, the six Defends
        // the discard, and Retroaction comes back to hand.
        await game.Play(retro);
        Assert.Equal(["Strike", "Strike"], Names(game.State.DrawPile));
        Assert.Equal(6, TestGame.Count<Defend>(game.State.DiscardPile.Cards));
        Assert.Same(game.State.Hand, retro.Pile);

        // The second play swaps back, and a third play in the same turn is refused. After EndTurn
        // it can be played again.
        await game.Play(retro);
        Assert.Equal(["Strike", "Strike"], Names(game.State.DiscardPile));
        Assert.False(await CombatManager.Instance.PlayCard(retro, null));

        await CombatManager.Instance.EndTurn();
        Assert.True(await CombatManager.Instance.PlayCard(retro, null));
    }

    [Fact]
    public async Task PromotionGivesEachCombatCopyOfThePickedDeckCardOneMoreReplay()
    {
        TestGame game = await TestGame.Start();
        CardModel strike = await game.Add<Strike>();
        // Picks a single Strike from the deck to promote.
        game.Pick = (options, _) => options.Where(c => c is Strike).Take(1);

        await game.Play<Promotion>();
        await game.Play(strike, game.Monster);

        // The promoted Strike deals 6 twice: 999 - 12 = 987.
        Assert.Equal(987, game.Monster.CurrentHp);
        // Every Strike in the combat gets a BaseReplayCount of 1, and every other card keeps 0.
        Assert.All(game.State.AllCards, c => Assert.Equal(c is Strike ? 1 : 0, c.BaseReplayCount));
    }

    [Fact]
    public async Task ReShapeHandHitsSevenAndPutsUpToTwoModCardsFromDiscardInTheDrawPile()
    {
        TestGame game = await TestGame.Start();
        await game.ClearPiles();
        await game.AddMany<Strike>(3, PileType.Discard);
        await game.Add<Dazed>(PileType.Discard);

        await game.Play<ReShapeHand>();

        Assert.Equal(992, game.Monster.CurrentHp);
        // Dazed is not offered, and two of the three offered Strikes move to the draw pile.
        Assert.Equal(["Strike", "Strike", "Strike"], TestGame.Names(game.Offers.Single()));
        Assert.Equal(["Strike", "Strike"], Names(game.State.DrawPile));
        // ReShapeHand ends in discard beside the unmoved Strike and Dazed. Order sorts the names.
        Assert.Equal(["Dazed", "ReShapeHand", "Strike"], Names(game.State.DiscardPile).Order());
    }

    [Fact]
    public async Task MasterJudgementKillsOnlyWithTwentyNineLiveGroupCards()
    {
        TestGame game = await TestGame.Start();
        await game.ClearPiles();
        // Twenty-eight MimicLife leave the monster at 999. One more in the draw pile makes 29, and
        // the next play kills it.
        await game.AddMany<MimicLife>(28, PileType.Discard);

        await game.Play<MasterJudgement>();
        Assert.Equal(999, game.Monster.CurrentHp);

        await game.Add<MimicLife>(PileType.Draw);
        await game.Play<MasterJudgement>();
        Assert.False(game.Monster.IsAlive);
    }

    [Fact]
    public async Task TideDiscardsTheHandAndDrawsToTheMaxHandSizeWhichHandLimitRaises()
    {
        TestGame game = await TestGame.Start();
        await game.ClearPiles();
        List<CardModel> held = await game.AddMany<Defend>(2, PileType.Hand);
        // Fifteen draw cards are enough to fill a ten-card hand after the held Defends are
        // discarded.
        await game.AddMany<Strike>(15, PileType.Draw);

        await game.Play<Tide>();
        Assert.All(held, c => Assert.Same(game.State.DiscardPile, c.Pile));
        Assert.Equal(10, TestGame.Count<Strike>(game.State.Hand.Cards));

        await game.ClearPiles();
        await game.AddMany<Strike>(15, PileType.Draw);
        // LifeReShape raises the max hand size to 11, so the next Tide draws 11.
        await game.Play<LifeReShape>();
        await game.Play<Tide>();
        Assert.Equal(11, TestGame.Count<Strike>(game.State.Hand.Cards));
    }

    [Fact]
    public async Task FateImbalanceDrawsFourAndPutsThreeDazedInDiscard()
    {
        TestGame game = await TestGame.Start();
        await game.ClearPiles();
        await game.AddMany<Strike>(6, PileType.Draw);

        await game.Play<FateImbalance>();

        Assert.Equal(["Strike", "Strike", "Strike", "Strike"], Names(game.State.Hand));
        // Three Dazed go to discard, not into the hand.
        Assert.Equal(3, TestGame.Count<Dazed>(game.State.DiscardPile.Cards));
    }

    [Fact]
    public async Task FateBackHitsEightAndClonesTheCreateCardPlayedJustBefore()
    {
        TestGame game = await TestGame.Start();
        await game.ClearPiles();
        await game.Play<NeverEndMiracle>();
        int hp = game.Monster.CurrentHp;

        // NeverEndMiracle was the last card played before FateBack. The hand ends with two
        // NeverEndMiracle, and FateBack deals 8.
        await game.Play<FateBack>();

        Assert.Equal(hp - 8, game.Monster.CurrentHp);
        Assert.Equal(["NeverEndMiracle", "NeverEndMiracle"], Names(game.State.Hand));
    }

    [Fact]
    public async Task FateBackClonesNothingWhenTheLastOtherCardThisTurnIsNotCreate()
    {
        TestGame game = await TestGame.Start();
        await game.ClearPiles();
        await game.Play<NeverEndMiracle>();
        // The Strike in between makes the last other card non-Create, so nothing is cloned.
        await game.Play<Strike>();
        await game.Play<FateBack>();
        Assert.Empty(game.State.Hand.Cards);

        await game.Play<NeverEndMiracle>();
        // A Create card played on a previous turn does not count once EndTurn has run.
        await CombatManager.Instance.EndTurn();
        await game.ClearPiles();
        await game.Play<FateBack>();
        Assert.Empty(game.State.Hand.Cards);
    }

    [Fact]
    public async Task FateBuildGivesTheTeammateTwoRareCardsOfTheirPoolFreeThisCombat()
    {
        // In a two-player run, Players[1] is the teammate who receives the gifts.
        TestGame game = await TestGame.Start(players: 2);
        var mateHand = game.Run.Players[1].PlayerCombatState!.Hand;
        var before = mateHand.Cards.ToList();
        var ownBefore = game.State.Hand.Cards.ToList();

        await game.Play<FateBuild>();

        var gifts = mateHand.Cards.Except(before).ToList();
        Assert.Equal(2, gifts.Count);
        Assert.All(gifts, c =>
        {
            Assert.Equal(CardRarity.Rare, c.Rarity);
            Assert.Contains(ModelDb.CardPool<LMCardPool>().AllCards, p => p.GetType() == c.GetType());
            Assert.True(c.EnergyCost.FreeThisCombat);
        });
        // The player's own hand is unchanged by FateBuild.
        Assert.Equal(ownBefore, game.State.Hand.Cards);
    }

    [Fact]
    public async Task RedFateCostsOneUnblockableHpAndGivesTheTeammateSixVigor()
    {
        TestGame game = await TestGame.Start(players: 2);
        await game.Play<Defend>();

        await game.Play<RedFate>();

        // 69 - 1 = 68 while the 5 block from Defend stays, so the HP loss skipped block.
        Assert.Equal(68, game.Player.Creature.CurrentHp);
        Assert.Equal(5, game.Player.Creature.Block);
        Assert.Equal(6, game.Run.Players[1].Creature.GetPowerAmount<VigorPower>());
        // Vigor goes only to the teammate.
        Assert.False(game.Player.Creature.HasPower<VigorPower>());
    }

    [Fact]
    public async Task RestDrawsTwoAndGivesRestPowerTwo()
    {
        TestGame game = await TestGame.Start();
        await game.ClearPiles();
        await game.AddMany<Strike>(3, PileType.Draw);

        await game.Play<Rest>();

        // Two of the three Strikes are drawn.
        Assert.Equal(["Strike", "Strike"], Names(game.State.Hand));
        Assert.Equal(2, game.Player.Creature.GetPowerAmount<RestPower>());
    }

    [Fact]
    public Task NutrientGivesFeelNoPainThree() => TestGame.AssertPowerOnOwner<Nutrient, FeelNoPainPower>(3);

    [Fact]
    public Task RebornGivesRebornPowerOne() => TestGame.AssertPowerOnOwner<Reborn, RebornPower>(1);

    [Fact]
    public Task ReFormGivesReFormPowerOne() => TestGame.AssertPowerOnOwner<ReForm, ReFormPower>(1);

    [Fact]
    public Task PumpkinMoonGivesPumpkinMoonPowerSix() => TestGame.AssertPowerOnOwner<PumpkinMoon, PumpkinMoonPower>(6);

    [Fact]
    public Task LifeFeedingBackGivesLifeFeedingBackPowerOne() => TestGame.AssertPowerOnOwner<LifeFeedingBack, LifeFeedingBackPower>(1);

    [Fact]
    public async Task SqueezeItHitsThreeAndPutsSqueezeOneOnTheTarget()
    {
        TestGame game = await TestGame.Start();

        await game.Play<SqueezeIt>();

        // 999 - 3 = 996.
        Assert.Equal(996, game.Monster.CurrentHp);
        Assert.Equal(1, game.Monster.GetPowerAmount<SqueezePower>());
    }

    [Fact]
    public async Task LifeReShapeHitsFifteenAndRaisesTheMaxHandSizeByOne()
    {
        TestGame game = await TestGame.Start();

        await game.Play<LifeReShape>();

        // 999 - 15 = 984, and one HandLimitPower raises the max hand size from 10 to 11.
        Assert.Equal(984, game.Monster.CurrentHp);
        Assert.Equal(1, game.Player.Creature.GetPowerAmount<HandLimitPower>());
        Assert.Equal(11, MaxHandSizePatch.GetMaxHandSize(game.Player));
    }

    private static async Task<List<int>> Picks(int seed, Func<TestGame, Task> play)
    {
        // A fresh game per seed, with eight MimicLife in exhaust as the pool. Returns the pool
        // indices of the cards that left exhaust, in ascending order.
        TestGame game = await TestGame.Start(seed);
        List<CardModel> pool = await game.AddMany<MimicLife>(8, PileType.Exhaust);
        await play(game);
        return Enumerable.Range(0, pool.Count).Where(i => pool[i].Pile != game.State.ExhaustPile).ToList();
    }

    private static IEnumerable<string> Names(CardPile pile) => TestGame.Names(pile.Cards);


}
