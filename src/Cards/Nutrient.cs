/*
 * Rare 0-cost Power card that plays the owner's cast animation and then applies FeelNoPainPower to
 * the owner with amount Dr. The animation is awaited first, so the power is applied after it
 * finishes.
 */
using System.Threading.Tasks;
using lifemastermod.Scripts.PatchesNModels;
using MegaCrit.Sts2.Core.Commands;
using MegaCrit.Sts2.Core.Entities.Cards;
using MegaCrit.Sts2.Core.GameActions.Multiplayer;
using MegaCrit.Sts2.Core.HoverTips;
using MegaCrit.Sts2.Core.Localization.DynamicVars;
using MegaCrit.Sts2.Core.Models.Powers;
using MegaCrit.Sts2.Core.MonsterMoves.Intents;

namespace lifemastermod.Scripts.Cards;

public class Nutrient : AbstractLMCard {
    public Nutrient() : base(0, CardType.Power, CardRarity.Rare, TargetType.Self) {}

    public override IEnumerable<CardKeyword> CanonicalKeywords =>
        [..base.CanonicalKeywords
        ];

    protected override IEnumerable<IHoverTip> ExtraHoverTips =>
        [HoverTipFactory.FromKeyword(CardKeyword.Exhaust)];

    protected override IEnumerable<DynamicVar> CanonicalVars => [
        new DynamicVar("Dr", 3m)
    ];

    protected override async Task OnPlay(PlayerChoiceContext choiceContext, CardPlay cardPlay) {
        await CreatureCmd.TriggerAnim(Owner.Creature, "Cast", Owner.Character.CastAnimDelay);

        // The amount is Dr, which is 3, or 4 after upgrade. The owner is both target and source.
        await PowerCmd.Apply<FeelNoPainPower>(choiceContext, Owner.Creature, DynamicVars["Dr"].BaseValue, Owner.Creature, this);
    }

    /// <summary>
    /// Raises the FeelNoPainPower amount from 3 to 4.
    /// </summary>
    protected override void OnUpgrade() {
        DynamicVars["Dr"].UpgradeValueBy(1m);
    }
}
