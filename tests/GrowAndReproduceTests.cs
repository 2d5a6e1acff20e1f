/*
 * Checks the grow and reproduce cards. Grow cards replace chosen discard-pile candidates with
 * fresh cards of the last chosen one's type, in the same slots. Reproduce cards pick a draw-pile
 * card and record it, with a copy count, on a NightmarePower on the player. Each test starts a
 * cleared game, seeds piles with TestGame.Add, sometimes swaps game.Pick to stand in for the
 * player's choice, plays a card, then inspects game.Offers, the recorded selector prefs and the
 * piles. The private helpers build candidates in a known order and check the grown or reproduced
 * result against it.
 */
using lifemastermod.Scripts.Cards;
using lifemastermod.Scripts.Power;
using MegaCrit.Sts2.Core.CardSelection;
using MegaCrit.Sts2.Core.Commands;
using MegaCrit.Sts2.Core.Entities.Cards;
using MegaCrit.Sts2.Core.Entities.Players;
using MegaCrit.Sts2.Core.Models;
using MegaCrit.Sts2.Core.Models.Cards;
using MegaCrit.Sts2.Core.Models.Powers;
using Xunit;

namespace lifemastermod.Tests;

public class GrowAndReproduceTests
{
    /// <summary>
    /// Replaces game.Pick so each selection prompt appends its prefs to the returned list and then
    /// takes the first MaxSelect options. The list fills as later plays call Pick, so tests read it
    /// after playing. Calling it discards any Pick set earlier.
    /// </summary>
    private static List<CardSelectorPrefs> RecordPrefs(TestGame game)
    {
        var prefs = new List<CardSelectorPrefs>();
        game.Pick = (options, p) =>
        {
            prefs.Add(p);
            // Taking from the front keeps the picked cards in discard order, which AssertGrown
            // relies on. For example, three candidates with MaxSelect 2 pick the first two, and
            // the second is the template.
            return options.Take(p.MaxSelect);
        };
        return prefs;
    }

    /// <summary>Group/Create cards of different types put in the discard pile.</summary>
    private static async Task<List<CardModel>> Candidates(TestGame game, int count)
    {
        // Five card types in a fixed order. A count above five yields all five, because Take stops
        // at the end of the array.
        Func<PileType, Player?, Task<CardModel>>[] adds =
            [game.Add<MimicLife>, game.Add<Throns>, game.Add<Ending>, game.Add<AbyssFlower>, game.Add<IronWood>];
        var cards = new List<CardModel>();
        // Each add is awaited before the next, so the discard pile holds the cards in array order,
        // matching the returned list.
        foreach (var add in adds.Take(count)) cards.Add(await add(PileType.Discard, null));
        return cards;
    }

    /// <summary>The first picked-1 candidates became new cards of the last picked one's type, in place; the rest stayed.</summary>
    private static void AssertGrown(TestGame game, List<CardModel> before, int picked, CardModel? played = null)
    {
        // A played card passed in is left out, since it can sit in the discard pile beside the
        // candidates. The remaining cards must line up with the candidates index by index.
        var after = game.State.DiscardPile.Cards.Where(c => c != played).ToList();
        Assert.Equal(before.Count, after.Count);
        // The template is the last picked candidate. With picked 2 it is before[1], so before[0]
        // must now be a new card of that type while before[1] onward stay the same objects. picked
        // must be at least 1, or this index throws.
        Type template = before[picked - 1].GetType();
        for (int i = 0; i < before.Count; i++)
        {
            if (i < picked - 1)
            {
                // NotSame shows the slot holds a replacement object, not the original changed in
                // place. IsType and Owner show the replacement has the template's type and belongs
                // to the player.
                Assert.NotSame(before[i], after[i]);
                Assert.IsType(template, after[i]);
                Assert.Same(game.Player, after[i].Owner);
            }
            else
            {
                Assert.Same(before[i], after[i]);
            }
        }
    }

