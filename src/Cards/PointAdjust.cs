/*
 * Defines a zero-cost basic skill that offers a choice between the two PointAdjust token cards. It
 * runs the picked card's OnChosen effect directly instead of playing it, then plays the owner's
 * cast animation.
 */
using System.Threading.Tasks;
using lifemastermod.Scripts.PatchesNModels;
using MegaCrit.Sts2.Core.Commands;
using MegaCrit.Sts2.Core.Entities.Cards;
using MegaCrit.Sts2.Core.GameActions.Multiplayer;
using MegaCrit.Sts2.Core.HoverTips;
using MegaCrit.Sts2.Core.Localization.DynamicVars;
using MegaCrit.Sts2.Core.Models;

namespace lifemastermod.Scripts.Cards;

public class PointAdjust()
    : AbstractLMCard(0, CardType.Skill, CardRarity.Basic, TargetType.Self, true, true)
{
    protected override IEnumerable<IHoverTip> ExtraHoverTips =>
    [
        HoverTipFactory.FromKeyword(LMCardKeyWords.reproduce),
        HoverTipFactory.FromKeyword(LMCardKeyWords.grow)
    ];

    private CardModel? _mockSelectedCard;

    protected override IEnumerable<DynamicVar> CanonicalVars => [];


    protected override async Task OnPlay(PlayerChoiceContext choiceContext, CardPlay cardPlay)
    {
        // Both options are created anew from their canonical models for this owner on each play.
        var choices = new List<CardModel>
        {
            CombatState.CreateCard(ModelDb.Card<PointAdjustR>(), base.Owner),
            CombatState.CreateCard(ModelDb.Card<PointAdjustG>(), base.Owner)
        };
        var selected = await CardSelectCmd.FromChooseACardScreen(choiceContext, choices, base.Owner);

        // 执行选中卡的逻辑
        if (selected is IChoosable choosable)
        {
            await choosable.OnChosen(choiceContext);
        }

        await CreatureCmd.TriggerAnim(Owner.Creature, "Cast", Owner.Character.CastAnimDelay);
    }

    protected override void OnUpgrade()
    {
        // Upgrading only adds Retain. The choice and its effects stay the same.
        AddKeyword(CardKeyword.Retain);
    }
}
