/*
 * Defines a retained token attack that hits one enemy for 9 damage once per Tentacles card the
 * owner has in combat. A calculated variable turns the Tentacles count into a hit count. It starts
 * from a base of 0 and adds 1 for each counted card. OnPlay reads that value and passes it to the
 * attack command. Upgrading lowers the cost from 2 to 1 and raises damage from 9 to 12.
 */
using MegaCrit.Sts2.Core.Commands;
using MegaCrit.Sts2.Core.Entities.Cards;
using MegaCrit.Sts2.Core.GameActions.Multiplayer;
using MegaCrit.Sts2.Core.HoverTips;
using MegaCrit.Sts2.Core.Localization.DynamicVars;
using MegaCrit.Sts2.Core.MonsterMoves.Intents;
using MegaCrit.Sts2.Core.ValueProps;

namespace lifemastermod.Scripts.Cards;

public class MicShadow : AbstractLMCard {
    public MicShadow() : base(2, CardType.Attack, CardRarity.Token, TargetType.AnyEnemy) {}

    public override IEnumerable<CardKeyword> CanonicalKeywords =>
        [..base.CanonicalKeywords, CardKeyword.Retain];

    protected override IEnumerable<IHoverTip> ExtraHoverTips => [HoverTipFactory.FromCard<Tentacles>()];

    protected override IEnumerable<DynamicVar> CanonicalVars => [
        new DamageVar(9, DamageProps.card),
        new CalculationBaseVar(0m),
        new CalculationExtraVar(1m),
        new CalculatedVar("CalculatedHits").WithMultiplier((card, _) => CountTentacles(card.Owner))
    ];

    protected override async Task OnPlay(PlayerChoiceContext choiceContext, CardPlay cardPlay) {
        // The result is cast to int, so any fraction is dropped. When no Tentacles are counted the
        // attack is built with a hit count of 0. Calculate is called before the null check on the
        // target below.
        var hitCount = (int)((CalculatedVar)DynamicVars["CalculatedHits"]).Calculate(cardPlay.Target);
        ArgumentNullException.ThrowIfNull(cardPlay.Target, nameof(cardPlay.Target));
        await DamageCmd.Attack(DynamicVars.Damage.BaseValue)   
            .WithHitCount(hitCount)
            .FromCard(this)
            .Targeting(cardPlay.Target)
            .WithHitFx("vfx/vfx_attack_blunt", null, "blunt_attack.mp3")
            .Execute(choiceContext);
    }

    // --- Tentacles 计数逻辑 ---
    private static int CountTentacles(MegaCrit.Sts2.Core.Entities.Players.Player owner) {
        // Counts by type across AllCards with no pile filter, so upgraded copies count too.
        return owner.PlayerCombatState.AllCards
            .Count(c => c is Tentacles);
    }
    
    /// <summary>
    /// Cost 2 becomes 1 and damage 9 becomes 12; the hit count is unaffected.
    /// </summary>
    protected override void OnUpgrade() {
        EnergyCost.UpgradeBy(-1);
        DynamicVars.Damage.UpgradeValueBy(3m);   
    }
}
