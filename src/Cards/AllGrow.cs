/*
 * Defines an Ethereal power card that applies AllGrowPower to its owner, using the amount held in
 * the AaDarkTide dynamic variable. It costs 2 energy, and upgrading lowers that to 1.
 */
using System.Collections.Generic;
using System.Threading.Tasks;
using MegaCrit.Sts2.Core.Commands;
using MegaCrit.Sts2.Core.Entities.Cards;
using MegaCrit.Sts2.Core.GameActions.Multiplayer;
using MegaCrit.Sts2.Core.HoverTips;
using MegaCrit.Sts2.Core.Localization.DynamicVars;
using System.Linq;

namespace lifemastermod.Scripts.Cards;

using global::lifemastermod.Scripts.PatchesNModels;
using global::lifemastermod.Scripts.Power;
 
    
    
    public class AllGrow : AbstractLMCard
    {
	    public AllGrow() : base(2, CardType.Power, CardRarity.Event, TargetType.Self, true, true){}
	    
	    public override IEnumerable<CardKeyword> CanonicalKeywords => base.CanonicalKeywords.Concat(new[]
	    {
		    CardKeyword.Ethereal
	    });
	    
	    protected override IEnumerable<IHoverTip> ExtraHoverTips => new IHoverTip[]{
		    HoverTipFactory.FromKeyword(LMCardKeyWords.grow)
	    };
	    
	    protected override IEnumerable<DynamicVar> CanonicalVars => new[]
	    {
		    new DynamicVar("AaDarkTide", 1)
	    };
	    protected override async Task OnPlay(PlayerChoiceContext choiceContext, CardPlay cardPlay)
	    {
		    await CreatureCmd.TriggerAnim(Owner.Creature, "Cast", Owner.Character.CastAnimDelay);
		    // BaseValue is 1 from CanonicalVars, and upgrading does not change it, so exactly one
		    // stack is applied.
		    await PowerCmd.Apply<AllGrowPower>(choiceContext,Owner.Creature, DynamicVars["AaDarkTide"].BaseValue, Owner.Creature, this);
	    }
	    
	    protected override void OnUpgrade()
	    {
		    // Brings the cost from 2 down to 1.
		    EnergyCost.UpgradeBy(-1);
	    }
    }
