using Godot;
using MegaCrit.Sts2.Core.Nodes.Combat;
using MegaCrit.Sts2.Core.Nodes.RestSite;
using MegaCrit.Sts2.Core.Nodes.Combat;

namespace lifemastermod.Scripts.Nodes
{
 
    public partial class LMSelectionReticle : NSelectionReticle{
        
        
        
    }
    
}
