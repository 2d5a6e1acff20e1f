/*
 * A two-cost attack that exhausts itself, deals one hit to a chosen enemy, and then turns the deck
 * difference from RECardLogicUtils into Strength. If the difference is at least 2, each pass
 * grants Strength equal to that difference. There is one pass, plus one for each stack of the
 * owner's IceMoonPower.
 */
using System.Threading.Tasks;
using lifemastermod.Scripts.Action;
using lifemastermod.Scripts.PatchesNModels;
using lifemastermod.Scripts.Power;
using MegaCrit.Sts2.Core.Commands;
using MegaCrit.Sts2.Core.Entities.Cards;
using MegaCrit.Sts2.Core.GameActions.Multiplayer;
using MegaCrit.Sts2.Core.HoverTips;
using MegaCrit.Sts2.Core.Localization.DynamicVars;
using MegaCrit.Sts2.Core.Models.Powers;
using MegaCrit.Sts2.Core.ValueProps;

namespace lifemastermod.Scripts.Cards;

public class HaloLife : AbstractLMCard
{
    public HaloLife() : base(2, CardType.Attack, CardRarity.Rare, TargetType.AnyEnemy)
    {
    }

    protected override HashSet<CardTag> CanonicalTags =>
    [
        LMCardTags.Create,
    ];

    public override IEnumerable<CardKeyword> CanonicalKeywords =>
    [
        .. base.CanonicalKeywords,
        .. new[] { CardKeyword.Exhaust },
    ];

    protected override IEnumerable<IHoverTip> ExtraHoverTips =>
    [
        HoverTipFactory.FromKeyword(LMCardKeyWords.create),
        HoverTipFactory.FromPower<StrengthPower>(),
    ];

    protected override IEnumerable<DynamicVar> CanonicalVars =>
    [
        new DamageVar(11m, DamageProps.card),
        new REcardsVar("RE", 0m),
    ];

    private int REcount => RECardLogicUtils.GetDeckDifference(this);

    /// <summary>
    /// The glow starts at a difference of 2, where strength is first granted.
    /// </summary>
    protected override bool ShouldGlowGoldInternal => REcount >= 2;

    protected override async Task OnPlay(PlayerChoiceContext choiceContext, CardPlay cardPlay)
    {
        //造成伤害
        ArgumentNullException.ThrowIfNull(cardPlay.Target, nameof(cardPlay.Target));
        // Deals the base damage, 11 or 18 after upgrade, before this card grants any Strength, so
        // that Strength only affects later attacks.
        await DamageCmd.Attack(DynamicVars.Damage.BaseValue)
            .FromCard(this)
            .Targeting(cardPlay.Target)
            .Execute(choiceContext);
        //RE>=2时获得RE层力量
        var times = REcount;
        // times is read after the attack, so the Strength amount reflects the difference at that
        // point.
        var passes = 1;
        //冰封月
        if (Owner.Creature.HasPower<IceMoonPower>())
        {
            passes += Owner.Creature.GetPowerAmount<IceMoonPower>();
        }

        for (var i = 0; i < passes; i++)
        {
            // A difference of 1 or less grants nothing; a difference of 4 with an IceMoonPower
            // amount of 1 grants 4 Strength twice, 8 in all.
            if (times >= 2)
            {
                await PowerCmd.Apply<StrengthPower>(
                    choiceContext, 
                    Owner.Creature,
                    times,
                    Owner.Creature,
                    null);
            }
        }
    }

    //可变
    protected override void OnUpgrade()
    {
        DynamicVars.Damage.UpgradeValueBy(7m);
    }
}
