/*
 * Holds three pieces of card logic. A dynamic variable previews its base value plus the owner's
 * BluePoisonPower stacks. A grow-transform helper lets the player pick cards from the discard pile
 * and turns every pick except the last into a fresh copy of the last. A helper exhausts the other
 * same-id copies of a played card from hand, draw and discard once enough copies exist. Both
 * helpers are async and return counts that the cards' OnPlay methods use to scale their effects.
 */
using System;
using System.Collections.Generic;
using System.Threading.Tasks;
using MegaCrit.Sts2.Core.CardSelection;
using MegaCrit.Sts2.Core.Combat;
using MegaCrit.Sts2.Core.Commands;
using MegaCrit.Sts2.Core.Entities.Cards;
using MegaCrit.Sts2.Core.Entities.Creatures;
using MegaCrit.Sts2.Core.Entities.Players;
using MegaCrit.Sts2.Core.GameActions.Multiplayer;
using MegaCrit.Sts2.Core.Localization.DynamicVars;
using MegaCrit.Sts2.Core.Logging;
using MegaCrit.Sts2.Core.Models;
using MegaCrit.Sts2.Core.Models.Cards;
using MegaCrit.Sts2.Core.Nodes.Cards;
using MegaCrit.Sts2.Core.Nodes.Commands;
using MegaCrit.Sts2.Core.Nodes.Combat;
using MegaCrit.Sts2.Core.Nodes.CommonUi;
using MegaCrit.Sts2.Core.Nodes.Rewards.RelicPicking;
using MegaCrit.Sts2.Core.Nodes.Screens.GameOverScreen;
using MegaCrit.Sts2.Core.Nodes.Screens.InspectScreens;
using MegaCrit.Sts2.Core.Nodes.Screens.InventoryScreen;
using MegaCrit.Sts2.Core.Nodes.Screens.MainMenu;
using MegaCrit.Sts2.Core.Nodes.Screens.ModifierScreen;
using MegaCrit.Sts2.Core.Nodes.Screens.PauseMenu;
using MegaCrit.Sts2.Core.Nodes.Screens.ScreenContext;
using MegaCrit.Sts2.Core.Nodes.Screens.Overlays;
using MegaCrit.Sts2.Core.Nodes.Screens.TreasureRoomRelicScreen;
using System.Linq;
using lifemastermod.Scripts.PatchesNModels;
using lifemastermod.Scripts.Power;


namespace lifemastermod.Scripts.Action
{
	public class BluePoisonVar : DynamicVar
	{
		public const string defaultName = "BP";
		
		public BluePoisonVar(string name, decimal baseValue) : base(name, baseValue)
		{
		}

		public override void UpdateCardPreview(CardModel card, CardPreviewMode previewMode, Creature? target,
			bool runGlobalHooks)
		{
			// Stays 0 outside combat or when the card has no owner, so the preview then equals
			// BaseValue; for example, base 3 with 4 stacks previews 7.
			int powerAmount = 0;
			if (CombatManager.Instance.IsInProgress)
			{
				if (card.Owner != null)
				{
					if (card.Owner.Creature.HasPower<BluePoisonPower>())
					{
						powerAmount = card.Owner.Creature.GetPowerAmount<BluePoisonPower>();
					}
				}
			}

			PreviewValue = BaseValue + powerAmount;
		}
	}

