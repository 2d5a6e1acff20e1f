/*
 * A skill whose effect comes from a pile-change hook rather than from being played. Whenever this
 * card lands in the discard pile, it moves up to Dr random non-Status, non-Curse cards from the
 * owner's exhaust pile to the top of the hand. A reentrancy flag blocks nested triggers while the
 * move is in progress, and errors are printed instead of being thrown.
 */
using System;
using System.Collections.Generic;
using BaseLib.Abstracts;
using MegaCrit.Sts2.Core.Assets;
using MegaCrit.Sts2.Core.Bindings.MegaSpine;
using lifemastermod.Scripts.Character;
using lifemastermod.Scripts.Power;
using MegaCrit.Sts2.Core.Entities.Creatures;
using MegaCrit.Sts2.Core.Entities.Multiplayer;
using MegaCrit.Sts2.Core.Entities.Powers;
using MegaCrit.Sts2.Core.HoverTips;
using MegaCrit.Sts2.Core.Localization;
using MegaCrit.Sts2.Core.Localization.DynamicVars;
using MegaCrit.Sts2.Core.Logging;
using MegaCrit.Sts2.Core.Models;
using MegaCrit.Sts2.Core.Nodes.Combat;
using MegaCrit.Sts2.Core.Nodes.Debug.Multiplayer;
using MegaCrit.Sts2.Core.Nodes.Rewards;
using MegaCrit.Sts2.Core.Nodes.Screens.MainMenu;
using MegaCrit.Sts2.Core.ValueProps;
using MegaCrit.Sts2.Core.Entities.Cards;
using MegaCrit.Sts2.Core.GameActions;
using MegaCrit.Sts2.Core.GameActions.Multiplayer;
using MegaCrit.Sts2.Core.Models.Cards;
using MegaCrit.Sts2.addons.mega_text;
using MegaCrit.Sts2.Core.Commands;
using System.Threading.Tasks;
using MegaCrit.Sts2.Core.Nodes.Cards;
using MegaCrit.Sts2.Core.Entities.Relics;
using MegaCrit.Sts2.Core.Random;
using MegaCrit.Sts2.Core.Models.Powers;
using lifemastermod.Scripts.PatchesNModels;
using lifemastermod.Scripts.Action;
using MegaCrit.Sts2.Core.Combat;
using MegaCrit.Sts2.Core.Entities.Players;
using System.Linq;
using Godot;

namespace lifemastermod.Scripts.Cards;

public class FateStarDrag() : AbstractLMCard(
    2, CardType.Skill, CardRarity.Uncommon, target: TargetType.Self, true,
    true)
{
    /// <summary>
    /// The Group tag lets other cards and logic that check LMCardTags.Group recognize this card.
    /// </summary>
    protected override HashSet<CardTag> CanonicalTags => [LMCardTags.Group];
    public override IEnumerable<CardKeyword> CanonicalKeywords =>
    [
        ..base.CanonicalKeywords
    ];
    protected override IEnumerable<DynamicVar> CanonicalVars =>
    [
        new DamageVar(3, DamageProps.card),
        new DynamicVar("Dr", 2m)
    ];

    

    // --- 回收邏輯：從消耗墳墓撈回卡牌到手牌 ---
    private bool _isProcessing = false;
    /// <summary>
    /// The hook runs for every card that changes piles, so it first narrows the work to moves of
    /// this card only.
    /// </summary>
    public override async Task AfterCardChangedPiles(CardModel card, PileType oldPileType, AbstractModel? source)
    {
        // The guard flag is checked first, so a pile change that fires while cards are being moved
        // cannot start a second retrieval.
        if (card != this || _isProcessing) return;
        if (CombatState == null || Owner == null) return;

        // A card with no pile counts as None, so only a move that ends in the discard pile starts
        // a retrieval, whatever pile it came from.
        PileType currentPileType = this.Pile?.Type ?? PileType.None;
        if (currentPileType == PileType.Discard)
        {
            _isProcessing = true;
            try
            {
                HookPlayerChoiceContext? context = new HookPlayerChoiceContext(this.Owner, this.Owner.NetId, GameActionType.Combat);
                if (context != null)
                {
                    // 1. 讀取消耗墳墓
                    Player owner = Owner;
                    // Exhaust-pile cards are read from the owner's own piles, and Status and Curse
                    // cards are filtered out before any choice is made.
                    IReadOnlyList<CardModel> exhaustPile = PileType.Exhaust.GetPile(owner).Cards;
                    // 2. 過濾：不要狀態牌，也不要詛咒牌
                    List<CardModel> validCards = exhaustPile
                        .Where(c => c.Type != CardType.Status && c.Type != CardType.Curse)
                        .ToList();

                    // An exhaust pile that is empty, or holds only Status or Curse cards, leaves
                    // the hand unchanged.
                    if (validCards.Count > 0)
                    {
                        // 3. 挑選
                        int amountToMove = (int)DynamicVars["Dr"].BaseValue;
                        // The count is capped at the cards available; for example, Dr 2 with only
                        // 1 valid card moves 1, and with 5 valid cards it moves 2.
                        int actualCount = Math.Min(amountToMove, validCards.Count);
                        // Each card gets its own key drawn from the run's RNG, so the ordering
                        // shuffles the cards.
                        List<CardModel> cardsToRetrieve = validCards.OrderBy(_ => Owner.RunState.Rng.CombatCardGeneration.NextInt(int.MaxValue)).Take(actualCount).ToList();
                        foreach (CardModel item in cardsToRetrieve)
                        {
                            // Each chosen card goes to the top of the hand in turn, with each move
                            // awaited before the next.
                            await CardPileCmd.Add(item, PileType.Hand, CardPilePosition.Top);
                        }
                    }
                }
            }
            catch (Exception ex)
            {
                // Any exception during retrieval is printed to the Godot error output and
                // swallowed, so the pile move that triggered it still completes.
                GD.PrintErr($"[Sardine Error]: {ex.Message}");
            }
            finally
            {
                // The flag is cleared in finally, so a failed retrieval does not leave the card
                // unable to trigger again.
                _isProcessing = false;
            }
        }
    }
    /// <summary>
    /// Playing the card has no direct effect; its value comes from the hook above once it reaches
    /// the discard pile.
    /// </summary>
    protected override async Task OnPlay(PlayerChoiceContext choiceContext, CardPlay cardPlay)
    {
    }
    protected override void OnUpgrade()
    {
        // An upgrade raises the retrieval cap from 2 to 3 cards.
        DynamicVars["Dr"].UpgradeValueBy(1);
    }
}
