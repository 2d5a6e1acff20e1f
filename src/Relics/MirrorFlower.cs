/*
 * An event relic that acts at the start of each of its owner's turns. It lets the player pick one
 * non-Exhaust card in hand and adds a copy of that card to the hand. Selection goes through the
 * game's hand picker with this relic as the source. The chosen card stays in hand alongside its
 * clone.
 */
using BaseLib.Utils;
using Godot;
using lifemastermod.Scripts.PatchesNModels;
using static MegaCrit.Sts2.Core.Entities.Creatures.Creature;
using MegaCrit.Sts2.Core.CardSelection;
using MegaCrit.Sts2.Core.Commands;
using MegaCrit.Sts2.Core.Context;
using MegaCrit.Sts2.Core.Entities.Cards;
using MegaCrit.Sts2.Core.Entities.Creatures;
using MegaCrit.Sts2.Core.Entities.Players;
using MegaCrit.Sts2.Core.Entities.Powers;
using MegaCrit.Sts2.Core.Entities.Relics;
using MegaCrit.Sts2.Core.GameActions.Multiplayer;
using MegaCrit.Sts2.Core.Helpers;
using MegaCrit.Sts2.Core.HoverTips;
using MegaCrit.Sts2.Core.Localization.DynamicVars;
using MegaCrit.Sts2.Core.Models;
using MegaCrit.Sts2.Core.Models.Cards;
using MegaCrit.Sts2.Core.Models.Characters;
using MegaCrit.Sts2.Core.Models.Powers;
using MegaCrit.Sts2.Core.Nodes.Combat;

namespace lifemastermod.Scripts.Relics;

[Pool(typeof(LMRelicPool))]
public class MirrorFlower : AbstractLMRelic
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
            CardSelectorPrefs prefs = new CardSelectorPrefs(this.SelectionScreenPrompt, 1);
            // Cards with the Exhaust keyword are filtered out of the choices, so they cannot be
            // picked for copying.
            IEnumerable<CardModel> list = await CardSelectCmd.FromHand(choiceContext, Owner, prefs, (CardModel c) => !c.Keywords.Contains(CardKeyword.Exhaust), this);
            CardModel chosen = list.FirstOrDefault();
            

            // FirstOrDefault gives null when the selection is empty, for example a hand holding
            // only Exhaust cards; then no clone is made.
            if (chosen != null)
            {
                // The clone is a new card instance added as a generated card, leaving the original
                // where it was.
                CardModel clone = chosen.CreateClone();

                await CardPileCmd.AddGeneratedCardToCombat(clone, PileType.Hand, Owner);
            }
        }
    }
}