	public static class GrowAction
	{
		public static async Task<int> PerformGrowTransform(
			PlayerChoiceContext choiceContext,
			Player owner, 
			int selectAmount)
		{
			int transformCount = 0;
			var discardPile = PileType.Discard.GetPile(owner).Cards;
		
			List<CardModel> validCards;
			// With AllGrowPower every discard card is a candidate; otherwise only cards tagged
			// Group or Create are.
			if (owner.Creature.HasPower<AllGrowPower>())
			{
				validCards = discardPile.ToList();
			}
			else
			{
				validCards = discardPile
					.Where(c => c.Tags.Contains(LMCardTags.Group) || c.Tags.Contains(LMCardTags.Create))
					.ToList();
			}

			if (validCards.Any(c => c is Cards.PoisonElf))
			{
				// PoisonElf cards are never offered for transform, whatever the power state.
				validCards.RemoveAll(c => c is Cards.PoisonElf);
			}
			// A transform needs a template plus at least one source, so with fewer than 2
			// candidates the selector is never opened.
			if (validCards.Count < 2) {
				return 0;
			}
			// The selection minimum is 1 and the maximum is at least 2; selectAmount 0 or 1 still
			// allows picking 2.
			int finalMax = Math.Max(2, selectAmount);
			var prefs = new CardSelectorPrefs(CardSelectorPrefs.TransformSelectionPrompt, 1, finalMax);
			List<CardModel> selectedCards = (await CardSelectCmd.FromSimpleGrid(
				choiceContext, 
				validCards, 
				owner, 
				prefs)).ToList();
			if (selectedCards.Count >= 2) // 至少需要 2 张卡作为变成的变形源
			{

				// The last selected card is the template, and its canonical form is what gets
				// instantiated; with 3 picks, the first 2 become copies of the third and
				// transformCount ends at 2.
				var templateInstance = selectedCards.Last(); 
				
				// 调用 LMList 的 GetCanonical 进行归一化
				// 使用 LMList 里的挂载方法来获取标准模板
				var canonicalTemplate = LMList.GetCanonical(templateInstance);

				// 循环处理其余所有被选中的卡片
				foreach (var cardToTransform in selectedCards)
				{
					// 跳过最后一张卡，因为它就是作为模板存在的
					if (cardToTransform == templateInstance) continue;

					// 在循环中使用同一个标准模板克隆，规避模板实例不存在异常
					var newInstance = templateInstance.CardScope.CreateCard(canonicalTemplate, owner);

					// A new instance copies only the template's upgraded state, one upgrade.
					if (templateInstance.IsUpgraded)
					{
						CardCmd.Upgrade(newInstance, CardPreviewStyle.None);
					}
			
					// 执行变形：原始卡 -> 变成 有模板属性样式的、标准化的 新实例
					await CardCmd.Transform(cardToTransform, newInstance, CardPreviewStyle.None);
					transformCount++;
				}
			}
			
			return transformCount;
		}
	}
	
	public static class LDCardLogicUtils
	{
		public static async Task<int> ExhaustAllSameNameCards(
			CardPlay cardPlay, 
			CardModel sourceCard, 
			int requiredCount, 
			PlayerChoiceContext choiceContext)
		{
			var player = cardPlay.Card.Owner;
			// RestPower cancels the whole effect: nothing is exhausted and callers see 0.
			if (player.Creature.HasPower<RestPower>())
			{
				return 0;
			}

			var allPiles = new[] { PileType.Hand, PileType.Draw, PileType.Discard };
			
			// 收集需要消耗的卡牌
			var cardsToExhaust = new List<CardModel>();
			
			foreach (var type in allPiles)
			{
				var cardsInPile = type.GetPile(player).Cards
					.Where(c => c.Id == sourceCard.Id && c != sourceCard);

				cardsToExhaust.AddRange(cardsInPile);
			}
			
			// The +1 counts the played card; for example, requiredCount 3 with two other copies
			// gives 3 and meets the threshold.
			int totalCount = cardsToExhaust.Count + 1; 

			if (totalCount >= requiredCount)
			{
				if (player.Creature.HasPower<DragonPower>())
				{
					// DragonPower reports the count as if the copies were exhausted, but leaves
					// them in their piles.
					return cardsToExhaust.Count; // 触发龙力量增益，返回可消耗的数量
				}
				// 如果条件满足，启动所有消耗任务
				var exhaustTasks = new List<Task>();
				
				foreach (var card in cardsToExhaust)
				{
					// 调用 CardCmd.Exhaust 来创建这个任务，但**不 await**
					exhaustTasks.Add(CardCmd.Exhaust(choiceContext, card)); 
				}

				// 等待所有任务完成
				await Task.WhenAll(exhaustTasks);

				return cardsToExhaust.Count; // 返回最终消耗的数量
			}

			// Below the threshold nothing is exhausted.
			return 0; // 条件不满足，返回 0
		}
	}
}
