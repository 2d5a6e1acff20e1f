/*
 * A 3-cost multiplayer-only skill that gives each living teammate player random Rare cards from
 * their own character's card pool. The cards are added to each teammate's hand and cost nothing
 * for the rest of combat.
 */
using System;
using System.Collections.Generic;
using BaseLib.Abstracts;
using MegaCrit.Sts2.Core.Assets;
using MegaCrit.Sts2.Core.Bindings.MegaSpine;
using lifemastermod.Scripts.Character;
using MegaCrit.Sts2.Core.Commands;
using MegaCrit.Sts2.Core.Entities.Cards;
using MegaCrit.Sts2.Core.Entities.Multiplayer;
using MegaCrit.Sts2.Core.GameActions;
using MegaCrit.Sts2.Core.GameActions.Multiplayer;
using MegaCrit.Sts2.Core.HoverTips;
using MegaCrit.Sts2.Core.Localization;
using MegaCrit.Sts2.Core.Localization.DynamicVars;
using MegaCrit.Sts2.Core.Logging;
using MegaCrit.Sts2.Core.Models;
using MegaCrit.Sts2.Core.Nodes.Combat;
using MegaCrit.Sts2.Core.Nodes.Debug.Multiplayer;
using MegaCrit.Sts2.Core.Nodes.Rewards;
using MegaCrit.Sts2.Core.Nodes.Screens.MainMenu;
using MegaCrit.Sts2.Core.ValueProps;
using MegaCrit.Sts2.addons.mega_text;
using System.Threading.Tasks;
using System.Linq;
using lifemastermod.Scripts.Action;
using MegaCrit.Sts2.Core.Entities.Creatures;
using MegaCrit.Sts2.Core.Factories;
using MegaCrit.Sts2.Core.Nodes.Screens.CardSelection;
using MegaCrit.Sts2.Core.Random;

namespace lifemastermod.Scripts.Cards;

public class FateBuild() : AbstractLMCard(
    3, CardType.Skill, CardRarity.Rare, target: TargetType.AllAllies, true,
    true)
{
    /// <summary>
    /// The constraint limits this card to multiplayer runs, where teammates exist to receive the
    /// cards.
    /// </summary>
    public override CardMultiplayerConstraint MultiplayerConstraint => CardMultiplayerConstraint.MultiplayerOnly;

    public override IEnumerable<CardKeyword> CanonicalKeywords =>
    [
        ..base.CanonicalKeywords
    ];
    protected override IEnumerable<DynamicVar> CanonicalVars =>
    [ 
        new DynamicVar("RE", 2m),
        new DynamicVar("Dr", 6m),
        new DynamicVar("Dr2", 8m)
    ];
    protected override async Task OnPlay(PlayerChoiceContext choiceContext, CardPlay cardPlay)
    {
        int amount = (int)DynamicVars["RE"].BaseValue;

        // The filter keeps only living player creatures, so dead allies and non-player teammates
        // receive nothing.
        var otherPlayers = CombatState.GetTeammatesOf(Owner.Creature)
            .Where(c => c != null && c.IsAlive && c.IsPlayer);

        foreach (var creature in otherPlayers)
        {
            // A creature can pass the IsPlayer filter yet still have a null Player; such a
            // creature is skipped instead of failing.
            if (creature.Player != null)
            {
                // The pool is the teammate's unlocked cards, filtered by their run's multiplayer
                // constraint and then to Rare only. Generation uses that teammate's own player and
                // RNG stream, so results follow their run state. At most amount cards are
                // requested: 2, or 3 when upgraded.
                IEnumerable<CardModel> goldCards = CardFactory.GetForCombat(
                   creature.Player,
                   creature.Player.Character.CardPool.GetUnlockedCards(
                       creature.Player.UnlockState,
                       creature.Player.RunState.CardMultiplayerConstraint
                   ).Where(c => c.Rarity == CardRarity.Rare),
                   amount,
                   creature.Player.RunState.Rng.CombatCardGeneration
               );

                foreach (var card in goldCards)
                {
                    // Setting the card free before adding it means it already costs nothing when
                    // it enters the hand.
                    card.SetToFreeThisCombat();
                    await CardPileCmd.AddGeneratedCardToCombat(card, PileType.Hand, creature.Player);
                }
            }
        }
    }
    protected override void OnUpgrade()
    {
        // Only the card count changes on upgrade.
        DynamicVars["RE"].UpgradeValueBy(1);
    }
}
