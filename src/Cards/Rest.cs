/*
 * A free common skill that draws two cards for its owner and then applies RestPower, with the
 * amount from HT and this card as the source.
 */
using MegaCrit.Sts2.Core.Commands;
using MegaCrit.Sts2.Core.Entities.Cards;
using MegaCrit.Sts2.Core.GameActions.Multiplayer;
using MegaCrit.Sts2.Core.HoverTips;
using MegaCrit.Sts2.Core.Localization.DynamicVars;
using MegaCrit.Sts2.Core.Models;
using lifemastermod.Scripts.PatchesNModels;
using lifemastermod.Scripts.Power;

namespace lifemastermod.Scripts.Cards;

public class Rest : AbstractLMCard
{
    public Rest() : base(
        cost: 0,
        type: CardType.Skill,
        rarity: CardRarity.Common,
        target: TargetType.Self,
        showInCardLibrary: true,
        autoAdd: true
    )
    { }

    protected override IEnumerable<IHoverTip> ExtraHoverTips =>
    [
        HoverTipFactory.FromKeyword(LMCardKeyWords.group),
    ];
    
    protected override IEnumerable<DynamicVar> CanonicalVars =>
    [
        new DynamicVar("HT", 2)
    ];
    
    protected override async Task OnPlay(PlayerChoiceContext choiceContext, CardPlay cardPlay)
    {
        // The draw count is a literal 2 and is not tied to any dynamic variable, so upgrades never
        // change it.
        await CardPileCmd.Draw(choiceContext, 2, Owner);
        
        await PowerCmd.Apply<RestPower>(
            choiceContext,
            Owner.Creature, 
            DynamicVars["HT"].BaseValue,  
            Owner.Creature, 
            this 
        );
    }

    /// <summary>
    /// Upgrading lowers HT, so the RestPower amount goes from 2 to 1.
    /// </summary>
    protected override void OnUpgrade() => DynamicVars["HT"].UpgradeValueBy(-1);
}
