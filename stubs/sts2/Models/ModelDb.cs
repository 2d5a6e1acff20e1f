// Stand-in of the host game: one canonical instance per model type.
namespace MegaCrit.Sts2.Core.Models;

public static class ModelDb
{
    private static readonly Dictionary<Type, AbstractModel> Canonicals = new();

    /// <summary>The canonical instance of a model type, made on first use.</summary>
    public static AbstractModel Get(Type type)
    {
        lock (Canonicals)
        {
            if (!Canonicals.TryGetValue(type, out AbstractModel? model))
            {
                model = (AbstractModel)Activator.CreateInstance(type)!;
                Canonicals[type] = model;
            }
            return model;
        }
    }

    public static CardModel Card<T>() where T : CardModel => (CardModel)Get(typeof(T));

    public static T Relic<T>() where T : RelicModel => (T)Get(typeof(T));

    public static T Power<T>() where T : PowerModel => (T)Get(typeof(T));

    public static T Character<T>() where T : CharacterModel => (T)Get(typeof(T));

    public static T Potion<T>() where T : PotionModel => (T)Get(typeof(T));

    public static T CardPool<T>() where T : CardPoolModel => (T)Get(typeof(T));

    public static T RelicPool<T>() where T : RelicPoolModel => (T)Get(typeof(T));

    public static T PotionPool<T>() where T : PotionPoolModel => (T)Get(typeof(T));
}
