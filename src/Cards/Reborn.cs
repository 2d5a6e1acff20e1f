/*
 * An uncommon power card that plays the cast animation and applies RebornPower to its owner, with
 * Re as the amount and this card as the source. It shows the create keyword tooltip, and upgrading
 * only makes the card cost nothing.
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

public class Reborn : AbstractLMCard
{
    public Reborn() : base(
        cost: 1,
        type: CardType.Power,
        rarity: CardRarity.Uncommon,
        target: TargetType.Self,
        showInCardLibrary: true,
        autoAdd: true
    )
    { }
    
    public override IEnumerable<CardKeyword> CanonicalKeywords =>
        base.CanonicalKeywords.Concat([
        ]);

    protected override IEnumerable<IHoverTip> ExtraHoverTips =>
    [
        HoverTipFactory.FromKeyword(LMCardKeyWords.create),
    ];
    
    /// <summary>
    /// Re is 1 and the upgrade does not touch it, so each play applies one stack.
    /// </summary>
    protected override IEnumerable<DynamicVar> CanonicalVars =>
    [
        new DynamicVar("Re", 1),
    ];
    
    
    
    protected override async Task OnPlay(PlayerChoiceContext choiceContext, CardPlay cardPlay)
    {
        // The animation is awaited first, so the cast visual plays before the power is applied.
        await CreatureCmd.TriggerAnim(Owner.Creature, "Cast", Owner.Character.CastAnimDelay); 
        await PowerCmd.Apply<RebornPower>(
            choiceContext,
            Owner.Creature, 
            DynamicVars["Re"].BaseValue,  
            Owner.Creature, 
            this 
        );
    }

    protected override void OnUpgrade()
    {
        // Energy cost drops from 1 to 0.
        EnergyCost.UpgradeBy(-1);
    }
}
