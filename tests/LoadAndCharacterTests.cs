/*
 * Checks loading the mod and starting a run as its character: Harmony patches and config defaults,
 * starting HP, deck and relic, which cards each pool lists, and the base damage and block of
 * Strike and Defend.
 */
using BaseLib.Config;
using HarmonyLib;
using lifemastermod.Scripts.Cards;
using lifemastermod.Scripts.Characters;
using lifemastermod.Scripts.PatchesNModels;
using lifemastermod.Scripts.Relics;
using MegaCrit.Sts2.Core.Entities.Cards;
using MegaCrit.Sts2.Core.Models;
using MegaCrit.Sts2.Core.Models.Cards;
using Xunit;

namespace lifemastermod.Tests;

public class LoadAndCharacterTests
{
    [Fact]
    public void LoadingTheModAppliesItsPatchesAndRegistersItsConfig()
    {
        TestGame.LoadMod();

        Assert.True(Harmony.HasAnyPatches("lifemastermod"));
        SimpleModConfig config = ModConfigRegistry.Get("lifemastermod")!;
        // Test1 and Test3 are expected to default to true and Test2 to false.
        Assert.Equal(true, config.GetSetting("Test1"));
        Assert.Equal(false, config.GetSetting("Test2"));
        Assert.Equal(true, config.GetSetting("Test3"));
    }

    [Fact]
    public async Task ANewRunGivesTheCharactersHpDeckAndRelic()
    {
        TestGame game = await TestGame.Start();

        Assert.Equal(69, game.Player.Creature.MaxHp);
        var deck = game.Player.Deck.Cards;
        // Eleven cards: 4 Strike, 4 Defend and one each of NeverEndMiracle, MimicLife and
        // PointAdjust, so the deck holds nothing else.
        Assert.Equal(11, deck.Count);
        Assert.Equal(4, TestGame.Count<Strike>(deck));
        Assert.Equal(4, TestGame.Count<Defend>(deck));
        Assert.Equal(1, TestGame.Count<NeverEndMiracle>(deck));
        Assert.Equal(1, TestGame.Count<MimicLife>(deck));
        Assert.Equal(1, TestGame.Count<PointAdjust>(deck));
        Assert.IsType<LifeMark>(Assert.Single(game.Player.Relics));
    }

    [Fact]
    public void PoolsListTheCardsMarkedForThem()
    {
        TestGame.LoadMod();

        var lmCards = ModelDb.CardPool<LMCardPool>().AllCards.ToList();
        Assert.Contains(lmCards, c => c is Strike);
        Assert.Contains(lmCards, c => c is Defend);
        // TimeCocoon, TimeDragon and Turtle stay out of the character pool and are listed in other
        // pools instead.
        Assert.DoesNotContain(lmCards, c => c is TimeCocoon or TimeDragon or Turtle);
        Assert.Contains(ModelDb.CardPool<ColorlessCardPool>().AllCards, c => c is TimeCocoon);
        // Order sorts the Id entries, so the check does not depend on pool order.
        Assert.Equal(["TimeDragon", "VoidSeed"], ModelDb.CardPool<TimestreamcCardPool>().AllCards.Select(c => c.Id.Entry).Order());
        Assert.Equal(["Turtle", "UnknownBurn"], ModelDb.CardPool<ImpossibleCardPool>().AllCards.Select(c => c.Id.Entry).Order());
        Assert.Contains(ModelDb.RelicPool<LMRelicPool>().AllRelics, r => r is LifeMark);
    }

    [Fact]
    public async Task StrikeDealsSixToItsTargetAndNeedsOne()
    {
        TestGame game = await TestGame.Start();

        await game.Play<Strike>();
        // 999 - 6 = 993.
        Assert.Equal(993, game.Monster.CurrentHp);

        CardModel strike = await game.Add<Strike>();
        // Played without a target, Strike throws ArgumentNullException.
        await Assert.ThrowsAsync<ArgumentNullException>(() => game.Play(strike));
    }

    [Fact]
    public async Task DefendGivesFiveBlock()
    {
        TestGame game = await TestGame.Start();

        await game.Play<Defend>();

        Assert.Equal(5, game.Player.Creature.Block);
    }
}
