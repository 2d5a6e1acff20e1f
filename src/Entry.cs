/*
 * Bootstraps the mod and changes several game behaviors for the LMCharacter character through
 * Harmony prefixes. Init applies every patch class in the assembly, then registers Godot scripts
 * and the config. After that, the nested classes intercept game methods whenever the game calls
 * them. Each prefix either returns false to skip the game's method, setting any result itself, or
 * returns true to let the method run unchanged. The patches skip The Architect's WinRun when no
 * dialogue is loaded, swap the ArchaicTooth and DustyTome card choices for this character, and
 * stop three progress-epoch checks for it.
 */
using System.Threading.Tasks;
using Godot;
using Godot.Bridge;
using MegaCrit.Sts2.Core.Assets;
using MegaCrit.Sts2.Core.Helpers;
using MegaCrit.Sts2.Core.Logging;
using MegaCrit.Sts2.Core.Modding;
using MegaCrit.Sts2.Core.Commands;
using MegaCrit.Sts2.Core.Context;
using MegaCrit.Sts2.Core.Models;
using MegaCrit.Sts2.Core.Models.Events;
using MegaCrit.Sts2.Core.Runs;
using HarmonyLib;
using MegaCrit.Sts2.Core.CardSelection;
using System.Linq;
using MegaCrit.Sts2.Core.Models.Cards;
using MegaCrit.Sts2.Core.Models.Characters;
using MegaCrit.Sts2.Core.Models.Powers;
using MegaCrit.Sts2.Core.Models.Relics;
using BaseLib.Config;
using MegaCrit.Sts2.Core.Saves.Managers;
using MegaCrit.Sts2.Core.Entities.Powers;
using MegaCrit.Sts2.Core.Entities.Players;
using MegaCrit.Sts2.Core.Entities.Cards;
using System;
using System.Reflection;
using lifemastermod.Scripts.Cards;

namespace lifemastermod.Scripts;

[ModInitializer("Init")]
public class Entry
{
  public static void Init()
    {
        // PatchAll with no arguments scans this assembly for HarmonyPatch classes, so each nested
        // patch below takes effect here; nothing is patched until Init runs.
        Harmony harmony = new Harmony("lifemastermod");
        harmony.PatchAll();

        // Registers this assembly's Godot script classes with the bridge so scenes can bind to
        // them.
        ScriptManagerBridge.LookupScriptsInAssembly(typeof(Entry).Assembly);

        Log.Debug("Mod initialized!");
        ModConfigRegistry.Register("lifemastermod", new ModConfig());
    }

        [HarmonyPatch(typeof(MegaCrit.Sts2.Core.Models.Events.TheArchitect), "WinRun")]
        internal static class TheArchitectWinRunPatch
        {
            /// <summary>
            /// Reads the private _dialogue field by reflection. A non-null value lets the game's
            /// WinRun run. A null value, or a field that cannot be found, skips it.
            /// </summary>
            private static bool Prefix(
                MegaCrit.Sts2.Core.Models.Events.TheArchitect __instance,
                ref Task __result)
            {
                FieldInfo dialogueField = AccessTools.Field(
                    typeof(MegaCrit.Sts2.Core.Models.Events.TheArchitect),
                    "_dialogue");

                object? dialogueValue =
                    dialogueField != null
                    ? dialogueField.GetValue(__instance)
                    : null;

                if (dialogueValue != null)
                {
                    return true;
                }

                // Only the owner's own client marks the local player ready; other clients skip the
                // call.
                if (LocalContext.IsMe(__instance.Owner))
                {
                    RunManager.Instance.ActChangeSynchronizer.SetLocalPlayerReady();
                }

                // A skipped original leaves __result unset, so a completed task is returned to
                // keep callers that await it from receiving null.
                __result = Task.CompletedTask;
                return false;
            }
        }
    
        [HarmonyPatch(
            typeof(MegaCrit.Sts2.Core.Models.Relics.ArchaicTooth),
            nameof(MegaCrit.Sts2.Core.Models.Relics.ArchaicTooth.GetTranscendenceStarterCard))]
        internal static class ArchaicToothGetTranscendenceStarterCardPatch
        {
            private static bool Prefix(
                MegaCrit.Sts2.Core.Models.Relics.ArchaicTooth __instance,
                MegaCrit.Sts2.Core.Entities.Players.Player player,
                ref MegaCrit.Sts2.Core.Models.CardModel __result)
            {
                // For this character the original never runs: the result is the first
                // NeverEndMiracle in the deck, or null when the deck holds none.
                if (player.Character is lifemastermod.Scripts.Characters.LMCharacter)
                {
                    __result = player.Deck.Cards.FirstOrDefault(c => c is lifemastermod.Scripts.Cards.NeverEndMiracle);
                    return false;
                }

                return true;
            }
        }
        
