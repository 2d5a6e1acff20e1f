/*
 * Base for the mod's relics that points every icon variant at one image per relic.
 */
using BaseLib.Abstracts;
using BaseLib.Utils;
using Godot;
using lifemastermod.Scripts.PatchesNModels;

namespace lifemastermod.Scripts.Relics;

public abstract class AbstractLMRelic : CustomRelicModel
{
    protected AbstractLMRelic() : base(true)
    {
    }

    public override string PackedIconPath
    {
        get
        {
            return $"res://lifemastermod/images/relics/{Id.Entry.ToLowerInvariant()}.png";
        }
    }

    protected override string PackedIconOutlinePath
    {
        get
        {
            return $"res://lifemastermod/images/relics/{Id.Entry.ToLowerInvariant()}.png";
        }
    }

    protected override string BigIconPath
    {
        get
        {
            return $"res://lifemastermod/images/relics/{Id.Entry.ToLowerInvariant()}.png";
        }
    }
}
