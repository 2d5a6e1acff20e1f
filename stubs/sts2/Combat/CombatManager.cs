// Stand-in of the host game: entering a combat, the turn flow, and playing a card.
using MegaCrit.Sts2.Core.Combat.History;
using MegaCrit.Sts2.Core.Combat.History.Entries;
using MegaCrit.Sts2.Core.Commands;
using MegaCrit.Sts2.Core.Entities.Cards;
using MegaCrit.Sts2.Core.Entities.Creatures;
using MegaCrit.Sts2.Core.Entities.Players;
using MegaCrit.Sts2.Core.GameActions.Multiplayer;
using MegaCrit.Sts2.Core.Hooks;
using MegaCrit.Sts2.Core.Models;
using MegaCrit.Sts2.Core.Rooms;
using MegaCrit.Sts2.Core.Runs;

namespace MegaCrit.Sts2.Core.Combat;

public class CombatManager
{
    public const int BaseMaxEnergy = 3;
    public const int BaseHandDraw = 5;

    public static CombatManager Instance { get; } = new();

    public CombatState? CombatState { get; private set; }

    public bool IsInProgress => CombatState is { IsOver: false };

    public CombatHistory History { get; private set; } = new();

    /// <summary>
    /// Enters a combat room: each player's deck is copied, shuffled, into the draw pile (Innate cards on top),
    /// relics, powers and deck cards hear AfterRoomEntered, then the first player turn starts.
    /// </summary>
    public async Task<CombatState> StartCombat(RunState run, IEnumerable<Creature> enemies)
    {
        var combatState = new CombatState(run.Players, enemies.ToList()) { RoundNumber = 1 };
        CombatState = combatState;
        History = new CombatHistory();
        foreach (Creature creature in combatState.Creatures) creature.CombatState = combatState;
        foreach (Player player in run.Players)
        {
            player.Creature.Block = 0;
            player.Creature.ClearPowers();
            player.PlayerCombatState = new PlayerCombatState(combatState);
            List<CardModel> deck = player.Deck.Cards.ToList();
            foreach (CardModel deckCard in deck)
            {
                CardModel card = (CardModel)deckCard.MutableCopy();
                card.CombatState = combatState;
                bool innate = card.Keywords.Contains(CardKeyword.Innate);
                player.PlayerCombatState.DrawPile.Insert(card, innate ? CardPilePosition.Top : CardPilePosition.Random, run.Rng.Shuffle);
            }
        }
        var room = new CombatRoom(combatState);
        foreach (Player player in run.Players)
        {
            var listeners = new List<AbstractModel>(player.Relics);
            listeners.AddRange(player.Creature.Powers);
            listeners.AddRange(player.Deck.Cards);
            foreach (AbstractModel listener in listeners) await listener.AfterRoomEntered(room);
        }
        await StartPlayerTurns();
        return combatState;
    }

    /// <summary>
    /// Plays a card from its owner's hand: checks IsPlayable and energy, spends it, records the play,
    /// runs OnPlay once plus BaseReplayCount times, then moves the card to its result pile.
    /// </summary>
    public async Task<bool> PlayCard(CardModel card, Creature? target)
    {
        CombatState combatState = CombatState ?? throw new InvalidOperationException("no combat");
        Player player = card.Owner ?? throw new InvalidOperationException($"{card.Id} has no owner");
        PlayerCombatState state = player.PlayerCombatState!;
        if (combatState.IsOver || card.Pile != state.Hand || !card.CanBePlayed) return false;
        int cost = card.CostsX ? state.Energy : card.EnergyCost.GetAmountToSpend();
        if (cost > state.Energy) return false;
        state.Energy -= cost;
        card.EnergyXValue = cost;
        await CardPileCmd.Move(card, PileType.Play, CardPilePosition.Bottom, card);
        var cardPlay = new CardPlay(card, target);
        History.CardPlaysStarted.Add(new CardPlayStartedEntry(cardPlay, combatState));
        var context = new HookPlayerChoiceContext(player, player.NetId, GameActionType.CombatPlayPhase);
        for (int i = 0; i <= card.BaseReplayCount; i++) await card.Play(context, cardPlay);
        if (card.Pile == state.PlayPile) await CardPileCmd.Move(card, card.ResultPileForPlay, CardPilePosition.Top, card);
        return true;
    }

    /// <summary>Ends the players' turn: Retain cards stay, Ethereal ones are exhausted, the rest discarded; then the next round starts.</summary>
    public async Task EndTurn()
    {
        CombatState combatState = CombatState ?? throw new InvalidOperationException("no combat");
        foreach (Player player in combatState.Players)
        {
            foreach (CardModel card in player.PlayerCombatState!.Hand.Cards.ToList())
            {
                if (card.Keywords.Contains(CardKeyword.Retain)) continue;
                bool ethereal = card.Keywords.Contains(CardKeyword.Ethereal);
                await CardPileCmd.Move(card, ethereal ? PileType.Exhaust : PileType.Discard, CardPilePosition.Top, null);
            }
        }
        combatState.RoundNumber++;
        await StartPlayerTurns();
    }

    /// <summary>
    /// Each player's turn: energy set to ModifyMaxEnergy(3), BeforeHandDraw, a draw of ModifyHandDraw(5),
    /// then AfterPlayerTurnStart.
    /// </summary>
    private async Task StartPlayerTurns()
    {
        CombatState combatState = CombatState!;
        foreach (Player player in combatState.Players)
        {
            PlayerCombatState state = player.PlayerCombatState!;
            var context = new HookPlayerChoiceContext(player, player.NetId, GameActionType.Combat);
            state.TurnNumber++;
            player.Creature.Block = 0;
            decimal maxEnergy = Hook.Listeners(combatState).Aggregate((decimal)BaseMaxEnergy, (n, l) => l.ModifyMaxEnergy(player, n));
            state.Energy = (int)maxEnergy;
            await Hook.Each(combatState, l => l.BeforeHandDraw(player, context, combatState));
            decimal handDraw = Hook.Listeners(combatState).Aggregate((decimal)BaseHandDraw, (n, l) => l.ModifyHandDraw(player, n));
            await CardPileCmd.Draw(context, handDraw, player, true);
            await Hook.Each(combatState, l => l.AfterPlayerTurnStart(context, player));
        }
    }
}
