// Stand-in of the host game: card enums, piles and plays.
using MegaCrit.Sts2.Core.Entities.Creatures;
using MegaCrit.Sts2.Core.Entities.Players;
using MegaCrit.Sts2.Core.Models;

namespace MegaCrit.Sts2.Core.Entities.Cards;

public enum CardType { None, Attack, Skill, Power, Status, Curse }

public enum CardRarity { None, Basic, Common, Uncommon, Rare, Ancient, Event, Token }

public enum TargetType { None, Self, AnyEnemy, AllEnemies, RandomEnemy, AllAllies }

public enum CardKeyword { None, Exhaust, Ethereal, Innate, Retain, Unplayable }

public enum CardTag { None, Strike, Defend }

public enum PileType { None, Draw, Hand, Discard, Exhaust, Play, Deck, Removed }

public enum CardPilePosition { Bottom, Top, Random }

public enum CardPreviewMode { Normal, Upgrade }

public enum CardMultiplayerConstraint { None, MultiplayerOnly, SingleplayerOnly }

/// <summary>A card that an ancient relic can turn into another card.</summary>
public interface ITranscendenceCard
{
    CardModel GetTranscendenceTransformedCard();
}

/// <summary>An ordered pile of cards; index 0 is the top.</summary>
public class CardPile
{
    private readonly List<CardModel> _cards = new();

    public CardPile(PileType type) => Type = type;

    public PileType Type { get; }

    public IReadOnlyList<CardModel> Cards => _cards;

    internal void Insert(CardModel card, CardPilePosition position, Random.Rng rng)
    {
        int index = position switch
        {
            CardPilePosition.Top => 0,
            CardPilePosition.Random => rng.NextInt(_cards.Count + 1),
            _ => _cards.Count,
        };
        _cards.Insert(index, card);
        card.Pile = this;
    }

    internal void Replace(CardModel oldCard, CardModel newCard)
    {
        _cards[_cards.IndexOf(oldCard)] = newCard;
        oldCard.Pile = null;
        newCard.Pile = this;
    }

    internal bool Remove(CardModel card)
    {
        if (!_cards.Remove(card)) return false;
        card.Pile = null;
        return true;
    }
}

public static class PileTypeExtensions
{
    /// <summary>The player's pile of this type: the run deck or one of the combat piles.</summary>
    public static CardPile GetPile(this PileType type, Player player)
    {
        if (type == PileType.Deck) return player.Deck;
        PlayerCombatState state = player.PlayerCombatState
            ?? throw new InvalidOperationException($"{type} pile asked outside combat");
        return type switch
        {
            PileType.Draw => state.DrawPile,
            PileType.Hand => state.Hand,
            PileType.Discard => state.DiscardPile,
            PileType.Exhaust => state.ExhaustPile,
            PileType.Play => state.PlayPile,
            _ => throw new ArgumentOutOfRangeException(nameof(type), type, "no such pile"),
        };
    }
}

/// <summary>One play of a card, with its target.</summary>
public class CardPlay
{
    public CardPlay(CardModel card, Creature? target)
    {
        Card = card;
        Target = target;
    }

    public CardModel Card { get; }

    public Creature? Target { get; }
}
