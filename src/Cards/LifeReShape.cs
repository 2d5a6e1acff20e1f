/*
 * Exhausting attack that deals its "Damage" value (15) to one chosen enemy, then applies one stack
 * of HandLimitPower to its owner. The hit is awaited before the power is applied. Upgrading cuts
 * the energy cost by one.
 */
using lifemastermod.Scripts.Cards.CardPools;
using lifemastermod.Scripts.Power;
using Godot;
using MegaCrit.Sts2.Core.Assets;
using lifemastermod.Scripts.PatchesNModels;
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
using MegaCrit.Sts2.Core.Nodes.Rewards;

namespace lifemastermod.Scripts.Cards;

public class LifeReShape() : AbstractLMCard(2, CardType.Attack, CardRarity.Uncommon,
    TargetType.AnyEnemy, true)
{
    public override IEnumerable<CardKeyword> CanonicalKeywords =>
        base.CanonicalKeywords.Concat([CardKeyword.Exhaust]);

    protected override IEnumerable<DynamicVar> CanonicalVars =>
    [
        new DamageVar(15m, ValueProp.Move),
        new DynamicVar("RE",2)
    ];
    protected override async Task OnPlay(PlayerChoiceContext choiceContext, CardPlay cardPlay)
    {
        // Throws when no enemy is targeted, which is what lets the null-forgiving operator below
        // hold.
        ArgumentNullException.ThrowIfNull(cardPlay.Target);
        
        // Uses the damage var's BaseValue as the attack amount.
        await DamageCmd.Attack(DynamicVars.Damage.BaseValue).FromCard(this).Targeting(cardPlay.Target!)
            .Execute(choiceContext);
        // The stack count is the literal 1.
        await PowerCmd.Apply<HandLimitPower>(choiceContext, Owner.Creature, 1, Owner.Creature, this);
    }

    protected override void OnUpgrade()
    {
        // Damage stays at 15, and only the cost changes.
        EnergyCost.UpgradeBy(-1);
    }
}
