/*
 * Defines a zero-cost, exhausting Create attack that hits all enemies. It repeats that hit when
 * RECardLogicUtils.GetDeckDifference returns zero. The same zero check drives the gold glow, which
 * shows when the repeat hits will happen.
 */
using System.Linq;
using System.Threading.Tasks;
using MegaCrit.Sts2.Core.Commands;
using MegaCrit.Sts2.Core.Entities.Cards;
using MegaCrit.Sts2.Core.Entities.Creatures;
using MegaCrit.Sts2.Core.Entities.Multiplayer;
using MegaCrit.Sts2.Core.GameActions.Multiplayer;
using MegaCrit.Sts2.Core.HoverTips;
using MegaCrit.Sts2.Core.Localization.DynamicVars;
using MegaCrit.Sts2.Core.Models;
using MegaCrit.Sts2.Core.Combat;
using MegaCrit.Sts2.Core.Models.Powers;
using MegaCrit.Sts2.Core.Timeline;
using MegaCrit.Sts2.Core.ValueProps;
using MegaCrit.Sts2.Core.Bindings.MegaSpine;
using MegaCrit.Sts2.Core.Models.Cards;
using MegaCrit.Sts2.Core.Nodes;
using MegaCrit.Sts2.Core.Nodes.Combat;
using MegaCrit.Sts2.Core.Nodes.GodotExtensions;
using MegaCrit.Sts2.Core.Nodes.Vfx;
using lifemastermod.Scripts.Power;
using lifemastermod.Scripts.Action;
using MegaCrit.Sts2.Core.Context;
using MegaCrit.Sts2.Core.Localization;
using lifemastermod.Scripts.PatchesNModels;

namespace lifemastermod.Scripts.Cards;

public class SkyBlueButterfly : AbstractLMCard
{
    public SkyBlueButterfly() : base(
        0,
        CardType.Attack,
        CardRarity.Uncommon,
        TargetType.AllEnemies)
    {}

    protected override HashSet<CardTag> CanonicalTags => new HashSet<CardTag> { LMCardTags.Create };
   
    public override IEnumerable<CardKeyword> CanonicalKeywords => base.CanonicalKeywords.Concat(new []
    {
        CardKeyword.Exhaust
    });

    protected override IEnumerable<IHoverTip> ExtraHoverTips => new[]
    {
        HoverTipFactory.FromKeyword(LMCardKeyWords.create)
    };

    protected override IEnumerable<DynamicVar> CanonicalVars => new[]
    {
        new DamageVar(10,ValueProp.Move),
        new REcardsVar ("RE",0m),
        new DynamicVar("Dr",9),
    };
    
    protected override bool ShouldGlowGoldInternal => REcount == 0;


    private int REcount
    {
        get
        {
            return RECardLogicUtils.GetDeckDifference(this);
        }
     }
  
    protected override async Task OnPlay(PlayerChoiceContext choiceContext,CardPlay cardPlay)
    {
        await DamageCmd.Attack(DynamicVars.Damage.BaseValue)
            .FromCard(this)
            .TargetingAllOpponents(CombatState)
            .WithHitFx("vfx/vfx_attack_slash")
            .Execute(choiceContext);
        
        // REcount is read once before the loop, so every pass uses the same value even if the
        // opening attack changes the piles.
        var times = REcount;
        int passes = 1;
        // Each stack of IceMoonPower adds one pass, but a pass attacks only when the count is
        // zero.
        if (Owner.Creature.HasPower<IceMoonPower>())
        {
            passes += Owner.Creature.GetPowerAmount<IceMoonPower>();
        }

        // With REcount 0 and 2 IceMoonPower there are 3 passes, so 4 hits counting the opening
        // attack; with any nonzero count only the opening hit lands.
        for(int j = 0 ; j < passes ; j++)
        {
            if (times == 0)
            {
                await DamageCmd.Attack(DynamicVars.Damage.BaseValue)
                    .FromCard(this)
                    .TargetingAllOpponents(CombatState)
                    .WithHitFx("vfx/vfx_attack_slash")
                    .Execute(choiceContext);
            }
        
       
        }
    }
   
    protected override void OnUpgrade()
    {
        // Damage rises from 10 to 13, which applies to the opening hit and to every repeat.
        DynamicVars.Damage.UpgradeValueBy(new decimal(3) );
    }
}
