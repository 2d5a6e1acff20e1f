// Stand-in of the host game: seeded random streams of a run.
namespace MegaCrit.Sts2.Core.Random;

/// <summary>A seeded random stream.</summary>
public class Rng
{
    private readonly System.Random _random;

    public Rng(int seed) => _random = new System.Random(seed);

    /// <summary>A value from 0 up to, not including, maxExclusive.</summary>
    public int NextInt(int maxExclusive) => _random.Next(maxExclusive);
}

/// <summary>The run's named random streams.</summary>
public class RunRngSet
{
    public RunRngSet(int seed)
    {
        CombatCardGeneration = new Rng(seed + 1);
        CombatPotionGeneration = new Rng(seed + 2);
        Shuffle = new Rng(seed + 3);
        CombatTargets = new Rng(seed + 4);
    }

    public Rng CombatCardGeneration { get; }

    public Rng CombatPotionGeneration { get; }

    public Rng Shuffle { get; }

    public Rng CombatTargets { get; }
}
