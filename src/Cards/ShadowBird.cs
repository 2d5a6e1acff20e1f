/*
 * Defines a zero-cost Group attack on a chosen enemy that puts a generated clone into the discard
 * pile whenever it is drawn. Playing it deals its damage first, then exhausts other same-name
 * copies through LDCardLogicUtils. It applies Vulnerable to the same target only if at least one
 * copy was exhausted.
 */
using System.Linq;
using System.Threading.Tasks;
using MegaCrit.Sts2.Core.Commands;
using MegaCrit.Sts2.Core.Entities.Cards;
using MegaCrit.Sts2.Core.Entities.Creatures;
using MegaCrit.Sts2.Core.Entities.Multiplayer;
using MegaCrit.Sts2.Core.GameActions.Multiplayer;
using MegaCrit.Sts2.Core.HoverTips;
using MegaCrit.Sts2.Core.Localization.DynamicVars;
using MegaCrit.Sts2.Core.Models;
using MegaCrit.Sts2.Core.Combat;
using MegaCrit.Sts2.Core.Models.Powers;
using MegaCrit.Sts2.Core.Timeline;
using MegaCrit.Sts2.Core.ValueProps;
using MegaCrit.Sts2.Core.Bindings.MegaSpine;
using MegaCrit.Sts2.Core.Models.Cards;
using MegaCrit.Sts2.Core.Nodes;
using MegaCrit.Sts2.Core.Nodes.Combat;
using MegaCrit.Sts2.Core.Nodes.GodotExtensions;
using MegaCrit.Sts2.Core.Nodes.Vfx;
using lifemastermod.Scripts.Power;
using lifemastermod.Scripts.Action;
using MegaCrit.Sts2.Core.Context;
using MegaCrit.Sts2.Core.Localization;
using lifemastermod.Scripts.PatchesNModels;
using Godot;

namespace lifemastermod.Scripts.Cards;

public class ShadowBird : AbstractLMCard
{
    public ShadowBird() : base(
        0,
        CardType.Attack,
        CardRarity.Common,
        TargetType.AnyEnemy)
    {
    }

    protected override HashSet<CardTag> CanonicalTags => new HashSet<CardTag> { LMCardTags.Group };

    public override IEnumerable<CardKeyword> CanonicalKeywords => base.CanonicalKeywords.Concat(new CardKeyword[]
    {
     
    });

    protected override IEnumerable<IHoverTip> ExtraHoverTips => new[]
    {
        HoverTipFactory.FromKeyword(LMCardKeyWords.group),
        HoverTipFactory.FromPower<VulnerablePower>()
    };

    protected override IEnumerable<DynamicVar> CanonicalVars => new[]
    {
        new DamageVar(6,ValueProp.Move),
        new DynamicVar("LDAmount", 3), 
        new DynamicVar("VA", 3),
        new CalculationBaseVar(1m),
        new CalculationExtraVar(1m),
        
        new CalculatedVar("CalculatedHits").WithMultiplier((card, _) => GetCountOfOtherSameNameCards(card))
    };

    /// <summary>
    /// 统计同名卡数量
    /// </summary>
    private static int GetCountOfOtherSameNameCards(CardModel? currentCard)
    {
        // Counts other instances with the same Id that sit in any pile but Exhaust; a null card or
        // missing owner yields 0. For example, five copies with two exhausted give each live copy
        // a count of 2, which feeds the CalculatedHits multiplier.
        if (currentCard == null || currentCard.Owner == null)
            return 0;
            
        return currentCard.Owner.PlayerCombatState.AllCards
            .Count(c => 
                c != currentCard && 
                c.Id == currentCard.Id && // 同名
                c.Pile != null &&
                c.Pile.Type != PileType.Exhaust // 不在消耗堆里
            );
    }

 
    protected override async Task OnPlay(PlayerChoiceContext choiceContext, CardPlay cardPlay)
    {
        // The card targets a single enemy, so a play without a target throws before any damage is
        // dealt.
        ArgumentNullException.ThrowIfNull(cardPlay.Target, "cardPlay.Target");

        // The attack runs before the exhaust step, so its damage lands even when no copies are
        // found.
        await DamageCmd.Attack(DynamicVars.Damage.BaseValue)
            .FromCard(this)
            .Targeting(cardPlay.Target)
            .Execute(choiceContext);
        
        // LDAmount, 3 here and not raised by upgrading, is passed to the helper, which returns how
        // many copies it exhausted.
        int consumedCount =await LDCardLogicUtils.ExhaustAllSameNameCards(cardPlay,this,(int)DynamicVars["LDAmount"].BaseValue, choiceContext);
        
        
        if (consumedCount > 0)
        {
            ArgumentNullException.ThrowIfNull(cardPlay.Target, "cardPlay.Target");
            // The Vulnerable amount is 3, or 5 after upgrade, however many copies were exhausted.
            await PowerCmd.Apply<VulnerablePower>(
                choiceContext,
                cardPlay.Target, 
                DynamicVars["VA"].BaseValue,
                Owner.Creature, 
                this);
            

        }
        
    }
    
    
    public override async Task AfterCardDrawn(
            PlayerChoiceContext choiceContext,
            CardModel card,
            bool fromHandDraw)
    {
        if (card == this)
        {
            
            // Cloning runs only when this instance is drawn. The clone is added to discard, not
            // hand, so each draw adds one more copy to the combat's cards.
            var clone = CreateClone();
            CardCmd.PreviewCardPileAdd(await CardPileCmd.AddGeneratedCardToCombat(clone, PileType.Discard, Owner));
        }
    }
    

    protected override void OnUpgrade()
    {
        DynamicVars.Damage.UpgradeValueBy(new decimal(3) );
        DynamicVars["VA"].UpgradeValueBy(new decimal(2) );
    }
}
