/*
 * An event relic that replaces LifeMark on upgrade. Before the owner's first turn it shuffles a
 * Void into the draw pile. In the first round it adds one card to the hand draw, and on every call
 * it raises the owner's max energy by one. The Cards and Energy vars hold those two bonuses.
 */
using BaseLib.Utils;
using Godot;
using lifemastermod.Scripts.PatchesNModels;
using static MegaCrit.Sts2.Core.Entities.Creatures.Creature;
using MegaCrit.Sts2.Core.Combat;
using MegaCrit.Sts2.Core.Commands;
using MegaCrit.Sts2.Core.Entities.Cards;
using MegaCrit.Sts2.Core.Entities.Creatures;
using MegaCrit.Sts2.Core.Entities.Gold;
using MegaCrit.Sts2.Core.Entities.Players;
using MegaCrit.Sts2.Core.Entities.Relics;
using MegaCrit.Sts2.Core.Entities.Rewards;
using MegaCrit.Sts2.Core.GameActions.Multiplayer;
using MegaCrit.Sts2.Core.Helpers;
using MegaCrit.Sts2.Core.HoverTips;
using MegaCrit.Sts2.Core.Localization.DynamicVars;
using MegaCrit.Sts2.Core.Models;
using MegaCrit.Sts2.Core.Models.Cards;
using MegaCrit.Sts2.Core.Models.Characters;
using MegaCrit.Sts2.Core.Models.Orbs;
using MegaCrit.Sts2.Core.Models.Powers;
using MegaCrit.Sts2.Core.Nodes.CommonUi;
using MegaCrit.Sts2.Core.Nodes.Combat;
using MegaCrit.Sts2.Core.Nodes.Vfx.Backgrounds;
using MegaCrit.Sts2.Core.Saves;
using MegaCrit.Sts2.Core.Saves.Runs;
using MegaCrit.Sts2.Core.Nodes.Cards;
using MegaCrit.Sts2.Core.Models.Potions;

namespace lifemastermod.Scripts.Relics;

[Pool(typeof(LMRelicPool))]
public class VoidMark : AbstractLMRelic
{
    public override RelicRarity Rarity => RelicRarity.Event;

    /// <summary>
    /// Shows the Void card tooltip because the relic puts one into the draw pile.
    /// </summary>
    protected override IEnumerable<IHoverTip> ExtraHoverTips
    {
        get
        {
            return
            [
                HoverTipFactory.FromCard<MegaCrit.Sts2.Core.Models.Cards.Void>()
            ];
        }
    }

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

    public override async Task BeforeHandDraw(Player player, PlayerChoiceContext choiceContext, ICombatState combatState)
    {
        // The Void check reads the player's turn number, while the draw bonus below reads the
        // combat round number; each gates on the first value of its own counter.
        if (player == Owner && Owner.PlayerCombatState.TurnNumber == 1)
        {
            Flash();
            List<CardModel> list = [combatState.CreateCard<MegaCrit.Sts2.Core.Models.Cards.Void>(Owner)];
            // Void goes to a random draw-pile position before the hand is drawn, so it can show up
            // in the enlarged first hand.
            CardCmd.PreviewCardPileAdd(await CardPileCmd.AddGeneratedCardsToCombat(list, PileType.Draw, Owner, CardPilePosition.Random));
            await Cmd.Wait(0.5f);
        }
    }

    public override decimal ModifyHandDraw(Player player, decimal count)
    {
        if (player != Owner)
        {
            return count;
        }
        else if (player.Creature.CombatState!.RoundNumber > 1)
        {
            return count;
        }
        else
        {
            // Cards is 1 here, so a normal first draw of 5 becomes 6; later rounds and other
            // players pass through unchanged.
            return count + base.DynamicVars.Cards.BaseValue;
        }
    }

    public override decimal ModifyMaxEnergy(Player player, decimal amount)
    {
        if (player != Owner)
            return amount;

        // Applies for the owner on every call, not just on the first turn: a max energy of 3
        // becomes 4.
        return amount + DynamicVars.Energy.IntValue;
    }
}
