/*
 * A one-cost skill that grants block and then may apply Blur to its owner. Whether Blur is applied
 * depends on REcount, taken from RECardLogicUtils.GetDeckDifference. That value must be at least
 * Dr (8) or at most Dr2 (3). The card's gold glow uses the same test, so it glows when a play
 * would apply Blur. Each IceMoonPower stack on the owner adds another pass of the check, and each
 * pass that succeeds applies Dr3 Blur again.
 */
using MegaCrit.Sts2.Core.Commands;
using MegaCrit.Sts2.Core.Entities.Cards;
using MegaCrit.Sts2.Core.HoverTips;
using MegaCrit.Sts2.Core.Localization.DynamicVars;
using MegaCrit.Sts2.Core.Models.Powers;
using MegaCrit.Sts2.Core.ValueProps;
using lifemastermod.Scripts.PatchesNModels;
using lifemastermod.Scripts.Action;
using lifemastermod.Scripts.Power;

namespace lifemastermod.Scripts.Cards;

public class Slikworm() : AbstractLMCard(
    cost: 1,
    type: CardType.Skill,
    rarity: CardRarity.Common,
    target: TargetType.Self,
    showInCardLibrary: true,
    autoAdd: true
)
{
    protected override HashSet<CardTag> CanonicalTags => [LMCardTags.Create];
    public override IEnumerable<CardKeyword> CanonicalKeywords => base.CanonicalKeywords.Concat([]);

    protected override IEnumerable<IHoverTip> ExtraHoverTips
    {
        get
        {
            return [
                HoverTipFactory.FromKeyword(LMCardKeyWords.create)
            ];
        }
    }
    public override bool GainsBlock => true;

    protected override IEnumerable<DynamicVar> CanonicalVars
    {
        get
        {
            return [
                new DynamicVar("Dr",8),
                new DynamicVar("Dr2",3),
                new DynamicVar("Dr3",3),
                new BlockVar(5, DamageProps.card),
                new REcardsVar("RE",0)
            ];
        }
    }
    /// <summary>
    /// This is recomputed on every read; OnPlay reads it once into times, so all passes use the
    /// same value.
    /// </summary>
    private int REcount => RECardLogicUtils.GetDeckDifference(this);
    
    protected override bool ShouldGlowGoldInternal => REcount >= DynamicVars["Dr"].BaseValue || REcount <= DynamicVars["Dr2"].BaseValue;

    protected override async Task OnPlay(MegaCrit.Sts2.Core.GameActions.Multiplayer.PlayerChoiceContext choiceContext, CardPlay cardPlay)
    {
        await CreatureCmd.GainBlock(Owner.Creature, DynamicVars.Block, cardPlay, false);
        
        int times = REcount;
        int passes = 1;
        if (Owner.Creature.HasPower<IceMoonPower>())
        {
            // If IceMoonPower has amount 2, passes becomes 3, so a play that qualifies applies
            // Blur three times.
            passes += Owner.Creature.GetPowerAmount<IceMoonPower>();
        }
        for (int i = 0; i < passes; i++)
        {
            // For example, times 5 fails both tests (5 < 8 and 5 > 3), so no Blur is applied,
            // while times 2 or 9 passes. Because times does not change inside the loop, either
            // every pass applies Blur or none does.
            if (times >= DynamicVars["Dr"].BaseValue || times <= DynamicVars["Dr2"].BaseValue)
            {
                await PowerCmd.Apply<BlurPower>(choiceContext, Owner.Creature, DynamicVars["Dr3"].BaseValue, Owner.Creature, this);
            }
        }
    }

    protected override void OnUpgrade()
    {
        // After upgrade the card gives 8 block and 4 Blur per successful pass.
        DynamicVars.Block.UpgradeValueBy(3m);
        DynamicVars["Dr3"].UpgradeValueBy(1m);
    }
}
