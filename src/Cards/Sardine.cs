/*
 * Defines a zero-cost Group attack that hits random enemies whenever it moves into or out of the
 * discard pile. Drawing it adds a generated clone to the discard pile. Playing it exhausts other
 * copies of the same card through LDCardLogicUtils and grants SetupStrikePower scaled by how many
 * were exhausted. A per-instance flag stops the pile-change hook from re-entering while its own
 * attack runs.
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

public class Sardine : AbstractLMCard
{
    public Sardine() : base(
        0,
        CardType.Attack,
        CardRarity.Common,
        TargetType.RandomEnemy)
    {
    }

    protected override HashSet<CardTag> CanonicalTags => new HashSet<CardTag> { LMCardTags.Group };

    public override IEnumerable<CardKeyword> CanonicalKeywords => base.CanonicalKeywords.Concat(new CardKeyword[]
    {
     
    });

    protected override IEnumerable<IHoverTip> ExtraHoverTips => new[]
    {
        HoverTipFactory.FromKeyword(LMCardKeyWords.group),
        HoverTipFactory.FromPower<StrengthPower>()
    };

    protected override IEnumerable<DynamicVar> CanonicalVars => new[]
    {
        new DamageVar(3,ValueProp.Move),
        new DynamicVar("LDAmount", 3), 
        new DynamicVar("VigorPower", 2),
        new CalculationBaseVar(1m),
        new CalculationExtraVar(1m),
        
        new CalculatedVar("CalculatedHits").WithMultiplier((card, _) => GetCountOfOtherSameNameCards(card))
    };

    
    /// <summary>
    /// Set for the duration of the pile-change attack and cleared in finally, so an exception can't
    /// leave the hook permanently disabled.
    /// </summary>
    private bool _isProcessing = false;//防止多次触发
    /// <summary>
    /// 统计同名卡数量
    /// </summary>
    private static int GetCountOfOtherSameNameCards(CardModel? currentCard)
    {
        // Counts cards among the owner's combat cards that are a different instance, share this Id
        // and sit in any pile but Exhaust; a null card or owner gives 0. With four copies and one
        // exhausted, each of the three live copies sees 2.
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
    
 

    public override async Task AfterCardChangedPiles(CardModel card, PileType oldPileType, AbstractModel? source)
    {
        // Only this instance's own move reacts, and not while its earlier attack is still running.
        if (card != this || _isProcessing) return;
        if (CombatState == null || Owner == null) return;

        var currentPileType = Pile?.Type ?? PileType.None;
        // Moving into discard and moving out of it each fire one attack at a random opponent for
        // the base damage.
        if (currentPileType == PileType.Discard || oldPileType == PileType.Discard)
        {
            _isProcessing = true;

            try
            {
                // The hook has no choice context of its own, so one is built for the owner and
                // limited to the combat play phase.
                var context = new HookPlayerChoiceContext(
                    Owner,
                    Owner.NetId,
                    GameActionType.CombatPlayPhaseOnly
                );

                if (context != null)
                {
                    await DamageCmd.Attack(DynamicVars.Damage.BaseValue)
                        .FromCard(this)
                        .TargetingRandomOpponents(CombatState)
                        .WithHitFx("vfx/vfx_attack_slash")
                        .Execute(context);
                }

            }
            catch (Exception ex)
            {
                // The error is logged and swallowed, so the exception doesn't propagate to the
                // hook's caller.
                GD.PrintErr("[Sardine Error]: " + ex.Message);
            }
            finally
            {
                _isProcessing = false;
            }
        }
    }
    
    protected override async Task OnPlay(PlayerChoiceContext choiceContext, CardPlay cardPlay)
    {
        int consumedCount =await LDCardLogicUtils.ExhaustAllSameNameCards(cardPlay,this,(int)DynamicVars["LDAmount"].BaseValue, choiceContext);
        
        if (consumedCount > 0)
        {
            // With VigorPower 2 and two copies exhausted, the owner gets 4 SetupStrikePower; after
            // upgrade, 3 per copy gives 6.
            await PowerCmd.Apply<SetupStrikePower>(choiceContext,
                Owner.Creature, 
                consumedCount * DynamicVars["VigorPower"].BaseValue,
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
            
            var clone = CreateClone();
            // Only this instance being drawn triggers this step; the clone goes straight into the
            // discard pile and is shown as a preview.
            CardCmd.PreviewCardPileAdd(await CardPileCmd.AddGeneratedCardToCombat(clone, PileType.Discard, Owner));
            
        }
    }
    protected override void OnUpgrade()
    {
        DynamicVars.Damage.UpgradeValueBy(1m);
        DynamicVars["VigorPower"].UpgradeValueBy(1m);
    }
}
