using Godot;
using MegaCrit.Sts2.Core.Nodes.Combat;


namespace lifemastermod.Scripts.Nodes{
    public partial class NLMEnergyCounter : NEnergyCounter{
    }

}
