/*
 * Defines a common Group skill. On play it passes itself to ExhaustAllSameNameCards with threshold
 * LDAmount, and if any copies were counted it gives every hittable enemy "Dr" stacks of
 * PiercingWailPower plus one Weak per counted copy. Each time this instance is drawn, a clone is
 * added to the discard pile, so copies accumulate during combat. The CalculatedHits multiplier
 * counts the other copies still in play.
 */
using System.Collections.Generic;
using System.Threading.Tasks;
using lifemastermod.Scripts.Action;
using lifemastermod.Scripts.Power;
using lifemastermod.Scripts.PatchesNModels;
using MegaCrit.Sts2.Core.Commands;
using MegaCrit.Sts2.Core.Entities.Cards;
using MegaCrit.Sts2.Core.GameActions.Multiplayer;
using MegaCrit.Sts2.Core.Helpers;
using MegaCrit.Sts2.Core.HoverTips;
using MegaCrit.Sts2.Core.Models;
using MegaCrit.Sts2.Core.Models.Cards;
using MegaCrit.Sts2.Core.Models.Powers;
using MegaCrit.Sts2.Core.Nodes.Combat;
using MegaCrit.Sts2.Core.ValueProps;
using  MegaCrit.Sts2.Core.Factories;
using MegaCrit.Sts2.Core.Entities.Creatures;
using MegaCrit.Sts2.Core.Localization;
using MegaCrit.Sts2.Core.Localization.DynamicVars;
using MegaCrit.Sts2.Core.Models.Monsters;
using MegaCrit.Sts2.Core.MonsterMoves.Intents;
using MegaCrit.Sts2.Core.Nodes.Cards;
using System.Linq;
using MegaCrit.Sts2.Core.Nodes.CommonUi;

namespace lifemastermod.Scripts.Cards
{
	public class Vortex() : AbstractLMCard(1,
		CardType.Skill, CardRarity.Common, TargetType.None)
	{
		protected override HashSet<CardTag> CanonicalTags
		{
			get
			{
				return new HashSet<CardTag>(){ LMCardTags.Group };
			}
		}
		public override IEnumerable<CardKeyword> CanonicalKeywords => base.CanonicalKeywords.Concat([]);
		protected override IEnumerable<IHoverTip> ExtraHoverTips => new IHoverTip[]{HoverTipFactory.FromKeyword(LMCardKeyWords.group), 
			HoverTipFactory.FromPower<StrengthPower>(), 
			HoverTipFactory.FromPower<WeakPower>()};
		protected override IEnumerable<DynamicVar> CanonicalVars => [
			new DynamicVar("LDAmount", 2M),
			new DynamicVar("Dr", 3M), 
			new CalculationBaseVar(1M),
			new CalculationExtraVar(1M),
			new CalculatedVar("CalculatedHits").WithMultiplier(static (card, _) => GetCountOfOtherSameNameCards(card)),
		];
		
		/// <summary>
		/// Counts other cards with this Id in any pile except Exhaust; cards with no pile and the
		/// card itself are skipped, and a missing owner yields 0.
		/// </summary>
		private static int GetCountOfOtherSameNameCards(CardModel currentCard)
		{
			if (currentCard == null || currentCard.Owner == null)
			{
				return 0;
			}
        
			int count = 0;

			foreach (CardModel card in currentCard.Owner.PlayerCombatState.AllCards)
			{
				if (card != currentCard && card.Id ==  currentCard.Id)
				{
					if (card.Pile != null && card.Pile.Type != PileType.Exhaust)
					{
						count++;
					}	
				}
			}
			return count;
		}

		protected override async Task OnPlay(
			PlayerChoiceContext choiceContext, 
			CardPlay cardPlay)
		{
			// LDAmount 2 means at least one other copy must exist besides this card.
			int consumedCount = await LDCardLogicUtils.ExhaustAllSameNameCards(cardPlay, this, (int)DynamicVars["LDAmount"].BaseValue, choiceContext);
			
			if (consumedCount > 0) {
				foreach (Creature creature in CombatState.HittableEnemies)
				{
					await PowerCmd.Apply<PiercingWailPower>(
						choiceContext, 
						creature, 
						DynamicVars["Dr"].BaseValue, 
						Owner.Creature, 
						this);
					// Weak is applied once per counted copy in 1-stack steps; 3 copies give three
					// applications of 1 on each enemy.
					for (int i = 0; i < consumedCount; i++)
					{
						await PowerCmd.Apply<WeakPower>(
							choiceContext, 
							creature, 
							1, 
							Owner.Creature, 
							this);
					}

				}
			}		
		}

		public override async Task AfterCardDrawn(PlayerChoiceContext choiceContext, CardModel card,
			bool fromHandDraw)
		{
			// Fires only for this instance's own draw, not for other cards drawn.
			if (card == this)
			{
				var clone = this.CreateClone();
				var createdCard = await CardPileCmd.AddGeneratedCardToCombat(clone, PileType.Discard, Owner);
				CardCmd.PreviewCardPileAdd(createdCard);
			}
		}
		protected override void OnUpgrade()
		{
			// Upgrading raises PiercingWailPower stacks from 3 to 5.
			DynamicVars["Dr"].UpgradeValueBy(2M);
		}
	}
}
