/*
 * Holds the mod's fixed card pools as ModelDb templates and maps any card back to its pool
 * template. GetLDList, GetREList and GetNormalList each build a fresh list on every call.
 * GetAllTemplates chains them in that order, and GetCanonical scans that chain for the first
 * template whose runtime type matches the given card.
 */
using lifemastermod.Scripts.Cards;
using MegaCrit.Sts2.Core.Entities.Cards;
using MegaCrit.Sts2.Core.Models;

namespace lifemastermod.Scripts.Action;

public static class LMList
{
    /// <summary>
    /// Returns a new list on each call, so a caller may add, remove or shuffle entries without
    /// affecting other callers. The entries are whatever ModelDb.Card returns for each type, not
    /// copies made here.
    /// </summary>
    public static List<CardModel> GetLDList()
    {
        return
        [
            ModelDb.Card<MimicLife>(),
            ModelDb.Card<Sardine>(),
            ModelDb.Card<Tentacles>(),
            ModelDb.Card<TimeCocoon>(),
            ModelDb.Card<Dandelion>(),
            ModelDb.Card<LiquidLife>(),
            ModelDb.Card<WindBird>(),
            ModelDb.Card<ShadowBird>(),
            ModelDb.Card<Soil>(),
            ModelDb.Card<VoidSeed>(),
            ModelDb.Card<Cheetah>(),
            ModelDb.Card<Bee>(),
            ModelDb.Card<FireElf>(),
            ModelDb.Card<WaterElf>(),
            ModelDb.Card<Vortex>(),
            ModelDb.Card<ThunderMonster>(),
            ModelDb.Card<Panda>(),
            ModelDb.Card<Turtle>(),
            ModelDb.Card<LightCat>(),
            ModelDb.Card<TimeDragon>(),
            ModelDb.Card<PoisonElf>()
        ];
    }
    /// <summary>
    /// Second pool, also rebuilt on each call. GetAllTemplates searches it after GetLDList, so a
    /// type listed in both would resolve to the GetLDList entry.
    /// </summary>
    public static List<CardModel> GetREList()
    {
        return
        [
            ModelDb.Card<NeverEndMiracle>(),
            ModelDb.Card<NeverEndWish>(),
            ModelDb.Card<Throns>(),
            ModelDb.Card<Ending>(),
            ModelDb.Card<AbyssFlower>(),
            ModelDb.Card<IronWood>(),
            ModelDb.Card<IronGrass>(),
            ModelDb.Card<Slikworm>(),
            ModelDb.Card<GoldenHornDog>(),
            ModelDb.Card<Ouroboros>(),
            ModelDb.Card<SkyBlueButterfly>(),
            ModelDb.Card<FrostGhost>(),
            ModelDb.Card<ThornHeart>(),
            ModelDb.Card<Golem>(),
            ModelDb.Card<HaloLife>(),
            ModelDb.Card<LifeSource>(),
            ModelDb.Card<Squirrel>(),
            ModelDb.Card<MirrorElf>()
        ];
    }
    /// <summary>
    /// Third and widest pool, including Strike and Defend. GetCanonical searches it last.
    /// </summary>
    public static List<CardModel> GetNormalList()
    {
        return
        [

            ModelDb.Card<Strike>(),
            ModelDb.Card<Defend>(),
            ModelDb.Card<PointAdjust>(),

            ModelDb.Card<MicShadow>(),
            ModelDb.Card<ReForm>(),
            ModelDb.Card<AllGrow>(),
            ModelDb.Card<FateBack>(),
            ModelDb.Card<HungryAndThirsty>(),
            ModelDb.Card<IceMoon>(),
            ModelDb.Card<MasterJudgement>(),
            ModelDb.Card<MicFate>(),
            ModelDb.Card<Promotion>(),
            ModelDb.Card<ProsperousCrown>(),
            ModelDb.Card<PumpkinMoon>(),
            ModelDb.Card<Rest>(),
            ModelDb.Card<Retroaction>(),
            ModelDb.Card<ReShapeHand>(),
            ModelDb.Card<InspirationMushroom>(),
            ModelDb.Card<LifeFeedingBack>(),
            ModelDb.Card<Reborn>(),
            ModelDb.Card<DarkDream>(),
            ModelDb.Card<DateChange>(),
            ModelDb.Card<DateReplace>(),
            ModelDb.Card<UnknownBurn>(),
            ModelDb.Card<Inactivation>(),
            ModelDb.Card<FateStarDrag>(),
            ModelDb.Card<Nutrient>(),
            ModelDb.Card<Eliminate>(),
            ModelDb.Card<LifeDraw>(),
            ModelDb.Card<LoveStrike>(),
            ModelDb.Card<ChildBirth>(),
            ModelDb.Card<SkyLove>(),
            ModelDb.Card<SeaLove>(),
            ModelDb.Card<LifeReShape>(),
            ModelDb.Card<AngryLife>(),
            ModelDb.Card<Rehearsal>(),
            ModelDb.Card<DeathFate>(),
            ModelDb.Card<LifeSymphony>(),
            ModelDb.Card<SqueezeIt>(),
            ModelDb.Card<Tide>(),
            ModelDb.Card<FateImbalance>(),
            ModelDb.Card<ClearDrink>(),
            ModelDb.Card<RedFate>(),
            ModelDb.Card<FateBuild>()
        ];
    }
    private static readonly List<CardModel> CachedTemplates = [];

    /// <summary>
    /// All three lists are built when this is called and are chained in pool order without copying.
    /// The sequence is lazy, so a caller that stops early, like FirstOrDefault, never walks the
    /// later lists.
    /// </summary>
    public static IEnumerable<CardModel> GetAllTemplates()
    {
        return GetLDList().
            Concat(GetREList()).
            Concat(GetNormalList());
    }
    /// <summary>
    /// Maps a card to its pool template by exact runtime type. It falls back to the MimicLife
    /// template when the card is null or its type is in none of the pools. For example, a clone of
    /// Bee returns ModelDb.Card&lt;Bee&gt;(), but a subclass of Bee returns MimicLife.
    /// </summary>
    public static CardModel GetCanonical(CardModel sourceCard)
    {
        if (sourceCard == null) return ModelDb.Card<MimicLife>();
        // GetType equality ignores inheritance, and the first match in pool order wins.
        var template = GetAllTemplates()
           .FirstOrDefault(t => t.GetType() == sourceCard.GetType());

        return template ?? ModelDb.Card<MimicLife>();
    }
}