        [HarmonyPatch(
            typeof(MegaCrit.Sts2.Core.Models.Relics.ArchaicTooth),
            nameof(MegaCrit.Sts2.Core.Models.Relics.ArchaicTooth.GetTranscendenceTransformedCard))]
        internal static class ArchaicToothGetTranscendenceTransformedCardPatch
        {
            private static bool Prefix(
                MegaCrit.Sts2.Core.Models.Relics.ArchaicTooth __instance,
                MegaCrit.Sts2.Core.Models.CardModel starterCard,
                ref MegaCrit.Sts2.Core.Models.CardModel __result)
            {
                if (starterCard is lifemastermod.Scripts.Cards.NeverEndMiracle)
                {
                    // Builds a fresh NeverEndWish for the same owner; any other starter card falls
                    // through to the game's own transform.
                    __result = starterCard.Owner.RunState.CreateCard(
                        ModelDb.Card<lifemastermod.Scripts.Cards.NeverEndWish>(),
                        starterCard.Owner);
                    if (starterCard.IsUpgraded)
                    {
                        // Carries the upgrade across, so an upgraded NeverEndMiracle becomes an
                        // upgraded NeverEndWish.
                        MegaCrit.Sts2.Core.Commands.CardCmd.Upgrade(
                            __result,
                            MegaCrit.Sts2.Core.Nodes.CommonUi.CardPreviewStyle.EventLayout);
                    }
                    return false;
                }

                return true;
            }
        }
        
        [HarmonyPatch(
            typeof(MegaCrit.Sts2.Core.Models.Relics.DustyTome),
            nameof(MegaCrit.Sts2.Core.Models.Relics.DustyTome.SetupForPlayer))]
        internal static class DustyTomeSetupForPlayerPatch
        {
            private static bool Prefix(
                MegaCrit.Sts2.Core.Models.Relics.DustyTome __instance,
                MegaCrit.Sts2.Core.Entities.Players.Player player)
            {
                if (player.Character is lifemastermod.Scripts.Characters.LMCharacter)
                {
                    // Fixes the tome's card to ReForm and skips the original setup, so none of the
                    // game's own pick logic runs for this player.
                    __instance.AncientCard = ModelDb.Card<lifemastermod.Scripts.Cards.ReForm>().Id;
                    return false;
                }
                return true;
            }
        }

    [HarmonyPatch(typeof(ProgressSaveManager), "ObtainCharUnlockEpoch")]
    public static class ProgressSaveManager_ObtainCharUnlockEpoch_Patch
    {
        private static bool Prefix(
            ProgressSaveManager __instance,
            Player localPlayer)
        {
            // Returning false for this character skips the unlock epoch entirely; all other
            // characters reach the original.
            return !(localPlayer.Character is lifemastermod.Scripts.Characters.LMCharacter);
        }
    }
    [HarmonyPatch(typeof(ProgressSaveManager), "CheckFifteenElitesDefeatedEpoch")]
    public static class ProgressSaveManager_CheckFifteenElitesDefeatedEpoch_Patch
    {
        private static bool Prefix(
            ProgressSaveManager __instance,
            Player localPlayer)
        {
            return !(localPlayer.Character is lifemastermod.Scripts.Characters.LMCharacter);
        }
    }
    [HarmonyPatch(typeof(ProgressSaveManager), "CheckFifteenBossesDefeatedEpoch")]
    public static class ProgressSaveManager_CheckFifteenBossesDefeatedEpoch_Patch
    {
        private static bool Prefix(
            ProgressSaveManager __instance,
            Player localPlayer)
        {
            // Unlike the two prefixes above, this one matches on id text, not on type: any
            // character whose id contains LifeMasterMod in any letter case is skipped.
            return !(localPlayer.Character.Id.ToString().Contains("LifeMasterMod",
            StringComparison.OrdinalIgnoreCase));
        }
    }
}
