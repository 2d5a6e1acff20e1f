/*
 * Defines a one-cost uncommon attack tagged Group that puts a clone of itself on top of the
 * discard pile whenever this instance is drawn. Playing it damages one enemy and draws "Dr" cards.
 * It then exhausts up to "LDAmount" other same-named copies through LDCardLogicUtils, and draws
 * "Dr" again only if at least one copy was exhausted. "CalculatedHits" is scaled by the count of
 * other copies still in play.
 */
using BaseLib.Abstracts;
using BaseLib.Utils;
using lifemastermod.Scripts.Action;
using lifemastermod.Scripts.PatchesNModels;
using MegaCrit.Sts2.Core.Assets;
using MegaCrit.Sts2.Core.Commands;
using MegaCrit.Sts2.Core.Entities.Cards;
using MegaCrit.Sts2.Core.Entities.Creatures;
using MegaCrit.Sts2.Core.Entities.Orbs;
using MegaCrit.Sts2.Core.Events.Custom.CrystalSphere;
using MegaCrit.Sts2.Core.GameActions;
using MegaCrit.Sts2.Core.GameActions.Multiplayer;
using MegaCrit.Sts2.Core.HoverTips;
using MegaCrit.Sts2.Core.Localization;
using MegaCrit.Sts2.Core.Localization.DynamicVars;
using MegaCrit.Sts2.Core.Models;
using MegaCrit.Sts2.Core.Nodes;
using MegaCrit.Sts2.Core.ValueProps;
using MegaCrit.Sts2.Core.Nodes.CommonUi;

namespace lifemastermod.Scripts.Cards;

public class Cheetah() : AbstractLMCard(1, CardType.Attack, CardRarity.Uncommon, TargetType.AnyEnemy)
{
    protected override HashSet<CardTag> CanonicalTags => [LMCardTags.Group];

    public override IEnumerable<CardKeyword> CanonicalKeywords => [.. base.CanonicalKeywords];
    protected override IEnumerable<IHoverTip> ExtraHoverTips =>[HoverTipFactory.FromKeyword(LMCardKeyWords.group)];

    protected override IEnumerable<DynamicVar> CanonicalVars =>
    [
        new DamageVar(6m, DamageProps.card),
        new("LDAmount", 6),
        new DynamicVar("Dr", 2),
        new CalculationBaseVar(1m),
        new CalculationExtraVar(1m),
        new CalculatedVar("CalculatedHits").WithMultiplier((CardModel card, Creature? target) => GetCountOfOtherSameNameCards(card)),
    ];

    // 内部成员函数：统计除自己以外，现存的同名卡数量
    private static int GetCountOfOtherSameNameCards(CardModel currentCard)
    {
        if (currentCard == null || currentCard.Owner == null) return 0;

        // Counts cards with the same Id outside the Exhaust pile, excluding this instance and
        // cards with no pile. The result feeds the "CalculatedHits" multiplier.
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
        // This first draw of 2 always happens, whatever the exhaust step later finds. It runs
        // before that step.
        await CardPileCmd.Draw(choiceContext, DynamicVars["Dr"].BaseValue, base.Owner, false);
        // 1. 先销毁同名牌，拿到真实销毁数
        int consumedCount = await LDCardLogicUtils.ExhaustAllSameNameCards(cardPlay, this, (int)DynamicVars["LDAmount"].BaseValue, choiceContext);

        // 2. 有销毁时再补抽一次
        if (consumedCount > 0)
        {
            // The bonus is flat, not per copy: exhausting 1 copy or 6 copies both add 2 more, for
            // 4 draws in total.
            await CardPileCmd.Draw(choiceContext, DynamicVars["Dr"].BaseValue, base.Owner, false);
        }
    }
    public override async Task AfterCardDrawn(PlayerChoiceContext choiceContext, CardModel card, bool fromHandDraw)
    {
        if (card == this)
        {
            CardModel clone = CreateClone();
            CardCmd.PreviewCardPileAdd(await CardPileCmd.AddGeneratedCardToCombat(clone, PileType.Discard, this.Owner, CardPilePosition.Top));
        }
    }
    protected override void OnUpgrade()
    {
        // The upgrade raises damage from 6 to 10.
        DynamicVars.Damage.UpgradeValueBy(4m);
    }
}
