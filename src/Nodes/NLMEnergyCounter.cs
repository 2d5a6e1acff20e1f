using Godot;
using MegaCrit.Sts2.Core.Nodes.Combat;

using Godot;

namespace lifemastermod.Scripts.Nodes{
    public partial class NLMEnergyCounter : NEnergyCounter{
    }

}
