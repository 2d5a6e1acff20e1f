/*
 * A free skill that first runs the shared re-action for the owner, asking for as many as ReAmount
 * says, and then gives the owner one stack of ProsperousCrownPower with this card as source. Both
 * steps are awaited in turn, so the power is applied only after the re-action has finished.
 */
using System.Linq;
using lifemastermod.Scripts.Action;
using lifemastermod.Scripts.PatchesNModels;
using lifemastermod.Scripts.Power;
using MegaCrit.Sts2.Core.Commands;
using MegaCrit.Sts2.Core.Entities.Cards;
using MegaCrit.Sts2.Core.GameActions.Multiplayer;
using MegaCrit.Sts2.Core.HoverTips;
using MegaCrit.Sts2.Core.Localization.DynamicVars;
using MegaCrit.Sts2.Core.Models;

namespace lifemastermod.Scripts.Cards;

public class ProsperousCrown : AbstractLMCard
{
    private CardModel? _mockSelectedCard = null;
    
    public ProsperousCrown() : base(
        cost: 0,
        type: CardType.Skill,
        rarity: CardRarity.Uncommon,
        target: TargetType.Self,
        showInCardLibrary: true,
        autoAdd: true
    ) { }

    /// <summary>
    /// Adds nothing to the base keywords; Retain is added only through OnUpgrade.
    /// </summary>
    public override IEnumerable<CardKeyword> CanonicalKeywords =>
        base.CanonicalKeywords.Concat([
        ]);

    protected override IEnumerable<IHoverTip> ExtraHoverTips =>
    [
        HoverTipFactory.FromKeyword(LMCardKeyWords.reproduce),
    ];
    
    protected override IEnumerable<DynamicVar> CanonicalVars =>
    [
        new DynamicVar("ReAmount", 1)
    ];

    protected override async Task OnPlay(PlayerChoiceContext choiceContext, CardPlay cardPlay)
    {
        // ReAmount starts at 1 and OnUpgrade leaves it alone, so 1 is passed here.
        var selectAmount = (int)DynamicVars["ReAmount"].BaseValue;
        await ReAction.PerformReAction(choiceContext, Owner, selectAmount);
        // The stack count is a literal 1 and is not read from any dynamic variable.
        await PowerCmd.Apply<ProsperousCrownPower>(
            choiceContext,
            Owner.Creature, 
            1,  
            Owner.Creature, 
            this 
        );
    }
    
    protected override void OnUpgrade()
    {
        AddKeyword(CardKeyword.Retain);
    }
}
