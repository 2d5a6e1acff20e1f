/*
 * Defines an exhausting token that runs the GrowAction transform with GrowAmount (2). The same
 * transform runs whether the card is picked on PointAdjust's choice screen through OnChosen or
 * played from a pile through OnPlay.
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

namespace lifemastermod.Scripts.Cards;

public class PointAdjustG()
    : AbstractLMCard(0, CardType.Skill, CardRarity.Token, TargetType.Self, true, true),
        AbstractLMCard.IChoosable
{
    private CardModel? _mockSelectedCard;

    public override IEnumerable<CardKeyword> CanonicalKeywords =>
        base.CanonicalKeywords.Concat([CardKeyword.Exhaust]);

    protected override IEnumerable<IHoverTip> ExtraHoverTips =>
        [HoverTipFactory.FromKeyword(LMCardKeyWords.grow)];

    protected override IEnumerable<DynamicVar> CanonicalVars
    {
        get
        {
            return
            [
                new DynamicVar("GrowAmount", 2m)
            ];
        }
    }

    /// <summary>
    /// PointAdjust's choice screen calls this in place of a play. Its body mirrors OnPlay, so any
    /// change to the grow effect belongs in both methods.
    /// </summary>
    public async Task OnChosen(PlayerChoiceContext choiceContext)
    {
        var selectAmount = (int)DynamicVars["GrowAmount"].BaseValue;
        var successCount = await GrowAction.PerformGrowTransform(choiceContext, Owner, selectAmount);
    }

    protected override async Task OnPlay(PlayerChoiceContext choiceContext, CardPlay cardPlay)
    {
        // The decimal variable is truncated to an int, so 2 passes as 2 and a fractional value
        // would lose its fraction.
        var selectAmount = (int)DynamicVars["GrowAmount"].BaseValue;
        var successCount = await GrowAction.PerformGrowTransform(choiceContext, Owner, selectAmount);
    }

    protected override void OnUpgrade()
    {
        // Upgrading adds Retain but leaves GrowAmount at 2.
        AddKeyword(CardKeyword.Retain);
    }
}
