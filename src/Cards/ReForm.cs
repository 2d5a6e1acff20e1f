/*
 * An ancient power card with Retain and Innate that plays the owner's cast animation and then
 * applies ReFormPower to the owner. It uses AaDarkTide as the amount and this card as the source.
 * Its tooltip list adds the Exhaust keyword, and upgrading only lowers the energy cost.
 */
using System.Linq;
using MegaCrit.Sts2.Core.Commands;
using MegaCrit.Sts2.Core.Entities.Cards;
using MegaCrit.Sts2.Core.GameActions.Multiplayer;
using MegaCrit.Sts2.Core.HoverTips;
using MegaCrit.Sts2.Core.Localization.DynamicVars;
using MegaCrit.Sts2.Core.Models;
using lifemastermod.Scripts.PatchesNModels;
using lifemastermod.Scripts.Power;

namespace lifemastermod.Scripts.Cards;

public class ReForm : AbstractLMCard
{
    public ReForm() : base(
        cost: 2,
        type: CardType.Power,
        rarity: CardRarity.Ancient,
        target: TargetType.Self,
        showInCardLibrary: true,
        autoAdd: true
    )
    { }
    
    /// <summary>
    /// Retain and Innate are added to whatever the base class supplies, so the card has them both
    /// before and after upgrade.
    /// </summary>
    public override IEnumerable<CardKeyword> CanonicalKeywords =>
        base.CanonicalKeywords.Concat([
            CardKeyword.Retain,
            CardKeyword.Innate
        ]);

    protected override IEnumerable<IHoverTip> ExtraHoverTips => new[]
    {
        HoverTipFactory.FromKeyword(CardKeyword.Exhaust),
    };
    
    protected override IEnumerable<DynamicVar> CanonicalVars =>
    [
        new DynamicVar("AaDarkTide", 1)
    ];
    
    protected override async Task OnPlay(PlayerChoiceContext choiceContext, CardPlay cardPlay)
    {
        await CreatureCmd.TriggerAnim(Owner.Creature, "Cast", Owner.Character.CastAnimDelay); 
        // AaDarkTide is 1, so each play applies one stack.
        await PowerCmd.Apply<ReFormPower>(
            choiceContext,
            Owner.Creature, 
            DynamicVars["AaDarkTide"].BaseValue,  
            Owner.Creature, 
            this 
        );
    }

    protected override void OnUpgrade()
    {
        // Energy cost drops from 2 to 1.
        EnergyCost.UpgradeBy(-1);
    }
}
