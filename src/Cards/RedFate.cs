/*
 * A multiplayer-only skill that exhausts after use. The owner first takes self-damage, and then
 * each living player teammate gains Vigor. The damage is awaited before teammates are gathered,
 * and each Vigor application is awaited in turn with the owner as the source.
 */
using System.Linq;
using lifemastermod.Scripts.PatchesNModels;
using MegaCrit.Sts2.Core.Models.Powers;
using MegaCrit.Sts2.Core.Commands;
using MegaCrit.Sts2.Core.Entities.Cards;
using MegaCrit.Sts2.Core.Entities.Creatures;
using MegaCrit.Sts2.Core.GameActions.Multiplayer;
using MegaCrit.Sts2.Core.HoverTips;
using MegaCrit.Sts2.Core.Localization.DynamicVars;
using MegaCrit.Sts2.Core.Models;
using MegaCrit.Sts2.Core.ValueProps;

namespace lifemastermod.Scripts.Cards;

public class RedFate : AbstractLMCard
{
    public RedFate() : base(
        cost: 1,
        type: CardType.Skill,
        rarity: CardRarity.Uncommon,
        target: TargetType.AllAllies,
        showInCardLibrary: true,
        autoAdd: true
    )
    { }
    
    /// <summary>
    /// Limits the card to multiplayer runs.
    /// </summary>
    public override CardMultiplayerConstraint MultiplayerConstraint => CardMultiplayerConstraint.MultiplayerOnly;
    
    public override IEnumerable<CardKeyword> CanonicalKeywords =>
        base.CanonicalKeywords.Concat([
            CardKeyword.Exhaust,
        ]);

    protected override IEnumerable<IHoverTip> ExtraHoverTips => new[]
    {
        HoverTipFactory.FromPower<VigorPower>(),
    };
    
    protected override IEnumerable<DynamicVar> CanonicalVars =>
    [
        new DynamicVar("RE", 1),
        new DynamicVar("Dr", 6),
        new DynamicVar("Dr2", 8)
    ];
    
    protected override async Task OnPlay(PlayerChoiceContext choiceContext, CardPlay cardPlay)
    {
        // The self-damage comes from RE (1).
        var selfDamage = (int)DynamicVars["RE"].BaseValue;
        VfxCmd.PlayOnCreatureCenter(Owner.Creature, "vfx/vfx_bloody_impact");
        // Unblockable makes the 1 damage ignore block, and the card is passed in as the damage
        // source.
        await CreatureCmd.Damage(
            choiceContext,
            Owner.Creature,
            selfDamage,
            ValueProp.Unblockable | ValueProp.Unpowered | ValueProp.Move,
            this
        );
        // Null, dead and non-player teammates are filtered out, so only living player creatures
        // receive Vigor.
        var targets = CombatState.GetTeammatesOf(Owner.Creature)
            .Where(c => c != null && c.IsAlive && c.IsPlayer);
        
        foreach (var target in targets)
        {
            // Dr is 6 before upgrade and 9 after, and every teammate gets the same value.
            var vigorAmount = (int)DynamicVars["Dr"].BaseValue;
            await PowerCmd.Apply<VigorPower>(
                choiceContext,
                target,
                vigorAmount,
                Owner.Creature,
                this
            );
        }
    }


    /// <summary>
    /// Only Dr changes on upgrade; RE and the energy cost stay as they are.
    /// </summary>
    protected override void OnUpgrade() => DynamicVars["Dr"].UpgradeValueBy(3);
}
