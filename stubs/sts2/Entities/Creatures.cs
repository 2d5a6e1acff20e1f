// Stand-in of the host game: creatures, players and a player's combat piles.
using MegaCrit.Sts2.Core.Combat;
using MegaCrit.Sts2.Core.Entities.Cards;
using MegaCrit.Sts2.Core.Entities.Powers;
using MegaCrit.Sts2.Core.Models;
using MegaCrit.Sts2.Core.Runs;
using MegaCrit.Sts2.Core.Saves;
using MegaCrit.Sts2.Core.ValueProps;

namespace MegaCrit.Sts2.Core.Entities.Creatures
{
    using MegaCrit.Sts2.Core.Entities.Players;

    /// <summary>What one hit did to one creature.</summary>
    public record DamageResult(Creature Target, int BlockedDamage, int HpLost, int OverkillDamage)
    {
        /// <summary>Damage taken by block and HP together.</summary>
        public int TotalDamage => BlockedDamage + HpLost;
    }

    public class Creature
    {
        private readonly List<PowerModel> _powers = new();

        /// <summary>A monster with the given HP.</summary>
        public Creature(string name, int maxHp)
        {
            Name = name;
            MaxHp = CurrentHp = maxHp;
            Side = CombatSide.Enemy;
        }

        internal Creature(Player player, int maxHp) : this(player.Character.Id.Entry, maxHp)
        {
            Player = player;
            Side = CombatSide.Player;
        }

        public string Name { get; }

        public Player? Player { get; }

        public bool IsPlayer => Player != null;

        public CombatSide Side { get; }

        public int MaxHp { get; }

        public int CurrentHp { get; internal set; }

        public int Block { get; internal set; }

        public bool IsAlive => CurrentHp > 0;

        public CombatState? CombatState { get; internal set; }

        public IReadOnlyList<PowerModel> Powers => _powers;

        public bool HasPower<T>() where T : PowerModel => _powers.Any(p => p is T);

        public int GetPowerAmount<T>() where T : PowerModel => _powers.OfType<T>().Sum(p => p.Amount);

        public T? GetPower<T>() where T : PowerModel => _powers.OfType<T>().FirstOrDefault();

        internal void AddPower(PowerModel power) => _powers.Add(power);

        internal void RemovePower(PowerModel power) => _powers.Remove(power);

        internal void ClearPowers() => _powers.Clear();

        /// <summary>Block takes the damage first unless it is unblockable; HP never drops below 0.</summary>
        internal DamageResult TakeDamage(decimal amount, ValueProp props)
        {
            int damage = Math.Max(0, (int)amount);
            int blocked = props.HasFlag(ValueProp.Unblockable) ? 0 : Math.Min(Block, damage);
            Block -= blocked;
            int rest = damage - blocked;
            int hpLost = Math.Min(CurrentHp, rest);
            CurrentHp -= hpLost;
            CombatState?.CheckOver();
            return new DamageResult(this, blocked, hpLost, rest - hpLost);
        }
    }
}

namespace MegaCrit.Sts2.Core.Entities.Players
{
    using MegaCrit.Sts2.Core.Entities.Creatures;

    public class Player
    {
        public Player(CharacterModel character, RunState runState, ulong netId)
        {
            Character = character;
            RunState = runState;
            NetId = netId;
            Creature = new Creature(this, character.StartingHp);
        }

        public CharacterModel Character { get; }

        public RunState RunState { get; }

        public ulong NetId { get; }

        public Creature Creature { get; }

        /// <summary>The run's deck, apart from any combat pile.</summary>
        public CardPile Deck { get; } = new(PileType.Deck);

        public List<RelicModel> Relics { get; } = new();

        /// <summary>Gives the player a relic: a copy of the canonical one, owned by the player.</summary>
        public RelicModel ObtainRelic(RelicModel canonical)
        {
            RelicModel relic = canonical.ToMutable();
            relic.Owner = this;
            Relics.Add(relic);
            return relic;
        }

        public List<PotionModel> Potions { get; } = new();

        public int MaxPotionSlots { get; } = 3;

        public UnlockState UnlockState { get; } = new();

        /// <summary>The player's piles and energy while a combat is on; null otherwise.</summary>
        public PlayerCombatState? PlayerCombatState { get; internal set; }
    }

    public class PlayerCombatState
    {
        /// <summary>The most cards a hand holds; a mod library may widen it.</summary>
        public static Func<Player, int> MaxHandSize { get; set; } = _ => 10;

        internal PlayerCombatState(CombatState combatState) => CombatState = combatState;

        public CombatState CombatState { get; }

        public CardPile DrawPile { get; } = new(PileType.Draw);

        public CardPile Hand { get; } = new(PileType.Hand);

        public CardPile DiscardPile { get; } = new(PileType.Discard);

        public CardPile ExhaustPile { get; } = new(PileType.Exhaust);

        /// <summary>Where a card waits while it is being played.</summary>
        public CardPile PlayPile { get; } = new(PileType.Play);

        public IEnumerable<CardModel> AllCards =>
            DrawPile.Cards.Concat(Hand.Cards).Concat(DiscardPile.Cards).Concat(ExhaustPile.Cards).Concat(PlayPile.Cards);

        public int TurnNumber { get; internal set; }

        public int Energy { get; internal set; }
    }
}
