/*
 * A one-cost skill that grants the owner PlatingPower in two ways. When played with a deck
 * difference from RECardLogicUtils of at least Dr (5), it applies Dr2 Plating once per pass and
 * then exhausts itself. Passes count as one, plus the owner's IceMoonPower amount. Below that
 * threshold, OnPlay has no effect. Separately, AfterRoomEntered applies Dr2 Plating once whenever
 * it is called for a combat room.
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
using MegaCrit.Sts2.Core.Models.Powers;
using MegaCrit.Sts2.Core.Rooms;

namespace lifemastermod.Scripts.Cards;

public class Golem : AbstractLMCard
{
    public Golem() : base(1, CardType.Skill, CardRarity.Common, TargetType.None)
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
        HoverTipFactory.FromKeyword(CardKeyword.Exhaust),
        HoverTipFactory.FromPower<PlatingPower>(),
    ];

    protected override IEnumerable<DynamicVar> CanonicalVars =>
    [
        new REcardsVar("RE", 0m),
        new DynamicVar("Dr", 5m),
        new DynamicVar("Dr2", 3m),
    ];

    private int REcount => RECardLogicUtils.GetDeckDifference(this);

    protected override bool ShouldGlowGoldInternal => REcount >= (int)DynamicVars["Dr"].BaseValue;

    protected override async Task OnPlay(PlayerChoiceContext choiceContext, CardPlay cardPlay)
    {
        //RE>=Dr时获得Dr2层多层护盾并消耗
        var times = REcount;
        var passes = 1;
        //冰封月
        if (Owner.Creature.HasPower<IceMoonPower>())
        {
            passes += Owner.Creature.GetPowerAmount<IceMoonPower>();
        }

        // The exhaust sits inside this check, so the card is exhausted only on a qualifying play.
        // For example, a difference of 5 with IceMoonPower 1 gives two applications of 3 Plating,
        // 6 in all, before the exhaust.
        if (times >= DynamicVars["Dr"].BaseValue)
        {
            for (var i = 0; i < passes; i++)
            {
                await PowerCmd.Apply<PlatingPower>(
                    choiceContext,
                    Owner.Creature,
                    DynamicVars["Dr2"].BaseValue,
                    Owner.Creature,
                    this);
            }

            await CardCmd.Exhaust(choiceContext, this);
        }
    }

    public override async Task AfterRoomEntered(AbstractRoom room)
    {
        if (room is CombatRoom)
        {
            await PowerCmd.Apply<PlatingPower>(
                new ThrowingPlayerChoiceContext(),
                Owner.Creature,
                DynamicVars["Dr2"].BaseValue,
                Owner.Creature,
                this);
        }
    }

    //可变
    protected override void OnUpgrade()
    {
        DynamicVars["Dr2"].UpgradeValueBy(2m);
    }
}
