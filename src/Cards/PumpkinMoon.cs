/*
 * A rare power card that plays the owner's cast animation and then applies PumpkinMoonPower to the
 * owner. The stack amount comes from HT, and the card is recorded as the source. Upgrading keeps
 * that amount and only lowers the energy cost.
 */
using MegaCrit.Sts2.Core.HoverTips;
using MegaCrit.Sts2.Core.Localization.DynamicVars;
using lifemastermod.Scripts.PatchesNModels;
using lifemastermod.Scripts.Power;
using MegaCrit.Sts2.Core.Commands;
using MegaCrit.Sts2.Core.Entities.Cards;
using MegaCrit.Sts2.Core.Entities.Creatures;
using MegaCrit.Sts2.Core.GameActions.Multiplayer;
using MegaCrit.Sts2.Core.Models;
using MegaCrit.Sts2.Core.Models.Characters;

namespace lifemastermod.Scripts.Cards;

public class PumpkinMoon : AbstractLMCard
{
    public PumpkinMoon() : base(
        cost: 3,
        type: CardType.Power,
        rarity: CardRarity.Rare,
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
        HoverTipFactory.FromKeyword(LMCardKeyWords.group)
    ];
    
    /// <summary>
    /// HT sets the PumpkinMoonPower amount: 6 stacks, and the upgrade does not change it.
    /// </summary>
    protected override IEnumerable<DynamicVar> CanonicalVars =>
    [
        new DynamicVar("HT", 6)
    ];
    
    
    
    protected override async Task OnPlay(PlayerChoiceContext choiceContext, CardPlay cardPlay)
    {
        // The animation is awaited with the character's cast delay before the power is applied, so
        // the visual comes before the effect.
        await CreatureCmd.TriggerAnim(Owner.Creature, "Cast", Owner.Character.CastAnimDelay); 
        await PowerCmd.Apply<PumpkinMoonPower>(
            choiceContext,
            Owner.Creature, 
            DynamicVars["HT"].BaseValue,  
            Owner.Creature, 
            this 
        );
    }

    protected override void OnUpgrade()
    {
        // Energy cost goes from 3 to 2.
        EnergyCost.UpgradeBy(-1);
    }
}
