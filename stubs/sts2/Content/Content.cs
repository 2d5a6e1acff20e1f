// Stand-in of the host game: the game's own cards, powers, potions and pools that the mod names.
using MegaCrit.Sts2.Core.Entities.Cards;
using MegaCrit.Sts2.Core.Entities.Powers;
using MegaCrit.Sts2.Core.Models;

namespace MegaCrit.Sts2.Core.Models.Cards
{
    public sealed class Dazed : CardModel
    {
        public Dazed() : base(-1, CardType.Status, CardRarity.Token, TargetType.None)
        {
        }

        public override IEnumerable<CardKeyword> CanonicalKeywords => new[] { CardKeyword.Unplayable, CardKeyword.Ethereal };
    }

    public sealed class Void : CardModel
    {
        public Void() : base(-1, CardType.Status, CardRarity.Token, TargetType.None)
        {
        }

        public override IEnumerable<CardKeyword> CanonicalKeywords => new[] { CardKeyword.Unplayable, CardKeyword.Ethereal };
    }

    /// <summary>Cards any character may find; mods add theirs through the pool additions.</summary>
    public sealed class ColorlessCardPool : CardPoolModel
    {
    }
}

namespace MegaCrit.Sts2.Core.Models.Potions
{
    public sealed class BlockPotion : PotionModel
    {
    }

    public sealed class EnergyPotion : PotionModel
    {
    }

    /// <summary>Potions any character may find.</summary>
    public sealed class SharedPotionPool : PotionPoolModel
    {
        protected override IEnumerable<PotionModel> GenerateAll() =>
            new PotionModel[] { ModelDb.Potion<BlockPotion>(), ModelDb.Potion<EnergyPotion>() };
    }
}

namespace MegaCrit.Sts2.Core.Models.Powers
{
    public abstract class StackingPower : PowerModel
    {
        public override PowerStackType StackType => PowerStackType.Multi;
    }

    public abstract class BuffPower : StackingPower
    {
        public override PowerType Type => PowerType.Buff;
    }

    public abstract class DebuffPower : StackingPower
    {
        public override PowerType Type => PowerType.Debuff;
    }

    public sealed class StrengthPower : BuffPower { }

    public sealed class DexterityPower : BuffPower { }

    public sealed class PlatingPower : BuffPower { }

    public sealed class ThornsPower : BuffPower { }

    public sealed class VigorPower : BuffPower { }

    public sealed class ShadowStepPower : BuffPower { }

    public sealed class SetupStrikePower : BuffPower { }

    public sealed class FeelNoPainPower : BuffPower { }

    public sealed class DrawCardsNextTurnPower : BuffPower { }

    public sealed class BlurPower : BuffPower { }

    public sealed class WeakPower : DebuffPower { }

    public sealed class VulnerablePower : DebuffPower { }

    public sealed class PoisonPower : DebuffPower { }

    public sealed class PiercingWailPower : DebuffPower { }

    public sealed class NoDrawPower : DebuffPower { }

    /// <summary>Remembers the card whose copies it will give.</summary>
    public sealed class NightmarePower : BuffPower
    {
        public CardModel? SelectedCard { get; private set; }

        public void SetSelectedCard(CardModel card) => SelectedCard = card;
    }
}
