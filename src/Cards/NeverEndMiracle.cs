/*
 * Basic 1-cost attack that deals 11 damage only when the RE deck difference reaches the Repeat
 * value of 1. Through the transcendence interface it maps to NeverEndWish. IceMoonPower adds extra
 * passes, and each pass repeats the same threshold check and hit. The card glows gold under the
 * same condition.
 */
using System.Threading.Tasks;
using BaseLib.Abstracts;
using lifemastermod.Scripts.Action;
using lifemastermod.Scripts.PatchesNModels;
using MegaCrit.Sts2.Core.Commands;
using MegaCrit.Sts2.Core.Entities.Cards;
using MegaCrit.Sts2.Core.GameActions.Multiplayer;
using MegaCrit.Sts2.Core.HoverTips;
using MegaCrit.Sts2.Core.Localization.DynamicVars;
using MegaCrit.Sts2.Core.Models;
using MegaCrit.Sts2.Core.MonsterMoves.Intents;
using MegaCrit.Sts2.Core.ValueProps;

namespace lifemastermod.Scripts.Cards;

public class NeverEndMiracle : AbstractLMCard, ITranscendenceCard {
    public NeverEndMiracle() : base(1, CardType.Attack, CardRarity.Basic, TargetType.AnyEnemy) {}

    protected override HashSet<CardTag> CanonicalTags => [LMCardTags.Create];

    public override IEnumerable<CardKeyword> CanonicalKeywords =>
        [..base.CanonicalKeywords
        ];

    protected override IEnumerable<IHoverTip> ExtraHoverTips =>
        [HoverTipFactory.FromKeyword(LMCardKeyWords.create)];

    protected override IEnumerable<DynamicVar> CanonicalVars =>
    [
        new RepeatVar(1),
        new DamageVar(11, DamageProps.card),
        new REcardsVar("RE", 0m)
    ];

    /// <summary>
    /// This is recomputed on every access. OnPlay reads it once, so all passes use one value.
    /// </summary>
    private int REcount => RECardLogicUtils.GetDeckDifference(this);

    protected override bool ShouldGlowGoldInternal => REcount >= DynamicVars.Repeat.IntValue;

    protected override async Task OnPlay(PlayerChoiceContext choiceContext, CardPlay cardPlay) {
        var times = REcount;
        var passes = 1;
        
        if (Owner.Creature.HasPower<Power.IceMoonPower>()) {
            passes += Owner.Creature.GetPowerAmount<Power.IceMoonPower>();
        }
        // Example: IceMoonPower 2 and REcount 1 give 3 passes, so three separate 11-damage attacks
        // land. With REcount 0 no pass attacks, and the target check is never reached.
        for (var j = 0; j < passes; j++) {
            if (times >= DynamicVars.Repeat.IntValue) {
                ArgumentNullException.ThrowIfNull(cardPlay.Target, nameof(cardPlay.Target));
                await DamageCmd.Attack(DynamicVars.Damage.BaseValue)
                    .FromCard(this)
                    .Targeting(cardPlay.Target)
                    .Execute(choiceContext);
            }
        }
        
    }

    /// <summary>
    /// Damage goes from 11 to 15; the Repeat threshold stays 1.
    /// </summary>
    protected override void OnUpgrade() {
        DynamicVars.Damage.UpgradeValueBy(4m);
    }

    /// <summary>
    /// Returns the shared model from ModelDb for NeverEndWish.
    /// </summary>
    public CardModel GetTranscendenceTransformedCard() => ModelDb.Card<NeverEndWish>();
}
