// Stand-in of the host game: small enums and unlock data.
namespace MegaCrit.Sts2.Core.Entities.Powers
{
    public enum PowerType { None, Buff, Debuff }

    /// <summary>Multi: a new application adds to the amount. Single: the first amount stays.</summary>
    public enum PowerStackType { None, Single, Multi }
}

namespace MegaCrit.Sts2.Core.Entities.Relics
{
    public enum RelicRarity { None, Starter, Common, Uncommon, Rare, Shop, Event, Ancient }
}

namespace MegaCrit.Sts2.Core.Entities.Characters
{
    public enum CharacterGender { Neutral, Feminine, Masculine }
}

namespace MegaCrit.Sts2.Core.ValueProps
{
    [Flags]
    public enum ValueProp { None = 0, Move = 1, Unblockable = 2, Unpowered = 4 }

    public static class DamageProps
    {
        /// <summary>The props of damage and block printed on a card.</summary>
        public static readonly ValueProp card = ValueProp.Move;
    }
}

namespace MegaCrit.Sts2.Core.Saves
{
    using MegaCrit.Sts2.Core.Models;

    /// <summary>Which models the profile has not unlocked yet.</summary>
    public class UnlockState
    {
        public HashSet<ModelId> Locked { get; } = new();

        public bool IsUnlocked(AbstractModel model) => !Locked.Contains(model.Id);
    }
}
