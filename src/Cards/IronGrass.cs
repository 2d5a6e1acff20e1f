/*
 * Skill card whose effect depends on a threshold. When RECardLogicUtils.GetDeckDifference for this
 * card reaches "Dr" (3), each pass applies PlatingPower equal to the CalculatedHits value. That
 * value's multiplier counts the owner's Status cards that are not in the exhaust pile.
 * IceMoonPower on the owner adds one pass per stack. The gold glow uses the same comparison as the
 * play effect. Upgrading raises CalculationExtra, which feeds the calculated amount.
 */
using lifemastermod.Scripts.Action;
using lifemastermod.Scripts.Cards.CardPools;
using lifemastermod.Scripts.Power;
using Godot;
using MegaCrit.Sts2.Core.Assets;
using lifemastermod.Scripts.PatchesNModels;
using MegaCrit.Sts2.Core.Commands;
using MegaCrit.Sts2.Core.Entities.Cards;
using MegaCrit.Sts2.Core.Entities.Creatures;
using MegaCrit.Sts2.Core.Entities.Players;
using MegaCrit.Sts2.Core.GameActions.Multiplayer;
using MegaCrit.Sts2.Core.HoverTips;
using MegaCrit.Sts2.Core.Localization.DynamicVars;
using MegaCrit.Sts2.Core.Models;
using MegaCrit.Sts2.Core.Models.Cards;
using MegaCrit.Sts2.Core.Models.Cards.Colorless;
using MegaCrit.Sts2.Core.Models.Characters;
using MegaCrit.Sts2.Core.Models.Powers;
using MegaCrit.Sts2.Core.Nodes.Rewards;
using MegaCrit.Sts2.Core.ValueProps;

namespace lifemastermod.Scripts.Cards;

public class IronGrass():AbstractLMCard(0, CardType.Skill, CardRarity.Rare, TargetType.Self, true)
{
	protected override HashSet<CardTag> CanonicalTags => [LMCardTags.Create];
	public override IEnumerable<CardKeyword> CanonicalKeywords =>
		base.CanonicalKeywords.Concat([CardKeyword.Retain]);
	protected override IEnumerable<IHoverTip> ExtraHoverTips =>
	[
		HoverTipFactory.FromKeyword(LMCardKeyWords.create),
		HoverTipFactory.FromPower<PlatingPower>()
	];
	
	/// <summary>
	/// CalculatedHits draws its multiplier from GetStatuses, so the Plating amount grows with the
	/// number of Status cards the owner holds outside exhaust.
	/// </summary>
	protected override IEnumerable<DynamicVar> CanonicalVars =>
	[
		new DynamicVar("Dr", 3m),
		new BlockVar(5m,ValueProp.Move),
		new REcardsVar("RE", 0.0m),
		new CalculationBaseVar(0m),
		new CalculationExtraVar(4m),
		new CalculatedVar("CalculatedHits").WithMultiplier((card, _) =>
			(GetStatuses(card.Owner)).Count())
	];
	
	
	protected override async Task OnPlay(PlayerChoiceContext choiceContext, CardPlay cardPlay)
	{
		// Read once before the loop, so every pass tests the same value: either every pass applies
		// Plating or none does.
		int times = REcount;
		int passes = 1;
		if (Owner.Creature.HasPower<IceMoonPower>())
		{
			// Example: an IceMoonPower amount of 2 gives 3 passes.
			passes += Owner.Creature.GetPowerAmount<IceMoonPower>();
		}

		for (int i = 0; i < passes; i++)
		{
			if (times >= DynamicVars["Dr"].BaseValue)
			{
				// Computed with a null target and truncated to int. It is recomputed on every
				// pass.
				var statusCount = (int)((CalculatedVar)DynamicVars["CalculatedHits"]).Calculate(null);
				await PowerCmd.Apply<PlatingPower>(choiceContext, Owner.Creature, statusCount, Owner.Creature, this);
			}
		}
	}

	/// <summary>
	/// Expression-bodied, so the deck difference is evaluated again on each read, both for the glow
	/// and for OnPlay.
	/// </summary>
	private int REcount =>RECardLogicUtils.GetDeckDifference(this);
    protected override bool ShouldGlowGoldInternal => REcount >= (int)DynamicVars["Dr"].BaseValue;
    
    public override bool ShouldReceiveCombatHooks => true;
    
    /// <summary>
    /// Where is lazy, so the count reflects the piles at the moment the multiplier is evaluated.
    /// </summary>
    private static IEnumerable<CardModel> GetStatuses(Player owner)
    {
        return owner.PlayerCombatState.AllCards.Where(c => 
            c.Type == CardType.Status && 
            c.Pile.Type != PileType.Exhaust
        );
    }
    
    protected override void OnUpgrade()
	{
		// Raises CalculationExtra from 4 to 6.
		DynamicVars.CalculationExtra.UpgradeValueBy(2m);
	}
}
