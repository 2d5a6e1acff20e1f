// Stand-in of the host game: random cards and potions for a combat.
using MegaCrit.Sts2.Core.Entities.Players;
using MegaCrit.Sts2.Core.Models;
using MegaCrit.Sts2.Core.Models.Potions;
using MegaCrit.Sts2.Core.Random;

namespace MegaCrit.Sts2.Core.Factories;

public static class CardFactory
{
    /// <summary>count cards picked at random from the given ones, as new combat cards of the player.</summary>
    public static IEnumerable<CardModel> GetForCombat(Player player, IEnumerable<CardModel> cards, int count, Rng rng)
    {
        List<CardModel> options = cards.ToList();
        var picked = new List<CardModel>();
        for (int i = 0; i < count && options.Count > 0; i++)
        {
            picked.Add(player.PlayerCombatState!.CombatState.CreateCard(options[rng.NextInt(options.Count)], player));
        }
        return picked;
    }
}

public static class PotionFactory
{
    /// <summary>A random potion from the character's pool and the shared pool.</summary>
    public static PotionModel CreateRandomPotionInCombat(Player player, Rng rng)
    {
        List<PotionModel> options = player.Character.PotionPool.AllPotions
            .Concat(ModelDb.PotionPool<SharedPotionPool>().AllPotions).ToList();
        return options[rng.NextInt(options.Count)];
    }
}
