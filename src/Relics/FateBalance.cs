/*
 * An event relic that acts at the start of each of its owner's turns. It discards the whole hand
 * and replaces it with the same number of random cards from the character's unlocked pool. The
 * declared dynamic vars are not read by this turn logic.
 */
using BaseLib.Utils;
using Godot;
using lifemastermod.Scripts.PatchesNModels;
using static MegaCrit.Sts2.Core.Entities.Creatures.Creature;
using MegaCrit.Sts2.Core.Commands;
using MegaCrit.Sts2.Core.Context;
using MegaCrit.Sts2.Core.Entities.Cards;
using MegaCrit.Sts2.Core.Entities.Creatures;
using MegaCrit.Sts2.Core.Entities.Players;
using MegaCrit.Sts2.Core.Entities.Relics;
using MegaCrit.Sts2.Core.Factories;
using MegaCrit.Sts2.Core.GameActions.Multiplayer;
using MegaCrit.Sts2.Core.Helpers;
using MegaCrit.Sts2.Core.HoverTips;
using MegaCrit.Sts2.Core.Localization.DynamicVars;
using MegaCrit.Sts2.Core.Models;
using MegaCrit.Sts2.Core.Models.Cards;
using MegaCrit.Sts2.Core.Models.Characters;
using MegaCrit.Sts2.Core.Models.Powers;

namespace lifemastermod.Scripts.Relics;

[Pool(typeof(LMRelicPool))]
public class FateBalance : AbstractLMRelic
{
    public override RelicRarity Rarity => RelicRarity.Event;

    protected override IEnumerable<DynamicVar> CanonicalVars
    {
        get
        {
            return
            [
                new EnergyVar(1),
                new DynamicVar("Power",
                        1),
                new CardsVar(1)
            ];
        }
    }

    public override async Task AfterPlayerTurnStart(PlayerChoiceContext choiceContext, Player player)
    {
        if (player == Owner)
        {
            IEnumerable<CardModel> cards = PileType.Hand.GetPile(Owner).Cards;
            // The count is taken before discarding, because the hand pile empties afterwards: a
            // hand of 4 yields 4 new cards, and an empty hand yields none.
            int exhaustCount = cards.Count();
            await CardCmd.Discard(choiceContext, cards);

            // Picks from the owner character's unlocked cards under the run's multiplayer
            // constraint, using the combat card-generation RNG.
            List<CardModel> list = CardFactory.GetForCombat(Owner, Owner.Character.CardPool.GetUnlockedCards(Owner.UnlockState, Owner.RunState.CardMultiplayerConstraint), exhaustCount, Owner.RunState.Rng.CombatCardGeneration).ToList();
            // The generated cards are upgraded before they go to the hand.
            CardCmd.Upgrade(list);

            // The new cards go straight into the emptied hand, so each turn starts with a fully
            // replaced hand.
            await CardPileCmd.AddGeneratedCardsToCombat(list, PileType.Hand, Owner);
        }
    }
}
