/*
 * Computes how far a card owner's in-combat card count has drifted from their deck size, as used
 * by REcardsVar and REcardsGhostVar. With no combat state, owner or character, the result is 0.
 */
using lifemastermod.Scripts.Cards;
using MegaCrit.Sts2.Core.Entities.Cards;
using MegaCrit.Sts2.Core.Models;



namespace lifemastermod.Scripts.Action;


public static class RECardLogicUtils
{

    public static int GetDeckDifference(CardModel card)
    {

        if (card?.CombatState == null || card.Owner?.Character == null)
        {
            return 0;
        }


        int battlefieldPilesCount =
            PileType.Discard.GetPile(card.Owner).Cards.Count +
            PileType.Hand.GetPile(card.Owner).Cards.Count +
            PileType.Draw.GetPile(card.Owner).Cards.Count;


        bool isInBattlefieldPiles =
            PileType.Discard.GetPile(card.Owner).Cards.Contains(card) ||
            PileType.Hand.GetPile(card.Owner).Cards.Contains(card) ||
            PileType.Draw.GetPile(card.Owner).Cards.Contains(card);


        // A card that is absent from discard, hand and draw, such as one being played, is added
        // once so that it still counts itself.
        int combatCardCount = isInBattlefieldPiles ? battlefieldPilesCount : battlefieldPilesCount + 1;


        int deckCount = PileType.Deck.GetPile(card.Owner).Cards.Count;


        int rawDifference = Math.Abs(combatCardCount - deckCount);


        // Each MirrorElf in hand doubles the result. A difference of 3 with two MirrorElf in hand
        // returns 12.
        foreach (var handCard in PileType.Hand.GetPile(card.Owner).Cards)
        {
            if (handCard is MirrorElf)
            {
                rawDifference *= 2;
            }
        }

        return rawDifference;
    }
}
