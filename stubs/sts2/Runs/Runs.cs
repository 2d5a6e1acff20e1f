// Stand-in of the host game: a run, the run manager, the local player, and player choice contexts.
using MegaCrit.Sts2.Core.Context;
using MegaCrit.Sts2.Core.Entities.Cards;
using MegaCrit.Sts2.Core.Entities.Players;
using MegaCrit.Sts2.Core.Models;
using MegaCrit.Sts2.Core.Random;

namespace MegaCrit.Sts2.Core.Runs
{
    public class RunState : ICardScope
    {
        private readonly List<Player> _players = new();

        internal RunState(int seed) => Rng = new RunRngSet(seed);

        public IReadOnlyList<Player> Players => _players;

        public RunRngSet Rng { get; }

        /// <summary>Which multiplayer-constrained cards this run allows.</summary>
        public CardMultiplayerConstraint CardMultiplayerConstraint =>
            _players.Count > 1 ? CardMultiplayerConstraint.MultiplayerOnly : CardMultiplayerConstraint.SingleplayerOnly;

        public bool IsOver { get; internal set; }

        /// <summary>A new deck card of a canonical card, owned by the player and in no pile yet.</summary>
        public CardModel CreateCard(CardModel canonical, Player owner)
        {
            CardModel card = canonical.ToMutable();
            card.Owner = owner;
            return card;
        }

        internal void AddPlayer(Player player) => _players.Add(player);
    }

    /// <summary>Tracks which players are ready to change act.</summary>
    public class ActChangeSynchronizer
    {
        public HashSet<ulong> ReadyPlayers { get; } = new();

        public void SetLocalPlayerReady() => ReadyPlayers.Add(LocalContext.NetId);
    }

    public class RunManager
    {
        public static RunManager Instance { get; } = new();

        public ActChangeSynchronizer ActChangeSynchronizer { get; private set; } = new();

        /// <summary>Starts a run with one player per character; the first is the local player.</summary>
        public RunState StartRun(IEnumerable<CharacterModel> characters, int seed)
        {
            var run = new RunState(seed);
            ulong netId = 1;
            foreach (CharacterModel character in characters)
            {
                var player = new Player(character, run, netId++);
                foreach (CardModel canonical in character.StartingDeck)
                {
                    player.Deck.Insert(run.CreateCard(canonical, player), CardPilePosition.Bottom, run.Rng.Shuffle);
                }
                foreach (RelicModel canonical in character.StartingRelics) player.ObtainRelic(canonical);
                run.AddPlayer(player);
            }
            LocalContext.NetId = run.Players[0].NetId;
            ActChangeSynchronizer = new ActChangeSynchronizer();
            return run;
        }
    }
}

namespace MegaCrit.Sts2.Core.Context
{
    public static class LocalContext
    {
        /// <summary>The net id of the player on this machine.</summary>
        public static ulong NetId { get; set; } = 1;

        public static bool IsMe(Player? player) => player != null && player.NetId == NetId;
    }
}

namespace MegaCrit.Sts2.Core.GameActions.Multiplayer
{
    public enum GameActionType { Combat, CombatPlayPhase, CombatPlayPhaseOnly }

    /// <summary>The context in which a player may be asked to choose.</summary>
    public abstract class PlayerChoiceContext
    {
        internal virtual void BeforeChoice()
        {
        }
    }

    /// <summary>The context of an action a hook or a play starts for a player.</summary>
    public class HookPlayerChoiceContext : PlayerChoiceContext
    {
        public HookPlayerChoiceContext(Player player, ulong netId, GameActionType actionType)
        {
        }
    }

    /// <summary>A context in which no choice may be asked.</summary>
    public class ThrowingPlayerChoiceContext : PlayerChoiceContext
    {
        internal override void BeforeChoice() =>
            throw new InvalidOperationException("a choice was asked where none can be made");
    }
}