    /// <summary>
    /// Amount is the number of copies reproduced, and SelectedCard is the picked draw-pile card
    /// itself. The null-forgiving GetPower means a missing power fails on dereference rather than
    /// on an assertion.
    /// </summary>
    private static void AssertNightmare(TestGame game, int amount, CardModel selected)
    {
        NightmarePower nightmare = game.Player.Creature.GetPower<NightmarePower>()!;
        Assert.Equal(amount, nightmare.Amount);
        Assert.Same(selected, nightmare.SelectedCard);
    }

    [Fact]
    public async Task PointAdjustRunsTheChosenOption()
    {
        TestGame game = await TestGame.StartCleared();
        CardModel throns = await game.Add<Throns>(PileType.Draw);
        List<CardModel> before = await Candidates(game, 3);
        // The Pick lambda below captures choice, so reassigning it later changes what the next
        // PointAdjust play selects.
        Type choice = typeof(PointAdjustG);
        // The first prompt of a PointAdjust play offers both modes, and this lambda picks the one
        // whose type equals choice. Any other prompt, such as the grow or reproduce selection that
        // follows, takes the first MaxSelect options.
        game.Pick = (options, prefs) => options.Any(c => c is PointAdjustR)
            ? options.Where(c => c.GetType() == choice)
            : options.Take(prefs.MaxSelect);

        CardModel played = await game.Play<PointAdjust>();

        // The mode prompt lists PointAdjustR before PointAdjustG.
        Assert.Equal([typeof(PointAdjustR), typeof(PointAdjustG)], game.Offers[0].Select(c => c.GetType()));
        // Choosing G grows two of the three candidates. The played PointAdjust is excluded because
        // it can share the discard pile with them.
        AssertGrown(game, before, 2, played);
        Assert.False(game.Player.Creature.HasPower<NightmarePower>());

        choice = typeof(PointAdjustR);
        // A second PointAdjust is added and played at the monster, with choice now set to R.
        await game.Play(await game.Add<PointAdjust>(), game.Monster);

        // Four prompts in all: mode and grow from the first play, then mode and reproduce from the
        // second.
        Assert.Equal(4, game.Offers.Count);
        // Throns was the only card put in the draw pile, so R reproduces it twice.
        AssertNightmare(game, 2, throns);
    }

    [Fact]
    public async Task PointAdjustRReproducesTwo()
    {
        TestGame game = await TestGame.StartCleared();
        CardModel throns = await game.Add<Throns>(PileType.Draw);

        await game.Play<PointAdjustR>();

        AssertNightmare(game, 2, throns);
    }

    [Fact]
    public async Task PointAdjustGGrowsTwo()
    {
        TestGame game = await TestGame.StartCleared();
        List<CardModel> before = await Candidates(game, 3);
        var prefs = RecordPrefs(game);

        await game.Play<PointAdjustG>();

        // Exactly one prompt is raised, capped at two picks. With three candidates, MimicLife
        // becomes a Throns and Throns stays.
        Assert.Equal(2, Assert.Single(prefs).MaxSelect);
        AssertGrown(game, before, 2);
    }

    [Fact]
    public async Task ChildBirthWeakensItsOwnerAndGrowsFour()
    {
        TestGame game = await TestGame.StartCleared();
        List<CardModel> before = await Candidates(game, 5);
        var prefs = RecordPrefs(game);

        CardModel played = await game.Play<ChildBirth>();

        // The Weak lands on ChildBirth's owner, not on the monster.
        Assert.Equal(2, game.Player.Creature.GetPowerAmount<WeakPower>());
        Assert.Equal(4, Assert.Single(prefs).MaxSelect);
        // With five candidates and four picks the template is AbyssFlower, so MimicLife, Throns
        // and Ending each become a new AbyssFlower while AbyssFlower and IronWood stay.
        AssertGrown(game, before, 4, played);
    }

