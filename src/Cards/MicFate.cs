/*
 * Defines an Innate power card that plays a cast animation and applies 1 stack of MicFatePower to
 * its owner, with this card as the source. Upgrading lowers its energy cost.
 */
using lifemastermod.Scripts.PatchesNModels;
using MegaCrit.Sts2.Core.Commands;
using MegaCrit.Sts2.Core.Entities.Cards;
using MegaCrit.Sts2.Core.GameActions.Multiplayer;
using MegaCrit.Sts2.Core.HoverTips;
using MegaCrit.Sts2.Core.Localization.DynamicVars;
using MegaCrit.Sts2.Core.Models;

namespace lifemastermod.Scripts.Cards;

public class MicFate() : AbstractLMCard(
    2,
    CardType.Power,
    CardRarity.Rare,
    TargetType.Self,
    true,
    true)
{
    public override IEnumerable<CardKeyword> CanonicalKeywords => base.CanonicalKeywords
        .Concat([CardKeyword.Innate]);

    protected override IEnumerable<IHoverTip> ExtraHoverTips => [HoverTipFactory.FromKeyword(LMCardKeyWords.reproduce)];

    protected override IEnumerable<DynamicVar> CanonicalVars =>
    [
        new DynamicVar("AaDarkTide", 1)
    ];
    protected override async Task OnPlay(PlayerChoiceContext choiceContext, CardPlay cardPlay)
    {
        
        await CreatureCmd.TriggerAnim(Owner.Creature, "Cast",
            Owner.Character.CastAnimDelay);
        
        await PowerCmd.Apply<Power.MicFatePower>(choiceContext, Owner.Creature, DynamicVars["AaDarkTide"].BaseValue, Owner.Creature, this);
    }
    protected override void OnUpgrade()
    {
        // The cost drops from 2 to 1.
        EnergyCost.UpgradeBy(-1);
    }
}
