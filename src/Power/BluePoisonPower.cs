/*
 * A single-stack buff that raises the poison amount passing through the received-amount hook by
 * the buff's own amount.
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

public class BluePoisonPower : AbstractLMPower
{
    public override PowerType Type => PowerType.Buff;
    public override PowerStackType StackType => PowerStackType.Single;

    public override bool TryModifyPowerAmountReceived(PowerModel canonicalPower, Creature target, decimal amount, Creature? c, out decimal modifiedAmount)
    {
        // Other powers pass through untouched, and returning false reports that nothing was
        // changed.
        if (!(canonicalPower is PoisonPower))
        {
            modifiedAmount = amount;
            return false;
        }

        // Adds a flat bonus without checking target or source: applying 3 Poison with Amount 2
        // yields 5.
        modifiedAmount = amount + base.Amount;
        return true;
    }

}
