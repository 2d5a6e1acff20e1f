using Godot;
using MegaCrit.Sts2.addons.mega_text;

namespace lifemastermod.Scripts.Nodes
{
 
    public partial class MehMegaLabel : MegaLabel{
        
        
        
    }
    
}
