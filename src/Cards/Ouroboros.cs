/*
 * Uncommon 0-cost skill that draws Dr3 cards and then applies 1 NoDrawPower. It does this only
 * when the RE deck difference is at least Dr or at most Dr2; values in between do nothing.
 * IceMoonPower adds passes that repeat that check. Upgrading adds Innate and changes no numbers.
 */
using System.Threading.Tasks;
using lifemastermod.Scripts.Action;
using lifemastermod.Scripts.PatchesNModels;
using MegaCrit.Sts2.Core.Commands;
using MegaCrit.Sts2.Core.Entities.Cards;
using MegaCrit.Sts2.Core.GameActions.Multiplayer;
using MegaCrit.Sts2.Core.HoverTips;
using MegaCrit.Sts2.Core.Localization.DynamicVars;
using MegaCrit.Sts2.Core.Models;
using MegaCrit.Sts2.Core.Models.Powers;
using MegaCrit.Sts2.Core.MonsterMoves.Intents;

namespace lifemastermod.Scripts.Cards;

public class Ouroboros : AbstractLMCard {
    public Ouroboros() : base(0, CardType.Skill, CardRarity.Uncommon, TargetType.Self) {}

    protected override HashSet<CardTag> CanonicalTags => [LMCardTags.Create];

    public override IEnumerable<CardKeyword> CanonicalKeywords =>
        [..base.CanonicalKeywords
        ];

    protected override IEnumerable<IHoverTip> ExtraHoverTips =>
        [HoverTipFactory.FromKeyword(LMCardKeyWords.create)];

    protected override IEnumerable<DynamicVar> CanonicalVars => [
        new DynamicVar("Dr", 8m),
        new DynamicVar("Dr2", 3m),
        new DynamicVar("Dr3", 9m),
        new REcardsVar("RE", 0m)
    ];

    private int REcount => RECardLogicUtils.GetDeckDifference(this);

    /// <summary>
    /// Same two-sided condition as OnPlay. Example: with Dr 8 and Dr2 3, counts 0 to 3 or 8 and up
    /// glow, and 4 to 7 do not.
    /// </summary>
    protected override bool ShouldGlowGoldInternal => REcount >= DynamicVars["Dr"].BaseValue || REcount <= DynamicVars["Dr2"].BaseValue;

    protected override async Task OnPlay(PlayerChoiceContext choiceContext, CardPlay cardPlay) {
        var times = REcount;
        var passes = 1;
        if (Owner.Creature.HasPower<Power.IceMoonPower>()) {
            passes += Owner.Creature.GetPowerAmount<Power.IceMoonPower>();
        }
        for (var j = 0; j < passes; j++) {
            // times is fixed before the loop, so once the condition holds every pass repeats both
            // steps. Example: IceMoonPower 1 gives two draw calls of 9 and two NoDrawPower
            // applications of 1.
            if (times >= DynamicVars["Dr"].BaseValue || times <= DynamicVars["Dr2"].BaseValue) {
                await CardPileCmd.Draw(choiceContext, DynamicVars["Dr3"].BaseValue,Owner);
                await PowerCmd.Apply<NoDrawPower>(choiceContext,Owner.Creature,1m,Owner.Creature, this); 
            }
        }
    }

    /// <summary>
    /// Innate is the only upgrade effect, so the card starts combat in the opening hand.
    /// </summary>
    protected override void OnUpgrade() {
        AddKeyword(CardKeyword.Innate);
    }
}
