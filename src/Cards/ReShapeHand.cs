/*
 * A common attack that damages the chosen enemy, then lets the player pick cards from the discard
 * pile and puts them at random spots in the draw pile. Only cards that derive from AbstractLMCard
 * are offered. The number picked is capped both by RE and by how many such cards there are.
 */
using System.Linq;
using MegaCrit.Sts2.Core.CardSelection;
using MegaCrit.Sts2.Core.Commands;
using MegaCrit.Sts2.Core.Entities.Cards;
using MegaCrit.Sts2.Core.GameActions.Multiplayer;
using MegaCrit.Sts2.Core.Localization.DynamicVars;
using MegaCrit.Sts2.Core.Models;
using MegaCrit.Sts2.Core.ValueProps;

namespace lifemastermod.Scripts.Cards;

public class ReShapeHand : AbstractLMCard
{
    public ReShapeHand() : base(
        cost: 1,
        type: CardType.Attack,
        rarity: CardRarity.Common,
        target: TargetType.AnyEnemy,
        showInCardLibrary: true,
        autoAdd: true
    )
    { }

    protected override IEnumerable<DynamicVar> CanonicalVars =>
    [
        new DamageVar(7, DamageProps.card),
        new DynamicVar("RE", 2)
    ];

    protected override async Task OnPlay(PlayerChoiceContext choiceContext, CardPlay cardPlay)
    {
        // The attack needs a target, so a null target throws before any damage is dealt.
        ArgumentNullException.ThrowIfNull(cardPlay.Target, "cardPlay.Target");
        await DamageCmd.Attack(DynamicVars.Damage.BaseValue).FromCard(this).Targeting(cardPlay.Target).Execute(choiceContext);
        var discardPile = PileType.Discard.GetPile(Owner).Cards;
        var validCards = new List<CardModel>();
        validCards = discardPile.Where(c =>
                c is AbstractLMCard)
            .ToList(); 

        int count = validCards.Count;
        
        // With no eligible cards the selection grid is skipped, so an empty grid is never opened.
        if (count >= 1)
        {
            // For example, 1 eligible card with RE at 2 gives a pick range of 1 to 1, and 5 cards
            // with the upgraded RE of 3 give 1 to 3.
            int finalMax = Math.Min(count, (int)DynamicVars["RE"].BaseValue);
            var prefs = new CardSelectorPrefs(
                CardSelectorPrefs.TransformSelectionPrompt, 
                1, finalMax 
            );
            var selectedCards = (await CardSelectCmd.FromSimpleGrid(choiceContext, validCards, Owner, prefs))
                .ToList();
            foreach (var card in selectedCards)
            {
                // Each chosen card goes to a random position in the draw pile, and each move is
                // awaited before the next.
                await CardPileCmd.Add(card, PileType.Draw, targetPosition: CardPilePosition.Random);
            }
        }
    }
    

    protected override void OnUpgrade()
    {
        DynamicVars.Damage.UpgradeValueBy(3);
        DynamicVars["RE"].UpgradeValueBy(1);
    }
}
