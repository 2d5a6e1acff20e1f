// Drives the mod as the host game does: the mod loaded through its [ModInitializer], a run started with
// LMCharacter, a combat entered against a stand-in monster, cards put in piles and played through the play flow.
using lifemastermod.Scripts;
using lifemastermod.Scripts.Characters;
using MegaCrit.Sts2.Core.CardSelection;
using MegaCrit.Sts2.Core.Combat;
using MegaCrit.Sts2.Core.Commands;
using MegaCrit.Sts2.Core.Entities.Cards;
using MegaCrit.Sts2.Core.Entities.Creatures;
using MegaCrit.Sts2.Core.Entities.Players;
using MegaCrit.Sts2.Core.GameActions.Multiplayer;
using MegaCrit.Sts2.Core.Modding;
using MegaCrit.Sts2.Core.Models;
using MegaCrit.Sts2.Core.Runs;
using Xunit;

[assembly: CollectionBehavior(DisableTestParallelization = true)]

namespace lifemastermod.Tests;

public sealed class TestGame
{
    private TestGame(RunState run, IReadOnlyList<Creature> monsters)
    {
        Run = run;
        Monsters = monsters;
    }

    public RunState Run { get; }

    public Player Player => Run.Players[0];

    public IReadOnlyList<Creature> Monsters { get; }

    public Creature Monster => Monsters[0];

    public PlayerCombatState State => Player.PlayerCombatState!;

    public CombatState Combat => State.CombatState;

    /// <summary>A choice context for the first player, as the game gives hooks.</summary>
    public HookPlayerChoiceContext Context => new(Player, Player.NetId, GameActionType.Combat);

    /// <summary>The options each choice offered, in order.</summary>
    public List<IReadOnlyList<CardModel>> Offers { get; } = new();

    /// <summary>How choices are answered; by default as many offered cards as allowed, in order.</summary>
    public Func<IReadOnlyList<CardModel>, CardSelectorPrefs, IEnumerable<CardModel>> Pick { get; set; } =
        (options, prefs) => options.Take(prefs.MaxSelect);

    public static void LoadMod() => ModManager.LoadMod(typeof(Entry).Assembly);

    /// <summary>
    /// A run with LMCharacter (and more players when asked), the given cards added to the first player's deck,
    /// in a combat against one monster or more.
    /// </summary>
    public static async Task<TestGame> Start(int seed = 1, int monsterHp = 999, int players = 1, int monsters = 1,
        IEnumerable<CardModel>? deck = null)
    {
        LoadMod();
        var characters = Enumerable.Range(0, players).Select(_ => (CharacterModel)ModelDb.Character<LMCharacter>());
        RunState run = RunManager.Instance.StartRun(characters, seed);
        foreach (CardModel canonical in deck ?? [])
            await CardPileCmd.Add(run.CreateCard(canonical, run.Players[0]), PileType.Deck);
        var game = new TestGame(run, Enumerable.Range(0, monsters).Select(i => new Creature($"Dummy{i}", monsterHp)).ToList());
        CardSelectCmd.Selector = (options, prefs) =>
        {
            game.Offers.Add(options);
            return game.Pick(options, prefs);
        };
        await CombatManager.Instance.StartCombat(run, game.Monsters);
        return game;
    }

    /// <summary>A started combat whose hand, draw and discard piles are empty.</summary>
    public static async Task<TestGame> StartCleared()
    {
        TestGame game = await Start();
        await game.ClearPiles();
        return game;
    }

    /// <summary>Empties hand, draw and discard into the exhaust pile, so a test starts from known piles.</summary>
    public async Task ClearPiles()
    {
        foreach (CardModel card in State.Hand.Cards.Concat(State.DrawPile.Cards).Concat(State.DiscardPile.Cards).ToList())
            await CardPileCmd.Add(card, PileType.Exhaust);
    }

    /// <summary>A new combat card of type T put into a pile as the game adds generated cards.</summary>
    public async Task<CardModel> Add<T>(PileType pile = PileType.Hand, Player? owner = null) where T : CardModel
    {
        owner ??= Player;
        CardModel card = Combat.CreateCard<T>(owner);
        await CardPileCmd.AddGeneratedCardToCombat(card, pile, owner);
        return card;
    }

    public async Task<List<CardModel>> AddMany<T>(int count, PileType pile) where T : CardModel
    {
        var cards = new List<CardModel>();
        for (int i = 0; i < count; i++) cards.Add(await Add<T>(pile));
        return cards;
    }

    /// <summary>Plays a card from the hand through the play flow, with energy enough for it.</summary>
    public async Task Play(CardModel card, Creature? target = null)
    {
        await PlayerCmd.GainEnergy(10, card.Owner!);
        Assert.True(await CombatManager.Instance.PlayCard(card, target), $"{card.Id.Entry} could not be played");
    }

    /// <summary>Puts a card of type T in hand and plays it at the monster.</summary>
    public async Task<CardModel> Play<T>() where T : CardModel
    {
        CardModel card = await Add<T>();
        await Play(card, Monster);
        return card;
    }

    /// <summary>Plays a TCard and checks it gave its owner amount of TPower.</summary>
    public static async Task AssertPowerOnOwner<TCard, TPower>(int amount) where TCard : CardModel where TPower : PowerModel
    {
        TestGame game = await StartCleared();

        await game.Play<TCard>();

        Assert.Equal(amount, game.Player.Creature.GetPowerAmount<TPower>());
    }

    public static IEnumerable<string> Names(IEnumerable<CardModel> cards) => cards.Select(c => c.Id.Entry);

    public static int Count<T>(IEnumerable<CardModel> cards) => cards.Count(c => c is T);
}
