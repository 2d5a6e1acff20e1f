using Godot;
using MegaCrit.Sts2.Core.Nodes.Combat;
using MegaCrit.Sts2.Core.Nodes.RestSite;

namespace lifemastermod.Scripts.Nodes
{
 
    public partial class LMRestsiteCharacter : NRestSiteCharacter{
        
        
        
    }
    
}
