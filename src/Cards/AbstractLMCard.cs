/*
 * Serves as the base class for the mod's cards. The Pool attribute places each subclass in
 * LMCardPool. The card's Id entry, lowercased, is used to build both its portrait path and its
 * signature image path. The gold glow is on while either the public ShouldGlowGoldMicCard flag or
 * the protected IsFlashing flag is set.
 */
using System.Collections.Generic;
using System.Threading.Tasks;
using BaseLib.Abstracts;
using BaseLib.Utils;
using Godot;
using MegaCrit.Sts2.Core.Commands;
using MegaCrit.Sts2.Core.DevConsole.ConsoleCommands;
using MegaCrit.Sts2.Core.Entities.Cards;
using MegaCrit.Sts2.Core.Entities.Creatures;
using MegaCrit.Sts2.Core.GameActions.Multiplayer;
using MegaCrit.Sts2.Core.HoverTips;
using MegaCrit.Sts2.Core.Localization.DynamicVars;
using MegaCrit.Sts2.Core.Models;
using MegaCrit.Sts2.Core.Models.Cards;
using MegaCrit.Sts2.Core.Models.Orbs;
using MegaCrit.Sts2.Core.Models.Powers;
using MegaCrit.Sts2.Core.Nodes.Cards;
using MegaCrit.Sts2.Core.Nodes.Combat;
using MegaCrit.Sts2.Core.Nodes.GodotExtensions;
using MegaCrit.Sts2.Core.ValueProps;
using SignatureLib.SignatureLibCode.Core;
using SignatureLib.SignatureLibCode.Interface;

namespace lifemastermod.Scripts.Cards;

using global::lifemastermod.Scripts.PatchesNModels;
using global::lifemastermod.Scripts.Cards;

[Pool(typeof(LMCardPool))]
public abstract class AbstractLMCard : CustomCardModel,ISignatureCard
{
	public IEnumerable<SignatureInfo> SignatureInfos
	{
		get
		{
			// A new single-entry list is built on every read, so the image path always follows the
			// current Id.
			List<SignatureInfo> sig = new()
			{
				new SignatureInfo
				{ 
					Id = Id.Entry,
					Img =  "res://lifemastermod/images/cards/"+ Id.Entry.ToLowerInvariant() + "_s_p.png",
					Scale = new (0.5f,0.5f)
					
				}
			};
			return sig;
		}
	}
    
    public override string PortraitPath => "res://lifemastermod/images/cards/" + Id.Entry.ToLowerInvariant() + ".png";
    protected bool IsFlashing=false;
	/// <summary>
	/// Either flag alone turns the glow on, so DoFlash can light a card that would not otherwise
	/// glow.
	/// </summary>
	protected override bool ShouldGlowGoldInternal => (ShouldGlowGoldMicCard||IsFlashing);
	public bool ShouldGlowGoldMicCard = false;

	public AbstractLMCard(int cost, CardType type, CardRarity rarity, TargetType target, bool showInCardLibrary = true, bool autoAdd = true) : base(cost, type, rarity, target, showInCardLibrary, autoAdd)
	{
		
	}
	
	public interface IChoosable{
		Task OnChosen(PlayerChoiceContext choiceContext);
	}
	
	/// <summary>
	/// Sets IsFlashing for 670 ms and then clears it. Overlapping calls share the one flag, so the
	/// first call to finish turns the flash off.
	/// </summary>
	public async Task DoFlash()
	{
		IsFlashing = true;
		await Task.Delay(670);
		IsFlashing = false;
	}
}
