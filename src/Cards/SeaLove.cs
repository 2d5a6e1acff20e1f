/*
 * Defines a two-cost skill that stacks block, weakens every hittable enemy and then runs the grow
 * transform. Block is gained in Repeat separate steps of the Block value. Weak is a fixed 2 per
 * enemy, and the amount passed to the grow action comes from Dr2.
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

public class SeaLove : AbstractLMCard
{
    public SeaLove() : base(
        2,
        CardType.Skill,
        CardRarity.Uncommon,
        TargetType.Self)
    {
    }

    public override IEnumerable<CardKeyword> CanonicalKeywords => base.CanonicalKeywords.Concat(new CardKeyword[]
    {
        
    });

    protected override IEnumerable<IHoverTip> ExtraHoverTips => new[]
    {
        HoverTipFactory.FromKeyword(LMCardKeyWords.grow),
        HoverTipFactory.FromPower<WeakPower>()
    };

    protected override IEnumerable<DynamicVar> CanonicalVars => new[]
    {
        new RepeatVar(3),
        new BlockVar(3, ValueProp.Move),
        new DynamicVar("Dr2", 3),
    };

    protected override async Task OnPlay(PlayerChoiceContext choiceContext, 
            CardPlay cardPlay)
    {
        // Three gains of 3 block give 9 in total; after upgrade the block value is 4, giving 12.
        for (int i =0 ;i < DynamicVars.Repeat.IntValue;i++)
        {
            await CreatureCmd.GainBlock(
                Owner.Creature, 
                DynamicVars.Block, 
                cardPlay, 
                false
            );
        }

        // Only enemies listed as hittable receive Weak; the amount of 2 is fixed and upgrading
        // doesn't change it.
        foreach (var hittableEnemy in CombatState.HittableEnemies)
        {
            await PowerCmd.Apply<WeakPower>(
                choiceContext,
                hittableEnemy,
                2m,
                Owner.Creature,
                this
            );
        }
        int selectAmount = (int)DynamicVars["Dr2"].BaseValue;
        // The select amount is 3, or 4 after upgrade; what the transform does with it is decided
        // inside GrowAction.
        int successCount = await GrowAction.PerformGrowTransform(choiceContext, Owner,  selectAmount);
        
        
    }

    protected override void OnUpgrade()
    {
        DynamicVars.Block.UpgradeValueBy(1m);
        DynamicVars["Dr2"].UpgradeValueBy(1m);
    }
}
