// Stand-in of the host game: a card, its cost, variables, keywords and the virtuals cards override.
using MegaCrit.Sts2.Core.Combat;
using MegaCrit.Sts2.Core.Entities.Cards;
using MegaCrit.Sts2.Core.Entities.Creatures;
using MegaCrit.Sts2.Core.Entities.Players;
using MegaCrit.Sts2.Core.GameActions.Multiplayer;
using MegaCrit.Sts2.Core.HoverTips;
using MegaCrit.Sts2.Core.Localization.DynamicVars;

namespace MegaCrit.Sts2.Core.Models;

/// <summary>Where new cards are made: a combat for combat cards, the run for deck cards.</summary>
public interface ICardScope
{
    CardModel CreateCard(CardModel canonical, Player owner);
}

/// <summary>A card's energy cost; -1 means it cannot be paid.</summary>
public class CardEnergyCost
{
    public CardEnergyCost(int cost) => Cost = cost;

    public int Cost { get; private set; }

    public bool FreeThisCombat { get; internal set; }

    public void UpgradeBy(int amount) => Cost = Math.Max(0, Cost + amount);

    public int GetAmountToSpend() => FreeThisCombat ? 0 : Cost;

    internal CardEnergyCost Copy() => (CardEnergyCost)MemberwiseClone();
}

public abstract class CardModel : AbstractModel
{
    private HashSet<CardTag>? _tags;
    private HashSet<CardKeyword>? _keywords;
    private DynamicVarSet? _dynamicVars;

    protected CardModel(int cost, CardType type, CardRarity rarity, TargetType target, bool showInCardLibrary = true)
    {
        EnergyCost = new CardEnergyCost(cost);
        Type = type;
        Rarity = rarity;
        TargetType = target;
    }

    public CardType Type { get; }

    public CardRarity Rarity { get; }

    public TargetType TargetType { get; }

    public CardEnergyCost EnergyCost { get; private set; }

    public Player? Owner { get; internal set; }

    /// <summary>The combat this card belongs to; null for canonical and deck cards.</summary>
    public CombatState? CombatState { get; internal set; }

    public ICardScope CardScope => (ICardScope?)CombatState ?? Owner!.RunState;

    public CardPile? Pile { get; internal set; }

    public bool IsUpgraded { get; private set; }

    public virtual bool IsUpgradable => !IsUpgraded && Type is not (CardType.Status or CardType.Curse);

    /// <summary>Extra times OnPlay runs on each play.</summary>
    public int BaseReplayCount { get; set; }

    public virtual CardMultiplayerConstraint MultiplayerConstraint => CardMultiplayerConstraint.None;

    public virtual bool GainsBlock => false;

    public virtual bool ShouldReceiveCombatHooks => true;

    public virtual string PortraitPath => $"res://images/cards/{Id.Entry.ToLowerInvariant()}.png";

    public string SelectionScreenPrompt => $"Choose for {Id.Entry}";

    public IReadOnlySet<CardTag> Tags => _tags ??= new HashSet<CardTag>(CanonicalTags);

    public IReadOnlySet<CardKeyword> Keywords => EditableKeywords;

    public DynamicVarSet DynamicVars => _dynamicVars ??= new DynamicVarSet(this, CanonicalVars);

    public virtual IEnumerable<CardKeyword> CanonicalKeywords => Array.Empty<CardKeyword>();

    protected virtual HashSet<CardTag> CanonicalTags => new();

    protected virtual IEnumerable<IHoverTip> ExtraHoverTips => Array.Empty<IHoverTip>();

    protected virtual IEnumerable<DynamicVar> CanonicalVars => Array.Empty<DynamicVar>();

    protected virtual bool ShouldGlowGoldInternal => false;

    protected virtual bool IsPlayable =>
        EnergyCost.Cost >= 0 && !Keywords.Contains(CardKeyword.Unplayable) && Type is not (CardType.Status or CardType.Curse);

    protected virtual bool HasEnergyCostX => false;

    /// <summary>The energy spent on the current play of an X-cost card.</summary>
    protected int ResolveEnergyXValue() => EnergyXValue;

    internal int EnergyXValue { get; set; }

    internal bool CanBePlayed => IsPlayable;

    internal bool CostsX => HasEnergyCostX;

    internal PileType ResultPileForPlay => GetResultPileTypeForCardPlay();

    private HashSet<CardKeyword> EditableKeywords => _keywords ??= new HashSet<CardKeyword>(CanonicalKeywords);

    protected virtual PileType GetResultPileTypeForCardPlay()
    {
        if (Keywords.Contains(CardKeyword.Exhaust)) return PileType.Exhaust;
        return Type == CardType.Power ? PileType.None : PileType.Discard;
    }

    protected virtual Task OnPlay(PlayerChoiceContext choiceContext, CardPlay cardPlay) => Task.CompletedTask;

    protected virtual void OnUpgrade()
    {
    }

    protected virtual void AfterCloned()
    {
    }

    internal Task Play(PlayerChoiceContext choiceContext, CardPlay cardPlay) => OnPlay(choiceContext, cardPlay);

    protected void AddKeyword(CardKeyword keyword) => EditableKeywords.Add(keyword);

    protected void RemoveKeyword(CardKeyword keyword) => EditableKeywords.Remove(keyword);

    public void SetToFreeThisCombat() => EnergyCost.FreeThisCombat = true;

    /// <summary>Upgrades the card once; false when it cannot be upgraded.</summary>
    internal bool ApplyUpgrade()
    {
        if (!IsUpgradable) return false;
        IsUpgraded = true;
        OnUpgrade();
        return true;
    }

    /// <summary>A mutable copy of a canonical card, with no owner or pile yet.</summary>
    public CardModel ToMutable() => (CardModel)MutableCopy();

    /// <summary>A copy of this card with its upgrade and variables, in no pile yet.</summary>
    public CardModel CreateClone()
    {
        CardModel clone = (CardModel)MutableCopy();
        clone.AfterCloned();
        return clone;
    }

    /// <summary>Refreshes the preview values of the card's variables, as its text is shown.</summary>
    public void UpdateDynamicVarPreviews(Creature? target = null)
    {
        foreach (DynamicVar dynamicVar in DynamicVars)
        {
            dynamicVar.UpdateCardPreview(this, CardPreviewMode.Normal, target, true);
        }
    }

    protected override void DeepCloneFields()
    {
        Pile = null;
        EnergyCost = EnergyCost.Copy();
        _tags = _tags == null ? null : new HashSet<CardTag>(_tags);
        _keywords = _keywords == null ? null : new HashSet<CardKeyword>(_keywords);
        _dynamicVars = _dynamicVars?.CopyFor(this);
    }
}
