// Stand-in of the host game: the event, relics and save manager whose methods the mod patches.
// Their bodies are plain rules with a result that can be read back, kept out of line so they can be patched.
using System.Runtime.CompilerServices;
using MegaCrit.Sts2.Core.Entities.Cards;
using MegaCrit.Sts2.Core.Entities.Players;
using MegaCrit.Sts2.Core.Entities.Relics;
using MegaCrit.Sts2.Core.Models;

namespace MegaCrit.Sts2.Core.Models.Events
{
    /// <summary>The final event, which ends the run once won.</summary>
    public class TheArchitect : AbstractModel
    {
        private string? _dialogue;

        public Player? Owner { get; set; }

        public void LoadDialogue(string dialogue) => _dialogue = dialogue;

        [MethodImpl(MethodImplOptions.NoInlining)]
        public Task WinRun()
        {
            Owner!.RunState.IsOver = true;
            return Task.CompletedTask;
        }
    }
}

namespace MegaCrit.Sts2.Core.Models.Relics
{
    public class ArchaicTooth : RelicModel
    {
        public override RelicRarity Rarity => RelicRarity.Ancient;

        /// <summary>The deck's first Basic card.</summary>
        [MethodImpl(MethodImplOptions.NoInlining)]
        public CardModel? GetTranscendenceStarterCard(Player player) =>
            player.Deck.Cards.FirstOrDefault(c => c.Rarity == CardRarity.Basic);

        /// <summary>The card a transcendence card turns into, as a new deck card; null for other cards.</summary>
        [MethodImpl(MethodImplOptions.NoInlining)]
        public CardModel? GetTranscendenceTransformedCard(CardModel starterCard) =>
            starterCard is ITranscendenceCard transcendence
                ? starterCard.Owner!.RunState.CreateCard(transcendence.GetTranscendenceTransformedCard(), starterCard.Owner)
                : null;
    }

    public class DustyTome : RelicModel
    {
        public override RelicRarity Rarity => RelicRarity.Ancient;

        /// <summary>The ancient card the tome gives.</summary>
        public ModelId? AncientCard { get; set; }

        /// <summary>Picks the first Ancient card of the player's card pool.</summary>
        [MethodImpl(MethodImplOptions.NoInlining)]
        public void SetupForPlayer(Player player)
        {
            AncientCard = player.Character.CardPool.AllCards.FirstOrDefault(c => c.Rarity == CardRarity.Ancient)?.Id;
        }
    }
}

namespace MegaCrit.Sts2.Core.Saves.Managers
{
    /// <summary>Progress across runs, and the epochs it unlocks.</summary>
    public class ProgressSaveManager
    {
        public static ProgressSaveManager Instance { get; } = new();

        public List<string> ObtainedEpochs { get; } = new();

        public int ElitesDefeated { get; set; }

        public int BossesDefeated { get; set; }

        [MethodImpl(MethodImplOptions.NoInlining)]
        public void ObtainCharUnlockEpoch(Player localPlayer, int act)
        {
            ObtainedEpochs.Add($"{localPlayer.Character.Id.Entry}_ACT{act}");
        }

        [MethodImpl(MethodImplOptions.NoInlining)]
        public void CheckFifteenElitesDefeatedEpoch(Player localPlayer)
        {
            if (ElitesDefeated >= 15) ObtainedEpochs.Add($"{localPlayer.Character.Id.Entry}_ELITES");
        }

        [MethodImpl(MethodImplOptions.NoInlining)]
        public void CheckFifteenBossesDefeatedEpoch(Player localPlayer)
        {
            if (BossesDefeated >= 15) ObtainedEpochs.Add($"{localPlayer.Character.Id.Entry}_BOSSES");
        }
    }
}
