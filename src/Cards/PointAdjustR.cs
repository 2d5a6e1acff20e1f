/*
 * Defines the exhausting token counterpart to PointAdjustG, which runs ReAction with ReAmount (2).
 * It does this either when picked on PointAdjust's choice screen through OnChosen or when played
 * directly through OnPlay.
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

public class PointAdjustR()
    : AbstractLMCard(0, CardType.Skill, CardRarity.Token, TargetType.Self, true, true),
        AbstractLMCard.IChoosable
{
    private CardModel? _mockSelectedCard;

    public override IEnumerable<CardKeyword> CanonicalKeywords =>
        base.CanonicalKeywords.Concat([CardKeyword.Exhaust]);

    protected override IEnumerable<IHoverTip> ExtraHoverTips =>
        [HoverTipFactory.FromKeyword(LMCardKeyWords.reproduce)];

    protected override IEnumerable<DynamicVar> CanonicalVars
    {
        get
        {
            return
            [
                new DynamicVar("ReAmount", 2m)
            ];
        }
    }

    /// <summary>
    /// This is reached from PointAdjust's choice screen rather than from a play. Its body mirrors
    /// OnPlay, so a change to the effect belongs in both methods.
    /// </summary>
    public async Task OnChosen(PlayerChoiceContext choiceContext)
    {
        var selectAmount = (int)DynamicVars["ReAmount"].BaseValue;
        await ReAction.PerformReAction(choiceContext, Owner, selectAmount);
    }

    protected override async Task OnPlay(PlayerChoiceContext choiceContext, CardPlay cardPlay)
    {
        // The decimal variable is truncated to an int, so 2 passes as 2 and a fractional value
        // would lose its fraction.
        var selectAmount = (int)DynamicVars["ReAmount"].BaseValue;
        await ReAction.PerformReAction(choiceContext, Owner, selectAmount);
    }

    protected override void OnUpgrade()
    {
        // Upgrading only adds Retain, and ReAmount stays at 2.
        AddKeyword(CardKeyword.Retain);
    }
}
