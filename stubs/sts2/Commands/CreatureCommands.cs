// Stand-in of the host game: damage, block, powers, energy, potions, and the screen-only commands.
using Godot;
using MegaCrit.Sts2.Core.Combat;
using MegaCrit.Sts2.Core.Entities.Cards;
using MegaCrit.Sts2.Core.Entities.Creatures;
using MegaCrit.Sts2.Core.Entities.Players;
using MegaCrit.Sts2.Core.Entities.Powers;
using MegaCrit.Sts2.Core.GameActions.Multiplayer;
using MegaCrit.Sts2.Core.Hooks;
using MegaCrit.Sts2.Core.Localization.DynamicVars;
using MegaCrit.Sts2.Core.Models;
using MegaCrit.Sts2.Core.ValueProps;

namespace MegaCrit.Sts2.Core.Commands;

public static class DamageCmd
{
    public static AttackCommand Attack(decimal damage) => new(damage);
}

/// <summary>An attack: each hit strikes each target, and every hit's results are kept.</summary>
public class AttackCommand
{
    private readonly decimal _damage;
    private readonly List<List<DamageResult>> _results = new();
    private int _hitCount = 1;
    private CardModel? _card;
    private Creature? _target;
    private CombatState? _allOpponentsOf;
    private CombatState? _randomOpponentOf;

    internal AttackCommand(decimal damage) => _damage = damage;

    public IReadOnlyList<IReadOnlyList<DamageResult>> Results => _results;

    public AttackCommand FromCard(CardModel card)
    {
        _card = card;
        return this;
    }

    public AttackCommand Targeting(Creature target)
    {
        _target = target;
        return this;
    }

    public AttackCommand TargetingAllOpponents(CombatState? combatState)
    {
        _allOpponentsOf = combatState;
        return this;
    }

    public AttackCommand TargetingRandomOpponents(CombatState? combatState)
    {
        _randomOpponentOf = combatState;
        return this;
    }

    public AttackCommand WithHitCount(int hitCount)
    {
        _hitCount = hitCount;
        return this;
    }

    /// <summary>Picks the effect and sound of each hit; nothing is shown or played here.</summary>
    public AttackCommand WithHitFx(string vfx, string? sfx = null, string? tmpSfx = null) => this;

    public Task<AttackCommand> Execute(PlayerChoiceContext choiceContext)
    {
        // Each hit passes the stored amount straight to TakeDamage, with no listener asked to
        // change it first. The choice context is also ignored. In the game, powers on the attacker
        // and the target can change attack damage.
        for (int hit = 0; hit < _hitCount; hit++)
        {
            var hitResults = new List<DamageResult>();
            foreach (Creature target in TargetsOfHit().Where(t => t.IsAlive))
                hitResults.Add(target.TakeDamage(_damage, ValueProp.Move));
            _results.Add(hitResults);
        }
        return Task.FromResult(this);
    }

    private IReadOnlyList<Creature> TargetsOfHit()
    {
        if (_target != null) return new[] { _target };
        if (_allOpponentsOf != null) return _allOpponentsOf.HittableEnemies;
        if (_randomOpponentOf != null)
        {
            IReadOnlyList<Creature> enemies = _randomOpponentOf.HittableEnemies;
            if (enemies.Count == 0) return enemies;
            var rng = (_card?.Owner ?? _randomOpponentOf.Players[0]).RunState.Rng.CombatTargets;
            return new[] { enemies[rng.NextInt(enemies.Count)] };
        }
        return Array.Empty<Creature>();
    }
}

public static class CreatureCmd
{
    public static Task<DamageResult> Damage(PlayerChoiceContext choiceContext, Creature creature, decimal amount, ValueProp props, CardModel? source) =>
        Task.FromResult(creature.TakeDamage(amount, props));

    public static Task GainBlock(Creature creature, BlockVar block, CardPlay? cardPlay, bool fast) =>
        GainBlock(creature, block.BaseValue, block.Props, cardPlay, fast);

    /// <summary>
    /// Block is added as given, truncated to an int and floored at zero, with no listener asked to
    /// change it. The props, cardPlay and fast arguments are ignored. In the game, powers can
    /// change the block a card gives.
    /// </summary>
    public static Task GainBlock(Creature creature, decimal amount, ValueProp props, CardPlay? cardPlay, bool fast)
    {
        creature.Block += Math.Max(0, (int)amount);
        return Task.CompletedTask;
    }

    /// <summary>
    /// This only sets HP to zero and checks whether the combat is over; no listener hears of the
    /// death.
    /// </summary>
    public static Task Kill(Creature creature)
    {
        creature.CurrentHp = 0;
        creature.CombatState?.CheckOver();
        return Task.CompletedTask;
    }

    /// <summary>Plays an animation on the creature; nothing is animated here.</summary>
    public static Task TriggerAnim(Creature creature, string animation, float delay) => Task.CompletedTask;
}

public static class PowerCmd
{
    /// <summary>Applies a power after every listener may change the amount; a Multi power already there adds the amount.</summary>
    public static async Task<T?> Apply<T>(PlayerChoiceContext choiceContext, Creature target, decimal amount, Creature? source, CardModel? cardSource, bool silent = false)
        where T : PowerModel
    {
        T canonical = ModelDb.Power<T>();
        foreach (AbstractModel listener in Hook.Listeners(target.CombatState))
        {
            if (listener.TryModifyPowerAmountReceived(canonical, target, amount, source, out decimal modified)) amount = modified;
        }
        if ((int)amount == 0) return null;
        T? power = target.GetPower<T>();
        if (power == null)
        {
            power = (T)canonical.MutableCopy();
            power.Owner = target;
            power.Amount = (int)amount;
            target.AddPower(power);
        }
        else if (power.StackType == PowerStackType.Multi)
        {
            power.Amount += (int)amount;
            if (power.Amount == 0) target.RemovePower(power);
        }
        return await Task.FromResult(power);
    }
}

public static class PlayerCmd
{
    public static Task GainEnergy(decimal amount, Player player)
    {
        player.PlayerCombatState!.Energy += (int)amount;
        return Task.CompletedTask;
    }
}

public static class PotionCmd
{
    /// <summary>Puts the potion in a free slot; false when every slot is taken.</summary>
    public static Task<bool> TryToProcure(PotionModel potion, Player player)
    {
        if (player.Potions.Count >= player.MaxPotionSlots) return Task.FromResult(false);
        potion.Owner = player;
        player.Potions.Add(potion);
        return Task.FromResult(true);
    }
}

/// <summary>Screen effects; there is no screen here.</summary>
public static class VfxCmd
{
    public static void PlayOnCreatureCenter(Creature creature, string vfx)
    {
    }

    /// <summary>The on-screen floor point of a side; null when no combat is on screen.</summary>
    public static Vector2? GetSideCenterFloor(CombatSide side, CombatState? combatState) => null;
}

public static class Cmd
{
    /// <summary>Waits for animations; there are none, so it does not wait.</summary>
    public static Task Wait(float seconds) => Task.CompletedTask;
}
