/*
 * Ethereal skill that always grants its "Block" amount (21, or 25 when upgraded) first. It then
 * checks whether GetDeckDifference for this card has reached "Dr" (5). If it has, the owner gains
 * one energy per pass, where the pass count is one plus any IceMoonPower amount. The gold glow
 * uses the same threshold.
 */
using Godot;
using lifemastermod.Scripts.Action;
using lifemastermod.Scripts.Cards.CardPools;
using lifemastermod.Scripts.PatchesNModels;
using lifemastermod.Scripts.Power;
using MegaCrit.Sts2.Core.Commands;
using MegaCrit.Sts2.Core.Entities.Cards;
using MegaCrit.Sts2.Core.Entities.Creatures;
using MegaCrit.Sts2.Core.GameActions.Multiplayer;
using MegaCrit.Sts2.Core.HoverTips;
using MegaCrit.Sts2.Core.Localization.DynamicVars;
using MegaCrit.Sts2.Core.Models;
using MegaCrit.Sts2.Core.Models.Cards;
using MegaCrit.Sts2.Core.Models.Characters;
using MegaCrit.Sts2.Core.ValueProps;

namespace lifemastermod.Scripts.Cards;

public class IronWood() : AbstractLMCard(2, CardType.Skill, CardRarity.Rare, TargetType.Self, true)
{
    protected override HashSet<CardTag> CanonicalTags => [LMCardTags.Create];
    
    public override IEnumerable<CardKeyword> CanonicalKeywords =>
        base.CanonicalKeywords.Concat([CardKeyword.Ethereal]);

    protected override IEnumerable<IHoverTip> ExtraHoverTips =>
    [
        HoverTipFactory.FromKeyword(LMCardKeyWords.create)
    ];

    public override bool GainsBlock => true;

    protected override IEnumerable<DynamicVar> CanonicalVars =>
    [
        new DynamicVar("Dr", 5m),
        new BlockVar(21m, ValueProp.Move),
        new REcardsVar("RE", 0.0m)
    ];
    /// <summary>
    /// Expression-bodied, so the deck difference is recomputed on every read.
    /// </summary>
    private int REcount => RECardLogicUtils.GetDeckDifference(this);
    protected override bool ShouldGlowGoldInternal => REcount >= (int)DynamicVars["Dr"].BaseValue;

    protected override async Task OnPlay(PlayerChoiceContext choiceContext, CardPlay cardPlay)
    {
        // Block is granted before the threshold check and does not depend on it.
        await CreatureCmd.GainBlock(Owner.Creature, DynamicVars.Block, cardPlay, false);

        // Captured once, so the loop's condition cannot change between passes.
        int times = REcount;
        int passes = 1;
        if (Owner.Creature.HasPower<IceMoonPower>())
        {
            passes += Owner.Creature.GetPowerAmount<IceMoonPower>();
        }

        for (int i = 0; i < passes; i++)
        {
            if (times >= DynamicVars["Dr"].BaseValue)
            {
                // Example: an IceMoonPower amount of 2 and a difference of 5 give 3 passes and 3
                // energy. A difference of 4 gives no energy.
                await PlayerCmd.GainEnergy(1, Owner);
            }
        }
    }

    protected override void OnUpgrade()
    {
        // Block goes from 21 to 25, while the threshold and the energy gain stay the same.
        DynamicVars.Block.UpgradeValueBy(4m);
    }
}
