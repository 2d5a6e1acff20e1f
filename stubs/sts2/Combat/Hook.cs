// Stand-in of the host game: who hears the game's hooks.
using MegaCrit.Sts2.Core.Combat;
using MegaCrit.Sts2.Core.Entities.Players;
using MegaCrit.Sts2.Core.Models;

namespace MegaCrit.Sts2.Core.Hooks;

internal static class Hook
{
    /// <summary>The combat's listeners: the players' combat cards, every creature's powers, the players' relics.</summary>
    public static List<AbstractModel> Listeners(CombatState? combatState)
    {
        var listeners = new List<AbstractModel>();
        if (combatState == null) return listeners;
        foreach (Player player in combatState.Players)
        {
            if (player.PlayerCombatState != null)
                listeners.AddRange(player.PlayerCombatState.AllCards.Where(c => c.ShouldReceiveCombatHooks));
        }
        foreach (var creature in combatState.Creatures) listeners.AddRange(creature.Powers);
        foreach (Player player in combatState.Players) listeners.AddRange(player.Relics);
        return listeners;
    }

    public static async Task Each(CombatState? combatState, Func<AbstractModel, Task> hook)
    {
        foreach (AbstractModel listener in Listeners(combatState)) await hook(listener);
    }
}
