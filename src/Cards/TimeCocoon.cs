/*
 * Defines a card that, when played at an enemy, passes its LDAmount to the shared exhaust helper.
 * For each card the helper reports as consumed, it applies TimeCocoonPower to that enemy. Drawing
 * this card also adds a generated clone of it to the hand, which builds up copies for a later play
 * to consume. A static count of its other live copies supplies the multiplier for CalculatedHits.
 */
using System.Threading.Tasks;
using BaseLib.Abstracts;
using BaseLib.Utils;
using Godot;
using lifemastermod.Scripts.Action;
using lifemastermod.Scripts.PatchesNModels;
using lifemastermod.Scripts.Power;
using MegaCrit.Sts2.Core.Commands;
using MegaCrit.Sts2.Core.Entities.Cards;
using MegaCrit.Sts2.Core.Entities.Powers;
using MegaCrit.Sts2.Core.GameActions.Multiplayer;
using MegaCrit.Sts2.Core.HoverTips;
using MegaCrit.Sts2.Core.Localization.DynamicVars;
using MegaCrit.Sts2.Core.Models;
using MegaCrit.Sts2.Core.Models.Cards;
using MegaCrit.Sts2.Core.Nodes.Combat;
using MegaCrit.Sts2.Core.Nodes.CommonUi;
using MegaCrit.Sts2.Core.ValueProps;

namespace lifemastermod.Scripts.Cards;

[Pool(typeof(ColorlessCardPool))]
public class TimeCocoon() : AbstractLMCard(0, CardType.Skill, CardRarity.Event,
    TargetType.AnyEnemy, true, true)
{
    protected override HashSet<CardTag> CanonicalTags => [LMCardTags.Group];
    public override IEnumerable<CardKeyword> CanonicalKeywords => base.CanonicalKeywords.Concat([]);

    protected override IEnumerable<IHoverTip> ExtraHoverTips =>
    [
        HoverTipFactory.FromKeyword(LMCardKeyWords.group)
    ];

    /// <summary>
    /// LDAmount is the amount handed to the exhaust helper, and PlatingPower is the amount of each
    /// TimeCocoonPower application. CalculatedHits takes its multiplier from the copy count below.
    /// </summary>
    protected override IEnumerable<DynamicVar> CanonicalVars =>
    [
        new DynamicVar("LDAmount", 2m),
        new DynamicVar("PlatingPower", 2m),
        new CalculationBaseVar(1m),
        new CalculationExtraVar(1),
        new CalculatedVar("CalculatedHits").WithMultiplier((card, _) => GetCountOfOtherSameNameCards(card))
    ];

    /// <summary>
    /// Counts the owner's other combat cards that share this card's Id and sit in some pile other
    /// than Exhaust, and returns 0 when there is no card or no owner. Example: this card plus two
    /// copies, one of them exhausted, gives 1.
    /// </summary>
    private static int GetCountOfOtherSameNameCards(CardModel? currentCard)
    {
        if (currentCard?.Owner == null) return 0;
        return currentCard.Owner.PlayerCombatState.AllCards.Count(c => c != currentCard && c.Id == currentCard.Id && c.Pile != null && c.Pile.Type != PileType.Exhaust);
    }
    protected override async Task OnPlay(PlayerChoiceContext choiceContext, CardPlay cardPlay)
    {
        // The power below is applied to the chosen enemy, so a play without a target stops here
        // with an exception.
        ArgumentNullException.ThrowIfNull(cardPlay.Target, nameof(cardPlay.Target));

        int consumedCount = await LDCardLogicUtils.ExhaustAllSameNameCards(cardPlay, this, (int)DynamicVars["LDAmount"].BaseValue, choiceContext);

        // When nothing is consumed, the play does nothing further, not even the cast animation.
        if (consumedCount > 0)
        {
            await CreatureCmd.TriggerAnim(Owner.Creature, "Cast", Owner.Character.CastAnimDelay);

            // Each consumed card is a separate application: consuming 2 at PlatingPower 2 gives
            // two applications of 2, not one of 4.
            for (int i = 0; i < consumedCount; i++)
            {
                await PowerCmd.Apply<TimeCocoonPower>(
                    choiceContext,
                    cardPlay.Target,
                    DynamicVars["PlatingPower"].BaseValue,
                    Owner.Creature,
                    this
                );
            }
        }
    }
    /// <summary>
    /// This hook fires for every drawn card, so the identity check limits cloning to draws of this
    /// exact instance. The clone enters the hand as a generated card and shows a pile-add preview.
    /// </summary>
    public override async Task AfterCardDrawn(PlayerChoiceContext choiceContext, CardModel card, bool fromHandDraw)
    {
        if (card == this)
        {
            CardModel clone = CreateClone();
            CardCmd.PreviewCardPileAdd(
                await CardPileCmd.AddGeneratedCardToCombat(clone, PileType.Hand, Owner));
        }
    }
    protected override void OnUpgrade()
    {
        // Raises each TimeCocoonPower application from 2 to 4.
        DynamicVars["PlatingPower"].UpgradeValueBy(2);
    }
}
