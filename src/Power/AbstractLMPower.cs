/*
 * Shared base for the mod's powers: subclasses must declare a type and a stack kind, and they
 * inherit icon paths built from their own id.
 */
using BaseLib.Abstracts;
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
using MegaCrit.Sts2.Core.Models.Cards;
using MegaCrit.Sts2.Core.Models.Orbs;
using MegaCrit.Sts2.Core.Models.Powers;
using MegaCrit.Sts2.Core.Nodes.Combat;

namespace lifemastermod.Scripts.Power;

public abstract class AbstractLMPower : CustomPowerModel
{
    public override abstract PowerType Type { get; }
    public override abstract PowerStackType StackType { get; }

    public override string CustomPackedIconPath
    {
        get
        {
            return $"res://lifemastermod/images/powers/{Id.Entry.ToLowerInvariant()}.png";
        }
    }


    public override string CustomBigIconPath
    {
        get
        {
            return $"res://lifemastermod/images/powers/{Id.Entry.ToLowerInvariant()}.png";
        }
    }


    public override string CustomBigBetaIconPath
    {
        get
        {
            return $"res://lifemastermod/images/powers/{Id.Entry.ToLowerInvariant()}.png";
        }
    }
}
