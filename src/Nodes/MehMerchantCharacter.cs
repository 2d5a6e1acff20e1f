/*
 * Merchant node whose empty _Ready override skips the base class's ready setup.
 */
using MegaCrit.Sts2.Core.Nodes.Screens.Shops;
using Godot;


namespace lifemastermod.Scripts.Nodes
{
    public partial class MehMerchantCharacter :NMerchantCharacter
    {	
	public override void _Ready()
	{
	}
	    
	
}
    
}
