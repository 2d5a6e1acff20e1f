// Stand-in of BaseLib: the bases a mod's cards, powers, relics, character and pools derive from.
using Godot;
using MegaCrit.Sts2.Core.Entities.Cards;
using MegaCrit.Sts2.Core.Models;

namespace BaseLib.Abstracts;

public abstract class CustomCardModel : CardModel
{
    protected CustomCardModel(int cost, CardType type, CardRarity rarity, TargetType target, bool showInCardLibrary = true, bool autoAdd = true)
        : base(cost, type, rarity, target, showInCardLibrary)
    {
        AutoAdd = autoAdd;
    }

    /// <summary>Whether the card joins the pool its Pool attribute names.</summary>
    public bool AutoAdd { get; }
}

public abstract class CustomPowerModel : PowerModel
{
    public virtual string? CustomPackedIconPath => null;

    public virtual string? CustomBigIconPath => null;

    public virtual string? CustomBigBetaIconPath => null;
}

public abstract class CustomRelicModel : RelicModel
{
    protected CustomRelicModel(bool autoAdd = true) => AutoAdd = autoAdd;

    /// <summary>Whether the relic joins the pool its Pool attribute names.</summary>
    public bool AutoAdd { get; }

    public virtual string PackedIconPath => $"res://images/relics/{Id.Entry.ToLowerInvariant()}.png";

    protected virtual string PackedIconOutlinePath => PackedIconPath;

    protected virtual string BigIconPath => PackedIconPath;
}

/// <summary>A mod character whose scenes and textures are given by path.</summary>
public abstract class PlaceholderCharacterModel : CharacterModel
{
    public virtual string? CustomVisualPath => null;

    public virtual string? CustomIconTexturePath => null;

    public virtual string? CustomIconPath => null;

    public virtual string? CustomEnergyCounterPath => null;

    public virtual string? CustomRestSiteAnimPath => null;

    public virtual string? CustomMerchantAnimPath => null;

    public virtual string? CustomArmPointingTexturePath => null;

    public virtual string? CustomArmRockTexturePath => null;

    public virtual string? CustomArmPaperTexturePath => null;

    public virtual string? CustomArmScissorsTexturePath => null;

    public virtual string? CustomCharacterSelectBg => null;

    public virtual string? CustomCharacterSelectIconPath => null;

    public virtual string? CustomCharacterSelectLockedIconPath => null;

    public virtual string? CustomMapMarkerPath => null;
}

/// <summary>A mod's card pool: it holds the cards whose Pool attribute names it.</summary>
public abstract class CustomCardPoolModel : CardPoolModel
{
}

public abstract class CustomRelicPoolModel : RelicPoolModel
{
}

public abstract class CustomPotionPoolModel : PotionPoolModel
{
}
