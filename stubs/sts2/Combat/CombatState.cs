// Stand-in of the host game: a combat's creatures and round, its history, and the rooms.
using MegaCrit.Sts2.Core.Combat.History;
using MegaCrit.Sts2.Core.Combat.History.Entries;
using MegaCrit.Sts2.Core.Entities.Cards;
using MegaCrit.Sts2.Core.Entities.Creatures;
using MegaCrit.Sts2.Core.Entities.Players;
using MegaCrit.Sts2.Core.Models;

namespace MegaCrit.Sts2.Core.Combat
{
    public enum CombatSide { Player, Enemy }

    public interface ICombatState
    {
        int RoundNumber { get; }

        T CreateCard<T>(Player owner) where T : CardModel;
    }

    public class CombatState : ICombatState, ICardScope
    {
        internal CombatState(IReadOnlyList<Player> players, IReadOnlyList<Creature> enemies)
        {
            Players = players;
            Enemies = enemies;
        }

        public IReadOnlyList<Player> Players { get; }

        public IReadOnlyList<Creature> Enemies { get; }

        public IEnumerable<Creature> Creatures => Players.Select(p => p.Creature).Concat(Enemies);

        public int RoundNumber { get; internal set; }

        public bool IsOver { get; private set; }

        public IReadOnlyList<Creature> HittableEnemies => Enemies.Where(e => e.IsAlive).ToList();

        /// <summary>The other creatures on the same side.</summary>
        public IEnumerable<Creature> GetTeammatesOf(Creature creature) =>
            Creatures.Where(c => c != creature && c.Side == creature.Side);

        /// <summary>A new combat card of a canonical card, owned by the player and in no pile yet.</summary>
        public CardModel CreateCard(CardModel canonical, Player owner)
        {
            CardModel card = canonical.ToMutable();
            card.Owner = owner;
            card.CombatState = this;
            return card;
        }

        public T CreateCard<T>(Player owner) where T : CardModel => (T)CreateCard(ModelDb.Card<T>(), owner);

        /// <summary>The combat ends when every enemy or every player is dead.</summary>
        internal void CheckOver()
        {
            if (Enemies.All(e => !e.IsAlive) || Players.All(p => !p.Creature.IsAlive)) IsOver = true;
        }
    }
}

namespace MegaCrit.Sts2.Core.Combat.History
{
    public class CombatHistory
    {
        public List<CardPlayStartedEntry> CardPlaysStarted { get; } = new();
    }
}

namespace MegaCrit.Sts2.Core.Combat.History.Entries
{
    /// <summary>A card play that started, with the round it started in.</summary>
    public class CardPlayStartedEntry
    {
        public CardPlayStartedEntry(CardPlay cardPlay, CombatState combatState)
        {
            CardPlay = cardPlay;
            CombatState = combatState;
            RoundNumber = combatState.RoundNumber;
        }

        public CardPlay CardPlay { get; }

        public CombatState CombatState { get; }

        public int RoundNumber { get; }

        public bool HappenedThisTurn(ICombatState? combatState) =>
            combatState == CombatState && combatState.RoundNumber == RoundNumber;
    }
}

namespace MegaCrit.Sts2.Core.Rooms
{
    using MegaCrit.Sts2.Core.Combat;

    public abstract class AbstractRoom
    {
    }

    public class CombatRoom : AbstractRoom
    {
        public CombatRoom(CombatState combatState) => CombatState = combatState;

        public CombatState CombatState { get; }
    }
}
