/*
 * Defines an uncommon Group skill. Whenever this instance lands in the discard pile, it draws "Dr"
 * cards through its own choice context. On play it calls ExhaustAllSameNameCards with threshold
 * LDAmount, and if any copies were counted it applies 10 DrawCardsNextTurnPower to the owner. Each
 * draw of this instance adds a clone to the discard pile. CalculatedHits counts the other
 * non-exhausted copies.
 */
using System.Collections.Generic;
using System.Threading.Tasks;
using lifemastermod.Scripts.Action;
using lifemastermod.Scripts.PatchesNModels;
using MegaCrit.Sts2.Core.Commands;
using MegaCrit.Sts2.Core.Entities.Cards;
using MegaCrit.Sts2.Core.Entities.Multiplayer;
using MegaCrit.Sts2.Core.GameActions.Multiplayer;
using MegaCrit.Sts2.Core.HoverTips;
using MegaCrit.Sts2.Core.Models;
using MegaCrit.Sts2.Core.Models.Cards;
using MegaCrit.Sts2.Core.Models.Powers;
using MegaCrit.Sts2.Core.Nodes.Combat;
using MegaCrit.Sts2.Core.ValueProps;
using MegaCrit.Sts2.Core.Entities.Creatures;
using MegaCrit.Sts2.Core.Entities.Powers;
using MegaCrit.Sts2.Core.Localization.DynamicVars;
using MegaCrit.Sts2.Core.Nodes.Cards;
using System.Linq;
using Godot;
using MegaCrit.Sts2.Core.Models.Characters;
using MegaCrit.Sts2.Core.Nodes.CommonUi;

namespace lifemastermod.Scripts.Cards
{
	public class WindBird() : AbstractLMCard(1,
		CardType.Skill, CardRarity.Uncommon, TargetType.Self)
	{
		protected override HashSet<CardTag> CanonicalTags
		{
			get
			{
				return new HashSet<CardTag>(){ LMCardTags.Group };
			}
		}
		public override IEnumerable<CardKeyword> CanonicalKeywords => base.CanonicalKeywords.Concat([]);
		protected override IEnumerable<IHoverTip> ExtraHoverTips => new IHoverTip[]{HoverTipFactory.FromKeyword(LMCardKeyWords.group)};
		protected override IEnumerable<DynamicVar> CanonicalVars => [
			new DamageVar(3M, DamageProps.card),
			new DynamicVar("LDAmount", 5M),
			new DynamicVar("Dr", 1M), 
			new CalculationBaseVar(1M),
			new CalculationExtraVar(1M),
			new CalculatedVar("CalculatedHits").WithMultiplier((card, _) => GetCountOfOtherSameNameCards(card)),
		];
		
		/// <summary>
		/// Counts same-Id cards other than this one that sit in a pile other than Exhaust; returns
		/// 0 without an owner.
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
		
		/// <summary>
		/// Set while the discard-triggered draw is awaited, so any further pile-change call for
		/// this instance returns at once instead of starting a nested draw.
		/// </summary>
		private bool _isProcessing = false;

		public override async Task AfterCardChangedPiles(CardModel card, PileType oldPileType, AbstractModel? source)
		{
			if (card != this || _isProcessing) return;
			if (CombatState == null || Owner == null) return;
			// A card with no pile is treated as PileType.None and triggers nothing.
			PileType currentPileType = Pile?.Type ?? PileType.None;

			if (currentPileType == PileType.Discard)
			{
				_isProcessing = true;
				try
				{
					// The hook receives no choice context, so one is built for the owner in the
					// combat play phase.
					var context = new HookPlayerChoiceContext(Owner, Owner.NetId, GameActionType.CombatPlayPhase); 
					if (context != null)
					{
						await CardPileCmd.Draw(context, DynamicVars["Dr"].BaseValue, Owner);
					}
				}
				catch (System.Exception ex)
				{
					// Errors from the draw are logged and swallowed; the finally block still
					// clears the flag so later discards can draw again.
					GD.PrintErr("[Sardine Error]: " + ex.Message);
				}
				finally
				{
					_isProcessing = false;
				}
			}
		}

		protected override async Task OnPlay(
			PlayerChoiceContext choiceContext, 
			CardPlay cardPlay)
		{
			int consumedCount = await LDCardLogicUtils.ExhaustAllSameNameCards(cardPlay, this, (int)DynamicVars["LDAmount"].BaseValue, choiceContext);
			
			if (consumedCount > 0) {
				// The 10 stacks are fixed and do not scale with how many copies were counted.
				await PowerCmd.Apply<DrawCardsNextTurnPower>(
						choiceContext, 
						Owner.Creature, 
						10, 
						Owner.Creature, 
						this);
			}		
		}

		public override async Task AfterCardDrawn(PlayerChoiceContext choiceContext, CardModel card,
			bool fromHandDraw)
		{
			if (card == this)
			{
				var clone = this.CreateClone();
				var createdCard = await CardPileCmd.AddGeneratedCardToCombat(clone, PileType.Discard, Owner);
				CardCmd.PreviewCardPileAdd(createdCard);
			}
		}
		protected override void OnUpgrade()
		{
			// Upgrading raises the cards drawn on each discard from 1 to 2.
			DynamicVars["Dr"].UpgradeValueBy(1M);
		}
	}
}
