// The host's part: load the mod, start a run with its character, enter a combat and play two turns.
using System.Reflection;
using MegaCrit.Sts2.Core.CardSelection;
using MegaCrit.Sts2.Core.Combat;
using MegaCrit.Sts2.Core.Commands;
using MegaCrit.Sts2.Core.Entities.Cards;
using MegaCrit.Sts2.Core.Entities.Creatures;
using MegaCrit.Sts2.Core.Entities.Players;
using MegaCrit.Sts2.Core.Modding;
using MegaCrit.Sts2.Core.Models;
using MegaCrit.Sts2.Core.Runs;

// The mod is registered with ModManager before any of its models are looked up through ModelDb.
Assembly mod = Assembly.Load("lifemastermod");
ModManager.LoadMod(mod);
// This takes the first concrete CharacterModel subclass in the mod. First throws if the mod
// defines none. If it defines several, whichever GetTypes lists first wins.
Type characterType = mod.GetTypes().First(t => !t.IsAbstract && typeof(CharacterModel).IsAssignableFrom(t));
var character = (CharacterModel)ModelDb.Get(characterType);

// A simple selector: as many of the offered cards as the choice allows, in the order offered.
CardSelectCmd.Selector = (options, prefs) =>
{
    // Take(MaxSelect) ignores MinSelect, and when there are fewer options than MaxSelect it
    // returns every option. CardSelectCmd.Choose still checks the result against MinSelect.
    List<CardModel> picked = options.Take(prefs.MaxSelect).ToList();
    Console.WriteLine($"    choose {prefs.MinSelect}-{prefs.MaxSelect} of [{Names(options)}]: {Names(picked)}");
    return picked;
};

RunState run = RunManager.Instance.StartRun([character], seed: 2024);
Player player = run.Players[0];
Console.WriteLine($"Run started with {character.Id.Entry}: {player.Creature.CurrentHp} HP, relics {string.Join(", ", player.Relics.Select(r => r.Id.Entry))}");
Console.WriteLine($"Deck ({player.Deck.Cards.Count}): {Names(player.Deck.Cards)}");

var monster = new Creature("Training Dummy", 150);
CombatManager combat = CombatManager.Instance;
// StartCombat already starts the first player turn, so energy and hand are set before the turn
// loop reads them.
await combat.StartCombat(run, [monster]);
Console.WriteLine($"Combat entered against {monster.Name} ({monster.CurrentHp} HP)");

for (int turn = 1; turn <= 2; turn++)
{
    PlayerCombatState state = player.PlayerCombatState!;
    Console.WriteLine($"\nTurn {turn}: energy {state.Energy}, hand: {Names(state.Hand.Cards)}");
    // The cap of 12 plays bounds a turn even if cards stay playable without end. The loop also
    // stops as soon as the combat is over.
    for (int plays = 0; plays < 12 && combat.IsInProgress; plays++)
    {
        CardModel? played = null;
        // The hand is copied with ToList because PlayCard moves cards out of it during the scan.
        foreach (CardModel card in state.Hand.Cards.ToList())
        {
            // Only AnyEnemy cards get the dummy as their target; every other card gets null.
            Creature? target = card.TargetType is TargetType.AnyEnemy ? monster : null;
            int hp = monster.CurrentHp;
            // PlayCard returns false for an unplayable or unaffordable card, so the scan goes on
            // to the next one. After one play the scan breaks and starts again on the changed
            // hand.
            if (!await combat.PlayCard(card, target)) continue;
            played = card;
            Console.WriteLine($"  play {card.Id.Entry}: {monster.Name} HP {hp} -> {monster.CurrentHp}");
            Console.WriteLine($"    {Status(player, monster)}");
            break;
        }
        // No card in the hand could be played, so this turn's plays are over.
        if (played == null) break;
    }
    // EndTurn discards or exhausts the hand and starts the next round, which resets energy and
    // draws a new hand.
    await combat.EndTurn();
}
Console.WriteLine($"\nAfter two turns: {Status(player, monster)}");

// An upgraded card is shown with a trailing "+".
static string Names(IEnumerable<CardModel> cards) =>
    string.Join(", ", cards.Select(c => c.Id.Entry + (c.IsUpgraded ? "+" : "")));

static string Status(Player player, Creature monster)
{
    // The null-forgiving operator relies on Status being called only after StartCombat has set
    // PlayerCombatState.
    PlayerCombatState state = player.PlayerCombatState!;
    string powers = string.Join(", ", player.Creature.Powers.Select(p => $"{p.Id.Entry} {p.Amount}"));
    string enemyPowers = string.Join(", ", monster.Powers.Select(p => $"{p.Id.Entry} {p.Amount}"));
    return $"HP {player.Creature.CurrentHp}, block {player.Creature.Block}, energy {state.Energy}, " +
        $"powers [{powers}], enemy powers [{enemyPowers}], " +
        $"piles draw {state.DrawPile.Cards.Count} / hand {state.Hand.Cards.Count} / discard {state.DiscardPile.Cards.Count} / exhaust {state.ExhaustPile.Cards.Count}";
}
