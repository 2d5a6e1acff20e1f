/*
 * Rare Power card with cost -1 that cannot be played and whose OnPlay is empty. It carries only
 * the Create tag and an RE ghost variable of 10, so nothing in this class acts on its own.
 * Upgrading adds Retain.
 */
using System.Threading.Tasks;
using lifemastermod.Scripts.Action;
using lifemastermod.Scripts.PatchesNModels;
using MegaCrit.Sts2.Core.Entities.Cards;
using MegaCrit.Sts2.Core.GameActions.Multiplayer;
using MegaCrit.Sts2.Core.HoverTips;
using MegaCrit.Sts2.Core.Localization.DynamicVars;
using MegaCrit.Sts2.Core.Models;
using MegaCrit.Sts2.Core.MonsterMoves.Intents;

namespace lifemastermod.Scripts.Cards;

public class MirrorElf : AbstractLMCard {
    public MirrorElf() : base(-1, CardType.Power, CardRarity.Rare, TargetType.Self) {}

    protected override HashSet<CardTag> CanonicalTags => [LMCardTags.Create];
    
    public override IEnumerable<CardKeyword> CanonicalKeywords =>
        [..base.CanonicalKeywords
        ];
    
    protected override IEnumerable<IHoverTip> ExtraHoverTips =>
        [HoverTipFactory.FromKeyword(CardKeyword.Unplayable)];

    /// <summary>
    /// Returning false keeps the empty OnPlay from being reached through a normal play.
    /// </summary>
    protected override bool IsPlayable => false;

    protected override IEnumerable<DynamicVar> CanonicalVars => [
       new REcardsGhostVar("RE", 10m)
    ];
    
    protected override async Task OnPlay(PlayerChoiceContext choiceContext, CardPlay cardPlay) {
    }

    /// <summary>
    /// The upgrade changes no numbers; it only adds Retain so the card stays in hand at end of
    /// turn.
    /// </summary>
    protected override void OnUpgrade() {
        AddKeyword(CardKeyword.Retain);
    }
    
}
