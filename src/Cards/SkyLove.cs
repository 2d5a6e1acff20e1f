/*
 * Defines a two-cost attack card that hits one chosen enemy several times, then applies Vulnerable
 * to every enemy that can currently be hit, then passes a count to ReAction.PerformReAction. The
 * damage, the hit count and that count all come from the variables in CanonicalVars. Upgrading
 * raises the damage and the count by one each.
 */
using lifemastermod.Scripts.Action;
using lifemastermod.Scripts.PatchesNModels;
using MegaCrit.Sts2.Core.Commands;
using MegaCrit.Sts2.Core.Entities.Cards;
using MegaCrit.Sts2.Core.HoverTips;
using MegaCrit.Sts2.Core.Localization.DynamicVars;
using MegaCrit.Sts2.Core.Models.Powers;
using MegaCrit.Sts2.Core.ValueProps;

namespace lifemastermod.Scripts.Cards;

public class SkyLove() : AbstractLMCard(
    cost: 2,
    type: CardType.Attack,
    rarity: CardRarity.Uncommon,
    target: TargetType.AnyEnemy,
    showInCardLibrary: true,
    autoAdd: true
)
{
    public override IEnumerable<CardKeyword> CanonicalKeywords => base.CanonicalKeywords.Concat([]);

    protected override IEnumerable<IHoverTip> ExtraHoverTips
    {
        get
        {
            return [
                HoverTipFactory.FromKeyword(LMCardKeyWords.reproduce),
                HoverTipFactory.FromPower<VulnerablePower>()
            ];
        }
    }

    protected override IEnumerable<DynamicVar> CanonicalVars
    {
        get
        {
            // With these defaults an unupgraded play deals three hits of 3 damage, 9 before
            // modifiers, and Dr2 is the amount OnPlay passes to ReAction.
            return [
                new RepeatVar(3),
                new DamageVar(3, DamageProps.card),
                new DynamicVar("Dr2", 2),
            ];
        }
    }

    protected override async Task OnPlay(MegaCrit.Sts2.Core.GameActions.Multiplayer.PlayerChoiceContext choiceContext, CardPlay cardPlay)
    {
        // AnyEnemy targeting should always supply a target; if none is set, this throws before any
        // damage is dealt.
        ArgumentNullException.ThrowIfNull(cardPlay.Target, "cardPlay.Target");
        await DamageCmd.Attack(DynamicVars.Damage.BaseValue).WithHitCount(DynamicVars.Repeat.IntValue).FromCard(this).Targeting(cardPlay.Target).WithHitFx("vfx/vfx_attack_slash").Execute(choiceContext);
        
        // Vulnerable goes to every hittable enemy, not only the one that was attacked.
        IReadOnlyList<MegaCrit.Sts2.Core.Entities.Creatures.Creature> combatCreatures = CombatState.HittableEnemies;
        foreach (var creature in combatCreatures)
        {
            // The Vulnerable amount is the literal 2, so upgrades do not change it.
            await PowerCmd.Apply<VulnerablePower>(choiceContext,creature,2,Owner.Creature,this);
        }
        
        // BaseValue is a decimal and the cast drops any fraction, so the unupgraded card passes 2
        // and the upgraded card passes 3.
        int selectAmount = (int)DynamicVars["Dr2"].BaseValue;
        await ReAction.PerformReAction(choiceContext, Owner, selectAmount);
    }

    protected override void OnUpgrade()
    {
        // After upgrade each hit deals 4 damage, so three hits total 12.
        DynamicVars.Damage.UpgradeValueBy(1m);
        DynamicVars["Dr2"].UpgradeValueBy(1m);
    }
}