    [Fact]
    public async Task ClearDrinkDealsTwentySixAndGrowsNinetyNine()
    {
        TestGame game = await TestGame.StartCleared();
        List<CardModel> before = await Candidates(game, 5);
        var prefs = RecordPrefs(game);

        await game.Play<ClearDrink>();

        // The monster starts at 999 HP, so 26 damage leaves 973.
        Assert.Equal(973, game.Monster.CurrentHp);
        // A cap of 99 exceeds the five candidates, so all five are picked. The first four become
        // IronWood, the last candidate.
        Assert.Equal(99, Assert.Single(prefs).MaxSelect);
        AssertGrown(game, before, 5);
    }

    [Fact]
    public async Task LifeDrawDebuffsTheTargetAndGrowsThree()
    {
        TestGame game = await TestGame.StartCleared();
        List<CardModel> before = await Candidates(game, 4);
        var prefs = RecordPrefs(game);

        CardModel played = await game.Play<LifeDraw>();

        Assert.Equal(1, game.Monster.GetPowerAmount<VulnerablePower>());
        Assert.Equal(1, game.Monster.GetPowerAmount<WeakPower>());
        // Three picks out of four candidates make Ending the template, so MimicLife and Throns
        // become Endings.
        Assert.Equal(3, Assert.Single(prefs).MaxSelect);
        AssertGrown(game, before, 3, played);
    }

    [Fact]
    public async Task SeaLoveBlocksThreeTimesWeakensAndGrowsThree()
    {
        TestGame game = await TestGame.StartCleared();
        List<CardModel> before = await Candidates(game, 4);
        var prefs = RecordPrefs(game);

        CardModel played = await game.Play<SeaLove>();

        // Nine block from three gains is 3 per gain.
        Assert.Equal(9, game.Player.Creature.Block);
        Assert.Equal(2, game.Monster.GetPowerAmount<WeakPower>());
        Assert.Equal(3, Assert.Single(prefs).MaxSelect);
        AssertGrown(game, before, 3, played);
    }

    [Fact]
    public async Task InspirationMushroomGrowsThreeAndGivesRest()
    {
        TestGame game = await TestGame.StartCleared();
        List<CardModel> before = await Candidates(game, 4);
        var prefs = RecordPrefs(game);

        CardModel played = await game.Play<InspirationMushroom>();

        Assert.Equal(3, Assert.Single(prefs).MaxSelect);
        AssertGrown(game, before, 3, played);
        Assert.Equal(1, game.Player.Creature.GetPowerAmount<RestPower>());
    }

    [Fact]
    public Task AllGrowGivesAllGrowPower() => TestGame.AssertPowerOnOwner<AllGrow, AllGrowPower>(1);

    [Fact]
    public async Task LoveStrikeDealsSixAndReproducesTwo()
    {
        TestGame game = await TestGame.StartCleared();
        CardModel throns = await game.Add<Throns>(PileType.Draw);

        await game.Play<LoveStrike>();

        // 999 - 6 = 993.
        Assert.Equal(993, game.Monster.CurrentHp);
        AssertNightmare(game, 2, throns);
    }

    [Fact]
    public async Task SkyLoveHitsThreeTimesMakesVulnerableAndReproducesTwo()
    {
        TestGame game = await TestGame.StartCleared();
        CardModel throns = await game.Add<Throns>(PileType.Draw);

        await game.Play<SkyLove>();

        // 999 - 990 = 9 damage, which over three hits is 3 each.
        Assert.Equal(990, game.Monster.CurrentHp);
        Assert.Equal(2, game.Monster.GetPowerAmount<VulnerablePower>());
        AssertNightmare(game, 2, throns);
    }

    [Fact]
    public async Task ProsperousCrownReproducesOneThenGivesItsPower()
    {
        TestGame game = await TestGame.StartCleared();
        CardModel throns = await game.Add<Throns>(PileType.Draw);

        await game.Play<ProsperousCrown>();

        AssertNightmare(game, 1, throns);
        Assert.Equal(1, game.Player.Creature.GetPowerAmount<ProsperousCrownPower>());
        // The reproduce runs before ProsperousCrownPower is on the player, so it still feeds
        // NightmarePower and the hand stays empty.
        Assert.Empty(game.State.Hand.Cards);
    }

