// Stand-in of the host game: relics, powers, potions, characters and the pools that list them.
using Godot;
using MegaCrit.Sts2.Core.Entities.Cards;
using MegaCrit.Sts2.Core.Entities.Characters;
using MegaCrit.Sts2.Core.Entities.Creatures;
using MegaCrit.Sts2.Core.Entities.Players;
using MegaCrit.Sts2.Core.Entities.Powers;
using MegaCrit.Sts2.Core.Entities.Relics;
using MegaCrit.Sts2.Core.HoverTips;
using MegaCrit.Sts2.Core.Localization.DynamicVars;
using MegaCrit.Sts2.Core.Saves;

namespace MegaCrit.Sts2.Core.Models;

public abstract class RelicModel : AbstractModel
{
    private DynamicVarSet? _dynamicVars;

    public Player? Owner { get; internal set; }

    public abstract RelicRarity Rarity { get; }

    public DynamicVarSet DynamicVars => _dynamicVars ??= new DynamicVarSet(this, CanonicalVars);

    public string SelectionScreenPrompt => $"Choose for {Id.Entry}";

    protected virtual IEnumerable<DynamicVar> CanonicalVars => Array.Empty<DynamicVar>();

    protected virtual IEnumerable<IHoverTip> ExtraHoverTips => Array.Empty<IHoverTip>();

    /// <summary>The relic this one becomes when upgraded; null when it has none.</summary>
    public virtual RelicModel? GetUpgradeReplacement() => null;

    public RelicModel ToMutable() => (RelicModel)MutableCopy();

    /// <summary>Draws attention to the relic on screen; nothing to draw here.</summary>
    protected void Flash()
    {
    }

    protected override void DeepCloneFields() => _dynamicVars = _dynamicVars?.CopyFor(this);
}

public abstract class PowerModel : AbstractModel
{
    public abstract PowerType Type { get; }

    public abstract PowerStackType StackType { get; }

    public Creature Owner { get; internal set; } = null!;

    public int Amount { get; internal set; }
}

public abstract class PotionModel : AbstractModel
{
    public Player? Owner { get; internal set; }

    public PotionModel ToMutable() => (PotionModel)MutableCopy();
}

public abstract class CharacterModel : AbstractModel
{
    public virtual Color NameColor => Colors.White;

    public virtual Color EnergyLabelOutlineColor => Colors.Black;

    public virtual Color MapDrawingColor => Colors.White;

    public virtual CharacterGender Gender => CharacterGender.Neutral;

    public abstract int StartingHp { get; }

    public virtual string CharacterTransitionSfx => "";

    public virtual float CastAnimDelay => 0f;

    public abstract CardPoolModel CardPool { get; }

    public abstract RelicPoolModel RelicPool { get; }

    public abstract PotionPoolModel PotionPool { get; }

    public abstract IEnumerable<CardModel> StartingDeck { get; }

    public abstract IReadOnlyList<RelicModel> StartingRelics { get; }

    public virtual List<string> GetArchitectAttackVfx() => new();
}

/// <summary>Pools list the game's own models plus what a mod library adds through PoolAdditions.</summary>
public abstract class PoolModel<T> : AbstractModel where T : AbstractModel
{
    /// <summary>Set by a mod library: the models it adds to a pool type.</summary>
    public static Func<Type, IEnumerable<AbstractModel>>? PoolAdditions { get; set; }

    protected virtual IEnumerable<T> GenerateAll() => Array.Empty<T>();

    protected IEnumerable<T> All =>
        GenerateAll().Concat((PoolAdditions?.Invoke(GetType()) ?? Array.Empty<AbstractModel>()).OfType<T>()).Distinct();
}

public abstract class CardPoolModel : PoolModel<CardModel>
{
    public IEnumerable<CardModel> AllCards => All;

    /// <summary>The pool's cards that are unlocked and allowed by the run's multiplayer constraint.</summary>
    public IEnumerable<CardModel> GetUnlockedCards(UnlockState unlockState, CardMultiplayerConstraint constraint) =>
        AllCards.Where(c => unlockState.IsUnlocked(c)
            && (c.MultiplayerConstraint == CardMultiplayerConstraint.None || c.MultiplayerConstraint == constraint));
}

public abstract class RelicPoolModel : PoolModel<RelicModel>
{
    public IEnumerable<RelicModel> AllRelics => All;
}

public abstract class PotionPoolModel : PoolModel<PotionModel>
{
    public IEnumerable<PotionModel> AllPotions => All;
}
