/*
 * Defines a zero-cost uncommon Group skill with no target that spreads copies of itself and pays
 * energy as they pass through the discard pile. Drawing this instance puts one clone, or two when
 * upgraded, on top of the discard pile. Playing it exhausts up to "LDAmount" (99) other same-named
 * copies through LDCardLogicUtils. When a pile change leaves this instance in Discard, it grants 1
 * energy once. hasTriggeredEnergy records that grant, AfterCloned resets it, and _isProcessing
 * blocks re-entry while the grant is awaited.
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
using MegaCrit.Sts2.Core.Entities.Multiplayer;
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

public class Dandelion() : AbstractLMCard(0, CardType.Skill, CardRarity.Uncommon, TargetType.None)
{
    /// <summary>
    /// Once-per-instance flag, set true on the first energy grant and cleared only by AfterCloned.
    /// Later trips to the discard pile by the same instance give nothing.
    /// </summary>
    public bool hasTriggeredEnergy = false;

    // --- 核心增加：确保本 Hook 同一时间只执行一次 ---
    private bool _isProcessing = false; 

    protected override HashSet<CardTag> CanonicalTags => [LMCardTags.Group];

    public override IEnumerable<CardKeyword> CanonicalKeywords => [.. base.CanonicalKeywords];
    protected override IEnumerable<IHoverTip> ExtraHoverTips =>[HoverTipFactory.FromKeyword(LMCardKeyWords.group)];

    protected override IEnumerable<DynamicVar> CanonicalVars =>
    [
        new DynamicVar("LDAmount", 99),
        new DynamicVar("PlatingPower", 2),
        new CalculationBaseVar(1m),
        new CalculationExtraVar(1m),
        new CalculatedVar("CalculatedHits").WithMultiplier((CardModel card, Creature? target) => GetCountOfOtherSameNameCards(card)),
    ];

    // 内部成员函数：统计除自己以外，现存的同名卡数量
    private static int GetCountOfOtherSameNameCards(CardModel currentCard)
    {
        if (currentCard == null || currentCard.Owner == null) return 0;

        return currentCard.Owner.PlayerCombatState.AllCards.Count(c =>
            c != currentCard &&
            c.Id == currentCard.Id &&
            c.Pile != null &&
            c.Pile.Type != PileType.Exhaust
        );
    }
    protected override async Task OnPlay(PlayerChoiceContext choiceContext, CardPlay cardPlay)
    {

        // 1. 先销毁同名牌，拿到真实销毁数
        int consumedCount = await LDCardLogicUtils.ExhaustAllSameNameCards(cardPlay, this, (int)DynamicVars["LDAmount"].BaseValue, choiceContext);

    }
    public override async Task AfterCardDrawn(PlayerChoiceContext choiceContext, CardModel card, bool fromHandDraw)
    {
        if (card == this)
        {
            CardModel clone = CreateClone();
            CardCmd.PreviewCardPileAdd(await CardPileCmd.AddGeneratedCardToCombat(clone, PileType.Discard, this.Owner, CardPilePosition.Top));
            // An upgraded copy adds a second clone, so each draw grows the pool by two instead of
            // one.
            if(IsUpgraded)
            {
                CardModel secondClone = CreateClone();
                CardCmd.PreviewCardPileAdd(await CardPileCmd.AddGeneratedCardToCombat(secondClone, PileType.Discard, this.Owner, CardPilePosition.Top));
            }
        }
    }

    protected override void AfterCloned()
    {
        base.AfterCloned();
        hasTriggeredEnergy = false; // 克隆体重新回来能量可用
    }

    // 打出牌堆变更时
    public override async Task AfterCardChangedPiles(CardModel card, PileType oldPileType, AbstractModel source)
    {
        // 1. 严格匹配卡牌实例，并确认当前未在处理中
        if (card != this || _isProcessing) return;

        // 2. 确保核心数据类已加载
        if (CombatState == null || Owner == null) return;

        // 3. 检查目标牌堆类型：进入弃牌堆 (Discard)
        PileType currentPileType = Pile?.Type ?? PileType.None;
        
        // Checks the pile the card is in now rather than oldPileType, so only moves that end in
        // Discard count. A card with no pile maps to None and is ignored.
        if (currentPileType == PileType.Discard)
        {
            if(hasTriggeredEnergy == false)
            {
                _isProcessing = true;
                try
                {
                    // The flag is set before awaiting, so a grant that throws is not retried on a
                    // later move.
                    hasTriggeredEnergy = true; // 标记已为“本实例”产生收益
                    var context = new HookPlayerChoiceContext(
                        Owner,
                        Owner.NetId,
                        GameActionType.CombatPlayPhase
                    );

                    if(context != null)
                    {
                        await PlayerCmd.GainEnergy(1, Owner);
                    }
                }
                catch (Exception ex)
                {
                    // Errors are logged and swallowed, so a failed grant does not propagate out of
                    // the hook.
                    Godot.GD.PrintErr("[Sardine Error]: " + ex.Message);
                }
                finally
                {
                    _isProcessing = false;
                }
            }
        }
    }

    protected override void OnUpgrade()
    {
    }
}
