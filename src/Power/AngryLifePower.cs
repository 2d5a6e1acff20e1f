/*
 * A single-stack buff that turns drawing certain attacks into extra draws for its holder.
 */
using BaseLib.Utils;
using Godot;
using lifemastermod.Scripts.PatchesNModels;
using MegaCrit.Sts2.Core.Commands;
using MegaCrit.Sts2.Core.Entities.Cards;
using MegaCrit.Sts2.Core.Entities.Creatures;
using MegaCrit.Sts2.Core.Entities.Powers;
using MegaCrit.Sts2.Core.GameActions;
using MegaCrit.Sts2.Core.GameActions.Multiplayer;
using MegaCrit.Sts2.Core.Helpers;
using MegaCrit.Sts2.Core.HoverTips;
using MegaCrit.Sts2.Core.Hooks;
using MegaCrit.Sts2.Core.Models;
using MegaCrit.Sts2.Core.Models.Cards;
using MegaCrit.Sts2.Core.Models.Orbs;
using MegaCrit.Sts2.Core.Models.Powers;
using MegaCrit.Sts2.Core.Nodes.Combat;

namespace lifemastermod.Scripts.Power;

public class AngryLifePower : AbstractLMPower
{
    public override PowerType Type => PowerType.Buff;
    public override PowerStackType StackType => PowerStackType.Single;

    public override async Task AfterCardDrawn(PlayerChoiceContext choiceContext, CardModel card, bool fromHandDraw)
    {
        // The hook sees every drawn card, so the owner check limits it to the holder's own cards.
        // Only attacks carrying the Group or Create tag count.
        if (card.Owner.Creature == base.Owner && card.Type == CardType.Attack)
        {
            if (card.Tags.Contains(LMCardTags.Group) || card.Tags.Contains(LMCardTags.Create))
            {
                // Draws Amount more cards: with Amount 2, drawing one tagged attack pulls two
                // further cards.
                int count = base.Amount;
                await CardPileCmd.Draw(choiceContext, count, base.Owner.Player);
            }
        }
    }
}
