/*
 * Ancient 1-cost attack that hits one enemy twice for 15. Then, if the RE deck difference is at
 * least 1, it adds Dr random cards from the RE list to hand. IceMoonPower adds extra generation
 * passes, each with the same check, but the attack itself runs once. NeverEndMiracle transforms
 * into this card.
 */
using System.Threading.Tasks;
using lifemastermod.Scripts.Action;
using lifemastermod.Scripts.PatchesNModels;
using MegaCrit.Sts2.Core.Commands;
using MegaCrit.Sts2.Core.Entities.Cards;
using MegaCrit.Sts2.Core.Factories;
using MegaCrit.Sts2.Core.GameActions.Multiplayer;
using MegaCrit.Sts2.Core.HoverTips;
using MegaCrit.Sts2.Core.Localization.DynamicVars;
using MegaCrit.Sts2.Core.Models;
using MegaCrit.Sts2.Core.MonsterMoves.Intents;
using MegaCrit.Sts2.Core.Nodes.CommonUi;
using MegaCrit.Sts2.Core.ValueProps;

namespace lifemastermod.Scripts.Cards;

public class NeverEndWish : AbstractLMCard {
    public NeverEndWish() : base(1, CardType.Attack, CardRarity.Ancient, TargetType.AnyEnemy) {}

    protected override HashSet<CardTag> CanonicalTags => [LMCardTags.Create];

    public override IEnumerable<CardKeyword> CanonicalKeywords =>
        [..base.CanonicalKeywords
        ];

    protected override IEnumerable<IHoverTip> ExtraHoverTips =>
        [HoverTipFactory.FromKeyword(LMCardKeyWords.create)];

    protected override IEnumerable<DynamicVar> CanonicalVars => [
        new RepeatVar(2),
        new DamageVar(15, DamageProps.card),
        new REcardsVar("RE", 0m),
        new DynamicVar("Dr", 2m)
    ];

    private int REcount => RECardLogicUtils.GetDeckDifference(this);

    /// <summary>
    /// The glow uses a literal 1, the same threshold as OnPlay, because Repeat here is the hit
    /// count rather than a threshold.
    /// </summary>
    protected override bool ShouldGlowGoldInternal => REcount >= 1;

    protected override async Task OnPlay(PlayerChoiceContext choiceContext, CardPlay cardPlay) {
        ArgumentNullException.ThrowIfNull(cardPlay.Target, nameof(cardPlay.Target));
        await DamageCmd.Attack(DynamicVars.Damage.BaseValue)
            .WithHitCount(DynamicVars.Repeat.IntValue)
            .FromCard(this)
            .Targeting(cardPlay.Target)
            .WithHitFx("vfx/vfx_attack_slash")
            .Execute(choiceContext);
        
        // Read once after the attack and reused for every pass.
        var times = REcount;
        var passes = 1;
        if (Owner.Creature.HasPower<Power.IceMoonPower>()) {
            passes += Owner.Creature.GetPowerAmount<Power.IceMoonPower>();
        }
        for (var j = 0; j < passes; j++) {
            if (times >= 1) {
                // The pool is fetched each pass, and the combat card generation RNG picks Dr cards
                // from it. Example: IceMoonPower 1 and Dr 2 give two passes and 4 cards; after
                // upgrade it is 8.
                var pool = LMList.GetREList();
                var cards = CardFactory.GetForCombat(Owner, pool, (int)DynamicVars["Dr"].BaseValue,Owner.RunState.Rng.CombatCardGeneration);
                foreach (var card in cards) {
                    CardCmd.PreviewCardPileAdd(await CardPileCmd.AddGeneratedCardToCombat(card, PileType.Hand, Owner), 1.2f,
                        CardPreviewStyle.HorizontalLayout);
                }
            }
        }
    }

    /// <summary>
    /// Damage goes from 15 to 17 and cards per pass from 2 to 4.
    /// </summary>
    protected override void OnUpgrade() {
        DynamicVars.Damage.UpgradeValueBy(2);
        DynamicVars["Dr"].UpgradeValueBy(2);
    }
}
