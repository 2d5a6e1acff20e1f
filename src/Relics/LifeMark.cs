/*
 * A common relic that trades a worse draw pile for a bigger opening hand. Before the first hand
 * draw of combat it shuffles a Dazed into the draw pile, and in that first round it adds the Cards
 * var to the hand size. Its upgrade replaces it with VoidMark.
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
public class LifeMark : AbstractLMRelic
{
    public override RelicRarity Rarity => RelicRarity.Common;

    /// <summary>
    /// Shows the Dazed card tooltip, since the relic adds that card.
    /// </summary>
    protected override IEnumerable<IHoverTip> ExtraHoverTips
    {
        get
        {
            return
            [
                HoverTipFactory.FromCard<Dazed>()
            ];
        }
    }

    protected override IEnumerable<DynamicVar> CanonicalVars
    {
        get
        {
            return
            [
                new DynamicVar("Power",
                        1),
                new CardsVar(3)
            ];
        }
    }

    public override async Task BeforeHandDraw(Player player, PlayerChoiceContext choiceContext, ICombatState combatState)
    {
        // Acts only in the owner's first round; later rounds and other players are ignored.
        if (player == Owner && combatState.RoundNumber == 1)
        {
            Flash();
            List<CardModel> list = [combatState.CreateCard<Dazed>(Owner)];
            // Dazed lands at a random draw-pile position before the hand is drawn, so it may come
            // up in the enlarged opening hand; the preview shows it being added.
            CardCmd.PreviewCardPileAdd(await CardPileCmd.AddGeneratedCardsToCombat(list, PileType.Draw, Owner, CardPilePosition.Random));
            // Waits half a second after the preview before the draw continues.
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
            // In the first round this adds Cards (3), so a normal draw of 5 becomes 8. The combat
            // state is dereferenced with !, so this hook expects to run only in combat.
            return count + base.DynamicVars.Cards.BaseValue;
        }
    }

    public override RelicModel GetUpgradeReplacement()
    {
        // The upgraded form, VoidMark, keeps a smaller opening-hand bonus and adds energy.
        return ModelDb.Relic<VoidMark>();
    }
}
