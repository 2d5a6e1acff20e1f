using BaseLib.Abstracts;
using MegaCrit.Sts2.Core.Entities.Cards;

namespace lifemastermod.Scripts.PatchesNModels;

/// <summary>
/// The character's card pool; cards join it through [Pool(typeof(LMCardPool))], which every
/// AbstractLMCard inherits.
/// </summary>
public class LMCardPool : CustomCardPoolModel
{
}

public class LMRelicPool : CustomRelicPoolModel
{
}

public class LMPotionPool : CustomPotionPoolModel
{
}

/// <summary>
/// Pools that no character offers, for cards that only other cards create.
/// </summary>
public class TimestreamcCardPool : CustomCardPoolModel
{
}

public class ImpossibleCardPool : CustomCardPoolModel
{
}

/// <summary>
/// The mod's card tags, numbered apart from the game's own.
/// </summary>
public static class LMCardTags
{
    public static readonly CardTag Group = (CardTag)1001;
    public static readonly CardTag Create = (CardTag)1002;
}

/// <summary>
/// The mod's keywords, numbered apart from the game's own.
/// </summary>
public static class LMCardKeyWords
{
    public static readonly CardKeyword group = (CardKeyword)1001;
    public static readonly CardKeyword create = (CardKeyword)1002;
    public static readonly CardKeyword grow = (CardKeyword)1003;
    public static readonly CardKeyword reproduce = (CardKeyword)1004;
}