    [Fact]
    public Task MicFateGivesMicFatePower() => TestGame.AssertPowerOnOwner<MicFate, MicFatePower>(1);

    [Fact]
    public Task LifeSymphonyGivesTwoLifeSymphonyPower() => TestGame.AssertPowerOnOwner<LifeSymphony, LifeSymphonyPower>(2);

    [Fact]
    public async Task GrowNeedsTwoGroupOrCreateCandidates()
    {
        TestGame game = await TestGame.StartCleared();
        // MimicLife is the only Group/Create candidate here. Strike and Defend do not qualify, so
        // there is a single candidate.
        List<CardModel> before = await Candidates(game, 1);
        before.Add(await game.Add<Strike>(PileType.Discard));
        before.Add(await game.Add<Defend>(PileType.Discard));

        await game.Play<PointAdjustG>();

        // One candidate is below the two grow needs, so no prompt is raised and the discard pile
        // keeps the same cards in the same order, without the played PointAdjustG.
        Assert.Empty(game.Offers);
        Assert.Equal(before, game.State.DiscardPile.Cards);

        before.Add(await game.Add<Ending>(PileType.Discard));
        await game.Play<PointAdjustG>();

        // Ending at index 3 makes two candidates. The offer skips Strike and Defend, MimicLife
        // becomes an Ending, and the template keeps its slot.
        Assert.Equal([before[0], before[3]], Assert.Single(game.Offers));
        Assert.IsType<Ending>(game.State.DiscardPile.Cards[0]);
        Assert.Same(before[3], game.State.DiscardPile.Cards[3]);
    }

    [Fact]
    public async Task GrowNeverOffersPoisonElf()
    {
        TestGame game = await TestGame.StartCleared();
        CardModel elf = await game.Add<PoisonElf>(PileType.Discard);
        CardModel throns = await game.Add<Throns>(PileType.Discard);

        // PoisonElf is never a candidate, which leaves only Throns, too few to grow.
        await game.Play<PointAdjustG>();

        Assert.Empty(game.Offers);

        // With AllGrowPower, Strike becomes a candidate too, yet PoisonElf is still not offered
        // and stays in its slot.
        await PowerCmd.Apply<AllGrowPower>(game.Context, game.Player.Creature, 1, game.Player.Creature, null);
        CardModel strike = await game.Add<Strike>(PileType.Discard);
        await game.Play<PointAdjustG>();

        Assert.Equal([throns, strike], Assert.Single(game.Offers));
        Assert.Same(elf, game.State.DiscardPile.Cards[0]);
    }

    [Fact]
    public async Task AllGrowPowerOffersEveryDiscardedCard()
    {
        TestGame game = await TestGame.StartCleared();
        CardModel strike = await game.Add<Strike>(PileType.Discard);
        CardModel defend = await game.Add<Defend>(PileType.Discard);
        CardModel dazed = await game.Add<Dazed>(PileType.Discard);

        await game.Play<PointAdjustG>();

        // Without AllGrowPower none of these three cards qualifies, so nothing is offered.
        Assert.Empty(game.Offers);

        await PowerCmd.Apply<AllGrowPower>(game.Context, game.Player.Creature, 1, game.Player.Creature, null);
        // Strike and Dazed are picked, so Dazed is the last pick.
        game.Pick = (options, prefs) => [strike, dazed];
        await game.Play<PointAdjustG>();

        Assert.Equal([strike, defend, dazed], Assert.Single(game.Offers));
        var discard = game.State.DiscardPile.Cards;
        // With Dazed as the last pick, Strike is replaced by a MimicLife rather than a Dazed.
        // Defend and Dazed stay as they were.
        Assert.IsType<MimicLife>(discard[0]);
        Assert.Same(defend, discard[1]);
        Assert.Same(dazed, discard[2]);
    }

