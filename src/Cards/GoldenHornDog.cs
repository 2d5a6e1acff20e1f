/*
 * A zero-cost attack that hits one enemy DynamicVars.Repeat times and then may draw cards. It
 * draws only if the deck difference from RECardLogicUtils reaches the Dr threshold of 5. The same
 * threshold drives the gold glow. Each IceMoonPower stack on the owner adds one more draw check,
 * so a qualifying play draws one card per pass.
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
using MegaCrit.Sts2.Core.ValueProps;

namespace lifemastermod.Scripts.Cards;

public class GoldenHornDog : AbstractLMCard
{
    public GoldenHornDog() : base(0, CardType.Attack, CardRarity.Common, TargetType.AnyEnemy)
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
        new RepeatVar(2),
        new DamageVar(3m, DamageProps.card),
        new REcardsVar("RE", 0m),
        new DynamicVar("Dr", 5m),
    ];

    private int REcount => RECardLogicUtils.GetDeckDifference(this);

    /// <summary>
    /// The card glows whenever the draw condition in OnPlay would hold if checked now.
    /// </summary>
    protected override bool ShouldGlowGoldInternal => REcount >= (int)DynamicVars["Dr"].BaseValue;

    protected override async Task OnPlay(PlayerChoiceContext choiceContext, CardPlay cardPlay)
    {
        ArgumentNullException.ThrowIfNull(cardPlay.Target, nameof(cardPlay.Target));
        await DamageCmd.Attack(DynamicVars.Damage.BaseValue)
            .WithHitCount(DynamicVars.Repeat.IntValue)
            .FromCard(this)
            .Targeting(cardPlay.Target)
            .WithHitFx("vfx/vfx_attack_slash")
            .Execute(choiceContext);

        //RE>=Dr时多抽一张牌
        var times = REcount;
        // times is read once, after the attack, so every pass below compares the same value
        // against Dr.
        var passes = 1;
        //冰封月
        if (Owner.Creature.HasPower<IceMoonPower>())
        {
            passes += Owner.Creature.GetPowerAmount<IceMoonPower>();
        }

        for (var i = 0; i < passes; i++)
        {
            // With a difference of 6 and an IceMoonPower amount of 2, this holds on all 3 passes
            // and draws 3 cards; with a difference of 4 it draws none.
            if (times >= DynamicVars["Dr"].BaseValue)
            {
                await CardPileCmd.Draw(choiceContext, 1m, Owner, false);
            }
        }
    }

    //可变
    protected override void OnUpgrade()
    {
        DynamicVars.Damage.UpgradeValueBy(2m);
    }
}
