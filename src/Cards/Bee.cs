/*
 * Defines a zero-cost token attack tagged Group that multiplies itself: each time this instance is
 * drawn, a clone goes on top of the discard pile. Playing it damages one enemy. It then uses
 * LDCardLogicUtils to exhaust up to "LDAmount" other same-named cards, and draws in proportion to
 * how many were actually exhausted. The "CalculatedHits" variable is scaled by the count of other
 * live copies.
 */
using BaseLib.Abstracts;
using BaseLib.Utils;
using lifemastermod.Scripts.Action;
using lifemastermod.Scripts.PatchesNModels;
using lifemastermod.Scripts.Power;
using MegaCrit.Sts2.Core.Assets;
using MegaCrit.Sts2.Core.Commands;
using MegaCrit.Sts2.Core.Entities.Cards;
using MegaCrit.Sts2.Core.Entities.Creatures;
using MegaCrit.Sts2.Core.Entities.Orbs;
using MegaCrit.Sts2.Core.GameActions;
using MegaCrit.Sts2.Core.GameActions.Multiplayer;
using MegaCrit.Sts2.Core.HoverTips;
using MegaCrit.Sts2.Core.Localization;
using MegaCrit.Sts2.Core.Localization.DynamicVars;
using MegaCrit.Sts2.Core.Models;
using MegaCrit.Sts2.Core.Nodes;
using MegaCrit.Sts2.Core.Nodes.CommonUi;
using MegaCrit.Sts2.Core.ValueProps;

namespace lifemastermod.Scripts.Cards;

public class Bee() : AbstractLMCard(0, CardType.Attack, CardRarity.Token, TargetType.AnyEnemy)
{
    protected override HashSet<CardTag> CanonicalTags => [LMCardTags.Group];

    public override IEnumerable<CardKeyword> CanonicalKeywords => [.. base.CanonicalKeywords];
    protected override IEnumerable<IHoverTip> ExtraHoverTips =>[HoverTipFactory.FromKeyword(LMCardKeyWords.group)];

    protected override IEnumerable<DynamicVar> CanonicalVars =>
    [
        new DamageVar(7m, DamageProps.card),
        new("LDAmount", 2),
        new DynamicVar("Dr", 1),
        new CalculationBaseVar(1m),
        new CalculationExtraVar(1m),
        new CalculatedVar("CalculatedHits").WithMultiplier((CardModel card, Creature? target) => GetCountOfOtherSameNameCards(card))
    ];

    // 内部成员函数：统计除自己以外，现存的同名卡数量
    private static int GetCountOfOtherSameNameCards(CardModel currentCard)
    {
        if (currentCard == null || currentCard.Owner == null) return 0;

        // Counts cards sharing this card's Id in any pile except Exhaust, skipping this instance
        // and cards with no pile. For example, this Bee plus two in the draw pile and one
        // exhausted gives 2.
        return currentCard.Owner.PlayerCombatState.AllCards.Count(c =>
            c != currentCard &&
            c.Id == currentCard.Id &&
            c.Pile != null &&
            c.Pile.Type != PileType.Exhaust
        );
    }
    protected override async Task OnPlay(PlayerChoiceContext choiceContext, CardPlay cardPlay)
    {
        ArgumentNullException.ThrowIfNull(cardPlay.Target, "cardPlay.Target");
        await DamageCmd.Attack(DynamicVars.Damage.BaseValue)
            .FromCard(this)
            .Targeting(cardPlay.Target)
            .Execute(choiceContext);
        // 1. 先销毁同名牌，拿到真实销毁数
        int consumedCount = await LDCardLogicUtils.ExhaustAllSameNameCards(cardPlay, this, (int)DynamicVars["LDAmount"].BaseValue, choiceContext);

        // 2. 按真实销毁数量补抽，而不是按显示值补抽
        if (consumedCount > 0)
        {
            // The draw count is consumedCount × "Dr", so exhausting 2 copies with Dr 1 draws 2.
            // Nothing is drawn when no copy was exhausted.
            await CardPileCmd.Draw(choiceContext, consumedCount * DynamicVars["Dr"].BaseValue, base.Owner, false);
        }
    }
    public override async Task AfterCardDrawn(PlayerChoiceContext choiceContext, CardModel card, bool fromHandDraw)
    {
        if (card == this)
        {
            CardModel clone = CreateClone();
            // Fires only for this exact instance, so each draw of a Bee seeds one new copy for
            // later.
            CardCmd.PreviewCardPileAdd(await CardPileCmd.AddGeneratedCardToCombat(clone, PileType.Discard, this.Owner, CardPilePosition.Top));
        }
    }

    protected override void OnUpgrade()
    {
        // The upgrade raises damage from 7 to 10 and leaves the exhaust and draw amounts
        // unchanged.
        DynamicVars.Damage.UpgradeValueBy(3m);
    }
}