    [Fact]
    public async Task GrowCopiesTakeTheTemplatesUpgradeOnly()
    {
        TestGame game = await TestGame.StartCleared();
        CardModel source = await game.Add<Throns>(PileType.Discard);
        // The upgraded Throns is the replaced card, not the template, so its upgrade is not
        // carried over.
        CardCmd.Upgrade(source);
        await game.Add<Ending>(PileType.Discard);

        await game.Play<PointAdjustG>();

        CardModel copy = game.State.DiscardPile.Cards[0];
        Assert.IsType<Ending>(copy);
        Assert.False(copy.IsUpgraded);

        // Clearing the piles puts the next Throns back at index 0.
        await game.ClearPiles();
        await game.Add<Throns>(PileType.Discard);
        // This time the template Ending is upgraded, and the new card comes out upgraded.
        CardCmd.Upgrade(await game.Add<Ending>(PileType.Discard));

        await game.Play<PointAdjustG>();

        copy = game.State.DiscardPile.Cards[0];
        Assert.IsType<Ending>(copy);
        Assert.True(copy.IsUpgraded);
    }

    [Fact]
    public async Task ReActionWithNothingToPickDoesNothing()
    {
        TestGame game = await TestGame.StartCleared();
        await game.Add<Strike>(PileType.Draw);
        await game.Add<Defend>(PileType.Draw);

        // Strike and Defend in the draw pile are not reproduce targets, so there is no prompt and
        // no NightmarePower.
        await game.Play<LoveStrike>();

        Assert.Empty(game.Offers);
        Assert.False(game.Player.Creature.HasPower<NightmarePower>());

        CardModel throns = await game.Add<Throns>(PileType.Draw);
        var prefs = RecordPrefs(game);
        await game.Play<LoveStrike>();

        Assert.Equal([throns], Assert.Single(game.Offers));
        // The reproduce prompt demands exactly one pick.
        Assert.Equal((1, 1), (prefs[0].MinSelect, prefs[0].MaxSelect));
        AssertNightmare(game, 2, throns);
    }

    [Fact]
    public async Task MicFatePowerOffersEveryDrawPileCard()
    {
        TestGame game = await TestGame.StartCleared();
        CardModel strike = await game.Add<Strike>(PileType.Draw);
        CardModel throns = await game.Add<Throns>(PileType.Draw);
        // MicFatePower opens the reproduce offer to every draw-pile card in pile order. Strike,
        // offered first, is the one reproduced.
        await PowerCmd.Apply<MicFatePower>(game.Context, game.Player.Creature, 1, game.Player.Creature, null);

        await game.Play<PointAdjustR>();

        Assert.Equal([strike, throns], Assert.Single(game.Offers));
        AssertNightmare(game, 2, strike);
    }

    [Fact]
    public async Task ProsperousCrownPowerPutsClonesInHandInsteadOfNightmare()
    {
        TestGame game = await TestGame.StartCleared();
        CardModel throns = await game.Add<Throns>(PileType.Draw);
        CardCmd.Upgrade(throns);

        await game.Play<LoveStrike>();

        AssertNightmare(game, 2, throns);
        Assert.Empty(game.State.Hand.Cards);

        await PowerCmd.Apply<ProsperousCrownPower>(game.Context, game.Player.Creature, 1, game.Player.Creature, null);
        // With ProsperousCrownPower on the player, the two copies go to hand instead.
        await game.Play<LoveStrike>();

        var hand = game.State.Hand.Cards;
        Assert.Equal(2, hand.Count);
        // Both hand cards are new upgraded Throns, so clones keep the source's upgrade. The
        // original stays the draw pile's only card, and NightmarePower still shows 2 from the
        // first LoveStrike.
        Assert.All(hand, c => Assert.True(c is Throns && c != throns && c.IsUpgraded));
        Assert.Same(throns, Assert.Single(game.State.DrawPile.Cards));
        AssertNightmare(game, 2, throns);
    }
}
