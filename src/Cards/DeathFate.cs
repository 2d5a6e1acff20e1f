/*
 * A rare 3-cost attack that deals 33 damage to one chosen enemy. It then lets the player pick up
 * to RE cards, 3 by default, tagged Group or Create from the deck pile, and exhausts their copies
 * in combat. The choice is made on deck cards while the exhaust acts on the draw, hand and discard
 * piles, and the two are linked only through card Id. Upgrading raises damage to 55 and RE to 5.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using System.Threading.Tasks;
using lifemastermod.Scripts.Action;
using lifemastermod.Scripts.PatchesNModels;
using MegaCrit.Sts2.Core.Assets;
using MegaCrit.Sts2.Core.Bindings.MegaSpine;
using MegaCrit.Sts2.Core.CardSelection;
using MegaCrit.Sts2.Core.Combat;
using MegaCrit.Sts2.Core.Commands;
using MegaCrit.Sts2.Core.Nodes.CommonUi;
using MegaCrit.Sts2.Core.Entities.Cards;
using MegaCrit.Sts2.Core.Entities.Creatures;
using MegaCrit.Sts2.Core.GameActions.Multiplayer;
using MegaCrit.Sts2.Core.HoverTips;
using MegaCrit.Sts2.Core.Localization.DynamicVars;
using MegaCrit.Sts2.Core.Models;
using MegaCrit.Sts2.Core.ValueProps;

namespace lifemastermod.Scripts.Cards;

[Pool(typeof(LMCardPool))]
public class DeathFate()
    : AbstractLMCard(3, CardType.Attack, CardRarity.Rare, TargetType.AnyEnemy, true)
{
    public override IEnumerable<CardKeyword> CanonicalKeywords => base.CanonicalKeywords!.Concat([
    ]);

    protected override IEnumerable<IHoverTip> ExtraHoverTips => new IHoverTip[]
    {
        HoverTipFactory.FromKeyword(LMCardKeyWords.group),
        HoverTipFactory.FromKeyword(LMCardKeyWords.create)
    };

    protected override IEnumerable<DynamicVar> CanonicalVars => [
        new DamageVar(33,DamageProps.card),
        new DynamicVar("RE",3)
    ];

    protected override async Task OnPlay(PlayerChoiceContext choiceContext, CardPlay cardPlay)
    {
        // The card targets any enemy, so a play with no target is rejected before any damage or
        // selection happens.
        ArgumentNullException.ThrowIfNull(cardPlay.Target, "cardPlay.Target");
        await DamageCmd.Attack(DynamicVars.Damage.BaseValue)
            .FromCard(this)
            .Targeting(cardPlay.Target)
            .Execute(choiceContext);

        var player = Owner;
        // The selection is drawn from the Deck pile, not from the combat piles that the exhausts
        // later act on.
        IReadOnlyList<CardModel> deckPile = PileType.Deck.GetPile(player).Cards;

        var validCards = deckPile
            .Where(c => c.Tags.Contains(LMCardTags.Group)||c.Tags.Contains(LMCardTags.Create)).ToList();
        int count = validCards.Count;
        
        // With no Group or Create cards in the deck, the selection screen is not shown at all.
        if (count > 0)
        {
            int amountToMove = (int)DynamicVars["RE"].BaseValue;

            // Example: RE 3 with 2 valid deck cards gives 2, so the grid asks for at least 1 and
            // at most 2 picks.
            int actualCount = Math.Min(amountToMove, count);
            
            // Reuses the transform selection prompt, with a minimum of 1 pick and a maximum of
            // actualCount.
            var prefs = new CardSelectorPrefs(
                CardSelectorPrefs.TransformSelectionPrompt, 1, actualCount);

            var selectedCards = 
                (await CardSelectCmd.FromSimpleGrid(
                    choiceContext, validCards, player, prefs))
                .ToList();
						
            IReadOnlyList<CardModel> drawPile = PileType.Draw.GetPile(player).Cards;
            IReadOnlyList<CardModel> handPile = PileType.Hand.GetPile(player).Cards;
            IReadOnlyList<CardModel> discardPile = PileType.Discard.GetPile(player).Cards;
            // ToList snapshots the three piles before any exhaust starts, so moving cards out of
            // them cannot disturb the loop below.
            var allCards = drawPile.Concat(handPile).Concat(discardPile).ToList();

            var exhaustTasks = new List<Task>();
            foreach (var card in selectedCards.DistinctBy(c => c.Id))
            {
                // Matching is by Id, so choosing one deck card exhausts every combat copy with
                // that Id across the draw, hand and discard piles, once however many copies were picked.
                foreach(var c in allCards)
                {
                    if (c.Id == card.Id)
                    {
                        // Exhaust tasks are started without being awaited one by one, so they all
                        // run together.
                        exhaustTasks.Add(CardCmd.Exhaust(choiceContext, c));
                    }
                }   
            }

            // Waits for every exhaust to finish before the play ends.
            await Task.WhenAll(exhaustTasks);
        }
    }

    protected override void OnUpgrade()
    {
        DynamicVars.Damage.UpgradeValueBy(22);
        DynamicVars["RE"].UpgradeValueBy(2);
    }
}
