/*
 * Defines a two-cost event skill tagged Create that exhausts until upgraded. When played, it
 * applies Poison, Vulnerable, Weak and PiercingWail to every hittable enemy, stacking each by
 * REcount, which RECardLogicUtils.GetDeckDifference works out. Each IceMoonPower stack on the
 * owner adds one more full pass over the enemies. While REcount is positive the card glows gold.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using System.Threading.Tasks;
using BaseLib.Abstracts;
using BaseLib.Utils;
using Godot;
using MegaCrit.Sts2.Core.Commands;
using MegaCrit.Sts2.Core.Entities.Cards;
using MegaCrit.Sts2.Core.Entities.Creatures;
using MegaCrit.Sts2.Core.GameActions.Multiplayer;
using MegaCrit.Sts2.Core.HoverTips;
using MegaCrit.Sts2.Core.Localization.DynamicVars;
using MegaCrit.Sts2.Core.Models;
using MegaCrit.Sts2.Core.Models.Cards;
using MegaCrit.Sts2.Core.Models.Powers;
using MegaCrit.Sts2.Core.ValueProps;

namespace lifemastermod.Scripts.Cards;


using global::lifemastermod.Scripts.PatchesNModels;
using global::lifemastermod.Scripts.Cards;
using global::lifemastermod.Scripts.Power;
using global::lifemastermod.Scripts.Action;

   
      

	/// <summary>
	/// It targets one enemy, but OnPlay never reads the chosen target and affects every hittable
	/// enemy instead.
	/// </summary>
	public class AbyssFlower : AbstractLMCard{
		public AbyssFlower() : base(2, CardType.Skill, CardRarity.Event, TargetType.AnyEnemy, true, true){
        
        }

		protected override HashSet<CardTag> CanonicalTags=>new HashSet<CardTag>{
			LMCardTags.Create
		};
        public override IEnumerable<CardKeyword> CanonicalKeywords => base.CanonicalKeywords.Concat(new[]
        {
            CardKeyword.Exhaust
        });
		
        
		protected override IEnumerable<IHoverTip> ExtraHoverTips => new IHoverTip[]{
			HoverTipFactory.FromKeyword(LMCardKeyWords.create),
			HoverTipFactory.FromPower<PoisonPower>(),
			HoverTipFactory.FromPower<VulnerablePower>(),
			HoverTipFactory.FromPower<WeakPower>(),
			HoverTipFactory.FromPower<StrengthPower>()
		};
        
        protected override IEnumerable<DynamicVar> CanonicalVars => new[]
        {
	        new REcardsVar("RE",0M)
        };
        
        /// <summary>
        /// This is recomputed on every read, so the glow check and OnPlay each call
        /// GetDeckDifference again.
        /// </summary>
        private int REcount => RECardLogicUtils.GetDeckDifference(this);
        protected override bool ShouldGlowGoldInternal => REcount>0;
        protected override async Task OnPlay(PlayerChoiceContext choiceContext, CardPlay cardPlay)
        {
	        await CreatureCmd.TriggerAnim(Owner.Creature, "Cast", Owner.Character.CastAnimDelay);
	        // The count is read once before the passes, so it stays fixed for the whole play.
	        int times  = REcount;
	        int passes = 1;
	        if (Owner.Creature.HasPower<IceMoonPower>())
	        {
		        // For example, an IceMoonPower amount of 2 gives 3 passes, and with REcount 4 each
		        // enemy then receives three applications of 4 for each of the four powers.
		        passes += Owner.Creature.GetPowerAmount<IceMoonPower>();
	        }
	        
	        for (int i = 0; i < passes; i++)
	        {
		        // When REcount is zero or negative, the passes still run but nothing is applied.
		        if (times > 0)
		        {
			        foreach (var e in CombatState.HittableEnemies)
			        {
				        await PowerCmd.Apply<PoisonPower>(choiceContext, e, times, Owner.Creature, this);
				        await PowerCmd.Apply<VulnerablePower>(choiceContext, e, times, Owner.Creature, this);
				        await PowerCmd.Apply<WeakPower>(choiceContext, e, times, Owner.Creature, this);
				        await PowerCmd.Apply<PiercingWailPower>(choiceContext, e, times, Owner.Creature, this);
			        }
		        }
	        }
        }
        
        protected override void OnUpgrade()
        {
            // Upgrading only drops Exhaust; the energy cost stays at 2.
            RemoveKeyword(CardKeyword.Exhaust);
        }
    }
