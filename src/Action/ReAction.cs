/*
 * Lets a player pick one card from their draw pile and turns that choice into copies, either at
 * once or through NightmarePower. The candidate set depends on powers on the owner's creature. So
 * does the copy route: the code checks MicFatePower first, then ProsperousCrownPower.
 */
using lifemastermod.Scripts.Cards;
using lifemastermod.Scripts.Power;
using lifemastermod.Scripts.PatchesNModels;
using System.Threading.Tasks;
using MegaCrit.Sts2.Core.CardSelection;
using MegaCrit.Sts2.Core.Combat.History.Entries;
using MegaCrit.Sts2.Core.Commands;
using MegaCrit.Sts2.Core.Entities.Cards;
using MegaCrit.Sts2.Core.Entities.Players;
using MegaCrit.Sts2.Core.GameActions.Multiplayer;
using MegaCrit.Sts2.Core.Helpers;
using MegaCrit.Sts2.Core.Localization.DynamicVars;
using MegaCrit.Sts2.Core.Models;
using MegaCrit.Sts2.Core.Models.Monsters;
using MegaCrit.Sts2.Core.Models.Orbs;
using MegaCrit.Sts2.Core.Models.Powers;

namespace lifemastermod.Scripts.Action;

public static class ReAction
{
    public static async Task PerformReAction(PlayerChoiceContext choiceContext, Player owner, int copyAmount)
    {

        var drawPile = PileType.Draw.GetPile(owner).Cards;
        List<CardModel> validCards;

        // MicFatePower lifts the tag filter, so any draw-pile card can be chosen. Otherwise only
        // cards tagged Group or Create qualify.
        if (owner.Creature.HasPower<MicFatePower>())
        {

            validCards = drawPile.ToList();
        }
        else
        {

            validCards = drawPile
                .Where(c => c.Tags.Contains(LMCardTags.Group) || c.Tags.Contains(LMCardTags.Create))
                .ToList();
        }

        // Returning before the selector means no prompt appears when no card qualifies.
        if (validCards.Count == 0) return;



        // Minimum and maximum are both 1, so the player picks exactly one card, shown with the
        // transform prompt text.
        var prefs = new CardSelectorPrefs(CardSelectorPrefs.TransformSelectionPrompt, 1, 1);
        var selectedCards = (await CardSelectCmd.FromSimpleGrid(
            choiceContext, validCards, owner, prefs)).ToList();


        if (selectedCards.Count > 0)
        {


            // Without ProsperousCrownPower, copyAmount becomes the amount of NightmarePower
            // applied to the owner, with the PointAdjustR template as its source. The chosen card
            // is then stored on the returned power, and no copies are made here.
            if (!owner.Creature.HasPower<ProsperousCrownPower>())
            {

                CardModel selectedCard = selectedCards.First();
                NightmarePower? power = await PowerCmd.Apply<NightmarePower>(
                    choiceContext,
                    owner.Creature,
                    copyAmount,
                    owner.Creature,
                    ModelDb.Card<PointAdjustR>(),
                    false);

                if (power != null)
                {
                    power.SetSelectedCard(selectedCard);
                }
            }
            else
            {

                CardModel selectedCard = selectedCards.First();
                // With ProsperousCrownPower, copyAmount clones go straight into hand now; a
                // copyAmount of 2 adds two clones, and 0 adds none.
                for (int i = 0; i < copyAmount; i++)
                {
                    var card = selectedCard.CreateClone();
                    await CardPileCmd.AddGeneratedCardToCombat(card, PileType.Hand, owner.Creature.Player);
                }
            }
        }
    }
}
