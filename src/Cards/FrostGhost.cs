/*
 * A two-cost attack that hits one chosen enemy several times. The hit count grows with the value
 * RECardLogicUtils.GetDeckDifference returns for this card. OnPlay repeats the whole multi-hit
 * attack once per pass: one pass, plus one more for each stack of IceMoonPower on the owner.
 */
using System.Threading.Tasks;
using lifemastermod.Scripts.Action;
using lifemastermod.Scripts.Power;
using lifemastermod.Scripts.PatchesNModels;
using MegaCrit.Sts2.Core.Commands;
using MegaCrit.Sts2.Core.Entities.Cards;
using MegaCrit.Sts2.Core.GameActions.Multiplayer;
using MegaCrit.Sts2.Core.HoverTips;
using MegaCrit.Sts2.Core.Localization.DynamicVars;
using MegaCrit.Sts2.Core.ValueProps;

namespace lifemastermod.Scripts.Cards;

public class FrostGhost : AbstractLMCard
{
    public FrostGhost() : base(2, CardType.Attack, CardRarity.Uncommon, TargetType.AnyEnemy)
    {
    }

    protected override HashSet<CardTag> CanonicalTags =>
    [
        LMCardTags.Create,
    ];

    public override IEnumerable<CardKeyword> CanonicalKeywords =>
    [
        .. base.CanonicalKeywords,
    ];

    protected override IEnumerable<IHoverTip> ExtraHoverTips =>
    [
        HoverTipFactory.FromKeyword(LMCardKeyWords.create),
    ];

    protected override IEnumerable<DynamicVar> CanonicalVars =>
    [
        new DamageVar(6m, DamageProps.card),
        new REcardsGhostVar("REG", 2m),
        new DynamicVar("Dr", 5m),
    ];

    /// <summary>
    /// This is recomputed on every read, so each pass in OnPlay asks RECardLogicUtils again instead
    /// of reusing one value.
    /// </summary>
    private int REcount => RECardLogicUtils.GetDeckDifference(this);

    protected override async Task OnPlay(PlayerChoiceContext choiceContext, CardPlay cardPlay)
    {
        var times = REcount;
        var passes = 1;
        //冰封月
        if (Owner.Creature.HasPower<IceMoonPower>())
        {
            // Each stack of IceMoonPower adds one pass; for example, an amount of 2 gives 3
            // passes.
            passes += Owner.Creature.GetPowerAmount<IceMoonPower>();
        }

        for (var i = 0; i < passes; i++)
        {
            // This uses integer division: a difference of 7 gives 7/3 + 2 = 4 hits, and a
            // difference of 0 gives 2 hits.
            var count = REcount / 3 + 2;
            ArgumentNullException.ThrowIfNull(cardPlay.Target, nameof(cardPlay.Target));
            await DamageCmd.Attack(DynamicVars.Damage.BaseValue)
                .WithHitCount(count)
                .FromCard(this)
                .Targeting(cardPlay.Target)
                .WithHitFx("vfx/vfx_attack_slash")
                .Execute(choiceContext);
        }
    }

    //可变
    protected override void OnUpgrade()
    {
        DynamicVars.Damage.UpgradeValueBy(2m);
    }
}
