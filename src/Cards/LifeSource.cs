/*
 * Skill that turns GetDeckDifference for this card into energy through two thresholds. Reaching
 * "Dr" (4) gives one energy per pass, or two when upgraded, and reaching "Dr2" (8) adds one more
 * per pass. The pass count is one plus any IceMoonPower amount, and both tiers use it. Example: an
 * upgraded card with a difference of 8 and IceMoonPower 1 gets 2 passes, for 4 energy from the
 * first tier and 2 from the second. The glow tracks only the first tier.
 */
using lifemastermod.Scripts.Action;
using lifemastermod.Scripts.Cards.CardPools;
using lifemastermod.Scripts.Power;
using Godot;
using MegaCrit.Sts2.Core.Commands;
using MegaCrit.Sts2.Core.Entities.Cards;
using MegaCrit.Sts2.Core.Entities.Creatures;
using MegaCrit.Sts2.Core.GameActions.Multiplayer;
using MegaCrit.Sts2.Core.HoverTips;
using MegaCrit.Sts2.Core.Localization.DynamicVars;
using MegaCrit.Sts2.Core.Models.Cards;
using MegaCrit.Sts2.Core.Models.Characters;
using MegaCrit.Sts2.Core.Models.Powers;
using MegaCrit.Sts2.Core.Nodes.Rewards;
using lifemastermod.Scripts.PatchesNModels;

namespace lifemastermod.Scripts.Cards;

public class LifeSource() : AbstractLMCard(0, CardType.Skill, CardRarity.Rare, TargetType.Self, true)
{
    protected override HashSet<CardTag> CanonicalTags => [LMCardTags.Create];
    
    public override IEnumerable<CardKeyword> CanonicalKeywords =>
        base.CanonicalKeywords.Concat([]);

    protected override IEnumerable<IHoverTip> ExtraHoverTips =>
    [
        HoverTipFactory.FromKeyword(LMCardKeyWords.create)
    ];

    protected override IEnumerable<DynamicVar> CanonicalVars =>
    [
        new REcardsVar("RE", 0.0m),
        new DynamicVar("Dr", 4m),
        new DynamicVar("Dr2", 8m)
    ];

    private int REcount => RECardLogicUtils.GetDeckDifference(this);
    /// <summary>
    /// Glows from a difference of 4, even though the second tier needs 8.
    /// </summary>
    protected override bool ShouldGlowGoldInternal => REcount >= (int)DynamicVars["Dr"].BaseValue;

    protected override async Task OnPlay(PlayerChoiceContext choiceContext, CardPlay cardPlay)
    {
        // Read once, so both tiers compare the same value.
        int times = REcount;
        int passes = 1;
        if (Owner.Creature.HasPower<IceMoonPower>())
        {
            passes += Owner.Creature.GetPowerAmount<IceMoonPower>();
        }
        if (times >= DynamicVars["Dr"].BaseValue)
        {
            for (int i = 0; i < passes; i++)
            {
                await PlayerCmd.GainEnergy(1, Owner);
                // The upgrade takes effect here through IsUpgraded, so OnUpgrade changes no
                // values.
                if (IsUpgraded)
                {
                    await PlayerCmd.GainEnergy(1, Owner);
                }
            }
        }
        // Checked independently of the first tier, so a difference of 8 or more satisfies both.
        if (times >= DynamicVars["Dr2"].BaseValue)
        {
            for (int i = 0; i < passes; i++)
            {
                await PlayerCmd.GainEnergy(1, Owner);
            }
        }
    }

    protected override void OnUpgrade()
    {
    }
}
