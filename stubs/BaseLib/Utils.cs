// Stand-in of BaseLib: the Pool attribute, and joining marked models to the game's pools.
using System.Reflection;
using System.Runtime.CompilerServices;
using BaseLib.Abstracts;
using BaseLib.Patches.Hooks;
using MegaCrit.Sts2.Core.Entities.Players;
using MegaCrit.Sts2.Core.Models;

namespace BaseLib.Utils;

/// <summary>Names the pool a model belongs to; subclasses inherit it unless they name their own.</summary>
[AttributeUsage(AttributeTargets.Class, Inherited = true, AllowMultiple = false)]
public class PoolAttribute : Attribute
{
    public PoolAttribute(Type poolType) => PoolType = poolType;

    public Type PoolType { get; }

    /// <summary>The canonical models of every loaded type marked for the pool, in load order.</summary>
    public static IEnumerable<AbstractModel> ModelsFor(Type poolType) =>
        AppDomain.CurrentDomain.GetAssemblies()
            .SelectMany(LoadableTypes)
            .Where(t => !t.IsAbstract && typeof(AbstractModel).IsAssignableFrom(t)
                && t.GetCustomAttribute<PoolAttribute>(true)?.PoolType == poolType)
            .Select(ModelDb.Get)
            .Where(m => m is not CustomCardModel { AutoAdd: false } && m is not CustomRelicModel { AutoAdd: false });

    private static IEnumerable<Type> LoadableTypes(Assembly assembly)
    {
        try
        {
            return assembly.GetTypes();
        }
        catch (ReflectionTypeLoadException e)
        {
            return e.Types.OfType<Type>();
        }
    }
}

internal static class GameHooks
{
    /// <summary>Joins BaseLib to the game when BaseLib is loaded: marked models fill pools, and hand size counts modifiers.</summary>
    [ModuleInitializer]
    internal static void Install()
    {
        PoolModel<CardModel>.PoolAdditions = PoolAttribute.ModelsFor;
        PoolModel<RelicModel>.PoolAdditions = PoolAttribute.ModelsFor;
        PoolModel<PotionModel>.PoolAdditions = PoolAttribute.ModelsFor;
        PlayerCombatState.MaxHandSize = MaxHandSizePatch.GetMaxHandSize;
    }
}
