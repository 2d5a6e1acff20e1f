/*
 * Defines an uncommon Group power card. On play it runs the cast animation and gives the owner 1
 * Dexterity. It then calls ExhaustAllSameNameCards with threshold LDAmount and adds "Dr" Dexterity
 * per counted copy. Each draw of this instance adds a clone to the discard pile. CalculatedHits
 * counts the other non-exhausted copies.
 */
using System.Collections.Generic;
using System.Threading.Tasks;
using lifemastermod.Scripts.Action;
using lifemastermod.Scripts.PatchesNModels;
using MegaCrit.Sts2.Core.Commands;
using MegaCrit.Sts2.Core.Entities.Cards;
using MegaCrit.Sts2.Core.GameActions.Multiplayer;
using MegaCrit.Sts2.Core.HoverTips;
using MegaCrit.Sts2.Core.Models;
using MegaCrit.Sts2.Core.Models.Cards;
using MegaCrit.Sts2.Core.Models.Powers;
using MegaCrit.Sts2.Core.ValueProps;
using MegaCrit.Sts2.Core.Entities.Creatures;
using MegaCrit.Sts2.Core.Localization.DynamicVars;
using MegaCrit.Sts2.Core.Nodes.Cards;
using System.Linq;
using MegaCrit.Sts2.Core.Nodes.CommonUi;

namespace lifemastermod.Scripts.Cards
{
	public class WaterElf() : AbstractLMCard(1,
		CardType.Power, CardRarity.Uncommon, TargetType.Self)
	{
		protected override HashSet<CardTag> CanonicalTags
		{
			get
			{
				return new HashSet<CardTag>(){ LMCardTags.Group };
			}
		}
		public override IEnumerable<CardKeyword> CanonicalKeywords => base.CanonicalKeywords.Concat([]);
		protected override IEnumerable<IHoverTip> ExtraHoverTips => new IHoverTip[]
		{
			HoverTipFactory.FromKeyword(LMCardKeyWords.group), 
			HoverTipFactory.FromPower<DexterityPower >()
		};
		protected override IEnumerable<DynamicVar> CanonicalVars => [
			new DamageVar(9M, DamageProps.card),
			new DynamicVar("LDAmount", 3M), 
			new DynamicVar("Dr", 1M), 
			new CalculationBaseVar(1M),
			new CalculationExtraVar(1M),
			new CalculatedVar("CalculatedHits").WithMultiplier((card, _) => GetCountOfOtherSameNameCards(card)),
		];
		
		/// <summary>
		/// Counts same-Id cards other than this one whose pile exists and is not Exhaust; returns 0
		/// without an owner.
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
			await CreatureCmd.TriggerAnim(this.Owner.Creature, "Cast", Owner.Character.CastAnimDelay);
			// This 1 Dexterity is granted on every play, before and regardless of the exhaust
			// check.
			await PowerCmd.Apply<DexterityPower>(
				choiceContext, 
				this.Owner.Creature, 
				1, 
				Owner.Creature, 
				null);
			
			// With LDAmount 3, two other copies are needed; then with Dr 1 the bonus is 2, for 3
			// Dexterity total from this play.
			int consumedCount = await LDCardLogicUtils.ExhaustAllSameNameCards(cardPlay, this, (int)DynamicVars["LDAmount"].BaseValue, choiceContext);
			
			if (consumedCount > 0) {
				
				await PowerCmd.Apply<DexterityPower>(
					choiceContext, 
					Owner.Creature, 
					consumedCount * DynamicVars["Dr"].BaseValue, 
					Owner.Creature,
					null);


			}		
		}

		public override async Task AfterCardDrawn(PlayerChoiceContext choiceContext, CardModel card,
			bool fromHandDraw)
		{
			// Only this instance being drawn creates a clone, which goes straight to discard.
			if (card == this)
			{
				var clone = this.CreateClone();
				var createdCard = await CardPileCmd.AddGeneratedCardToCombat(clone, PileType.Discard, Owner);
				CardCmd.PreviewCardPileAdd(createdCard);
			}
		}
		protected override void OnUpgrade()
		{
			// Upgrading makes each counted copy worth 2 Dexterity instead of 1.
			DynamicVars["Dr"].UpgradeValueBy(1M);
		}
	}
}
