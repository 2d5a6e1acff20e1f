// Stand-in of the host game: the named numbers on cards and relics, and their previews.
using System.Collections;
using MegaCrit.Sts2.Core.Entities.Cards;
using MegaCrit.Sts2.Core.Entities.Creatures;
using MegaCrit.Sts2.Core.Models;
using MegaCrit.Sts2.Core.ValueProps;

namespace MegaCrit.Sts2.Core.Localization.DynamicVars;

public class DynamicVar
{
    public DynamicVar(string name, decimal baseValue)
    {
        Name = name;
        BaseValue = baseValue;
        PreviewValue = baseValue;
    }

    public string Name { get; }

    public decimal BaseValue { get; set; }

    /// <summary>The value the card's text shows.</summary>
    public decimal PreviewValue { get; set; }

    public int IntValue => (int)BaseValue;

    /// <summary>The card that holds this variable; null on relics.</summary>
    protected CardModel? Card { get; private set; }

    public void UpgradeValueBy(decimal amount)
    {
        BaseValue += amount;
        PreviewValue = BaseValue;
    }

    public virtual void UpdateCardPreview(CardModel card, CardPreviewMode previewMode, Creature? target, bool runGlobalHooks)
    {
        PreviewValue = BaseValue;
    }

    internal DynamicVar CopyFor(AbstractModel owner)
    {
        DynamicVar copy = (DynamicVar)MemberwiseClone();
        copy.Card = owner as CardModel;
        return copy;
    }
}

public class DamageVar : DynamicVar
{
    public DamageVar(decimal damage, ValueProp props) : base("Damage", damage) => Props = props;

    public ValueProp Props { get; }
}

public class BlockVar : DynamicVar
{
    public BlockVar(decimal block, ValueProp props) : base("Block", block) => Props = props;

    public ValueProp Props { get; }
}

public class RepeatVar : DynamicVar
{
    public RepeatVar(int times) : base("Repeat", times)
    {
    }
}

public class EnergyVar : DynamicVar
{
    public EnergyVar(int energy) : base("Energy", energy)
    {
    }
}

public class CardsVar : DynamicVar
{
    public CardsVar(int cards) : base("Cards", cards)
    {
    }
}

public class CalculationBaseVar : DynamicVar
{
    public CalculationBaseVar(decimal value) : base("CalculationBase", value)
    {
    }
}

public class CalculationExtraVar : DynamicVar
{
    public CalculationExtraVar(decimal value) : base("CalculationExtra", value)
    {
    }
}

/// <summary>CalculationBase + CalculationExtra x a multiplier worked out from the card and target.</summary>
public class CalculatedVar : DynamicVar
{
    private Func<CardModel, Creature?, decimal>? _multiplier;

    public CalculatedVar(string name) : base(name, 0m)
    {
    }

    public CalculatedVar WithMultiplier(Func<CardModel, Creature?, decimal> multiplier)
    {
        _multiplier = multiplier;
        return this;
    }

    public decimal Calculate(Creature? target)
    {
        CardModel card = Card ?? throw new InvalidOperationException($"{Name} is not on a card");
        DynamicVarSet vars = card.DynamicVars;
        decimal multiplier = _multiplier?.Invoke(card, target) ?? 0m;
        return vars.CalculationBase.BaseValue + vars.CalculationExtra.BaseValue * multiplier;
    }

    public override void UpdateCardPreview(CardModel card, CardPreviewMode previewMode, Creature? target, bool runGlobalHooks)
    {
        PreviewValue = Calculate(target);
    }
}

public class CalculatedBlockVar : CalculatedVar
{
    public CalculatedBlockVar(ValueProp props) : base("CalculatedBlock") => Props = props;

    public ValueProp Props { get; }

    public new CalculatedBlockVar WithMultiplier(Func<CardModel, Creature?, decimal> multiplier)
    {
        base.WithMultiplier(multiplier);
        return this;
    }
}

/// <summary>A model's variables by name.</summary>
public class DynamicVarSet : IEnumerable<DynamicVar>
{
    private readonly List<DynamicVar> _vars = new();

    public DynamicVarSet(AbstractModel owner, IEnumerable<DynamicVar> vars)
    {
        foreach (DynamicVar dynamicVar in vars)
        {
            if (_vars.Any(v => v.Name == dynamicVar.Name))
                throw new ArgumentException($"{owner.Id} has two variables named {dynamicVar.Name}");
            _vars.Add(dynamicVar.CopyFor(owner));
        }
    }

    public DynamicVar this[string name] =>
        _vars.FirstOrDefault(v => v.Name == name) ?? throw new KeyNotFoundException($"no variable named {name}");

    public DamageVar Damage => (DamageVar)this["Damage"];

    public BlockVar Block => (BlockVar)this["Block"];

    public RepeatVar Repeat => (RepeatVar)this["Repeat"];

    public EnergyVar Energy => (EnergyVar)this["Energy"];

    public CardsVar Cards => (CardsVar)this["Cards"];

    public CalculationBaseVar CalculationBase => (CalculationBaseVar)this["CalculationBase"];

    public CalculationExtraVar CalculationExtra => (CalculationExtraVar)this["CalculationExtra"];

    public CalculatedBlockVar CalculatedBlock => (CalculatedBlockVar)this["CalculatedBlock"];

    internal DynamicVarSet CopyFor(AbstractModel owner) => new(owner, _vars);

    public IEnumerator<DynamicVar> GetEnumerator() => _vars.GetEnumerator();

    IEnumerator IEnumerable.GetEnumerator() => GetEnumerator();
}
