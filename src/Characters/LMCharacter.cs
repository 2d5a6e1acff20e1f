/*
 * Sets up the mod's playable character on top of PlaceholderCharacterModel. It fixes its colours,
 * 69 starting HP and neutral gender, and gives resource paths for its scenes, icons, rest-site and
 * merchant animations, and rock-paper-scissors hand textures. It looks up its card, relic and
 * potion pools in ModelDb by the mod's pool types. It also defines the starting deck, the one
 * starting relic and a list of attack effect paths.
 */
using Godot;
using MegaCrit.Sts2.Core.Entities.Characters;
using MegaCrit.Sts2.Core.Models;
using System.Collections.Generic; 

namespace lifemastermod.Scripts.Characters;



using global::lifemastermod.Scripts.PatchesNModels;
using global::lifemastermod.Scripts.Cards;
using global::lifemastermod.Scripts.Relics;



    public class LMCharacter : BaseLib.Abstracts.PlaceholderCharacterModel
    { 
        /// <summary>
        /// Colours are Godot RGBA floats from 0 to 1, so this is a light blue at full opacity.
        /// </summary>
        public override Color NameColor => new Color(0.5f, 0.5f, 1f, 1f);
        public override Color EnergyLabelOutlineColor => new Color(0.1f, 0.1f, 1, 1f);
        public override Color MapDrawingColor=> new Color(0.5f, 0.5f, 1f, 1f);
	public override CharacterGender Gender => CharacterGender.Neutral;
	public override int StartingHp => 69;
	/// <summary>
	/// These scene and image paths must exist in the mod's resource pack, or loading that view
	/// fails to find them.
	/// </summary>
	public override string CustomVisualPath=> "res://lifemastermod/scenes/lm_character.tscn";
	public override string CustomIconTexturePath=> "res://lifemastermod/images/button.png";
	public override string CustomIconPath=> "res://lifemastermod/scenes/lm_icon.tscn";
	public override string CustomEnergyCounterPath=> "res://lifemastermod/scenes/test_energy_counter.tscn";
	public override string CustomRestSiteAnimPath => "res://lifemastermod/scenes/lm_rest_site.tscn";
	public override string CustomMerchantAnimPath => "res://lifemastermod/scenes/lm_merchant.tscn";
	public override string CustomArmPointingTexturePath => "res://lifemastermod/images/ui/hand_point.png";
	public override string CustomArmRockTexturePath =>"res://lifemastermod/images/ui/hand_rock.png";
	public override string CustomArmPaperTexturePath => "res://lifemastermod/images/ui/hand_paper.png";
	public override string CustomArmScissorsTexturePath => "res://lifemastermod/images/ui/hand_scissors.png";
	public override string CustomCharacterSelectBg => "res://lifemastermod/scenes/lm_bg.tscn";
	public override string CustomCharacterSelectIconPath => "res://lifemastermod/images/char_select_lm.png";
	public override string CustomCharacterSelectLockedIconPath => "res://lifemastermod/images/char_select_locked.png";
	public override string CustomMapMarkerPath => "res://lifemastermod/images/char_select_lm2.png";
	/// <summary>
	/// Reuses an existing UI wipe sound event path for the character transition.
	/// </summary>
	public override string CharacterTransitionSfx => "event:/sfx/ui/wipe_ironclad";
	/// <summary>
	/// Each read resolves the pool from ModelDb again instead of caching it.
	/// </summary>
	public override CardPoolModel CardPool => ModelDb.CardPool<LMCardPool>();
	public override RelicPoolModel RelicPool => ModelDb.RelicPool<LMRelicPool>();
	public override PotionPoolModel PotionPool =>ModelDb.PotionPool<LMPotionPool>();
/// <summary>
/// A new array of eleven cards is built on each read: one NeverEndMiracle, one MimicLife, one
/// PointAdjust, four Strike and four Defend.
/// </summary>
public override IEnumerable<CardModel> StartingDeck => new[]
    {
      
        ModelDb.Card<global::lifemastermod.Scripts.Cards.NeverEndMiracle>(),
        ModelDb.Card<global::lifemastermod.Scripts.Cards.MimicLife>(),
        ModelDb.Card<global::lifemastermod.Scripts.Cards.PointAdjust>(),
        ModelDb.Card<global::lifemastermod.Scripts.Cards.Strike>(),
        ModelDb.Card<global::lifemastermod.Scripts.Cards.Strike>(),
        ModelDb.Card<global::lifemastermod.Scripts.Cards.Strike>(),
        ModelDb.Card<global::lifemastermod.Scripts.Cards.Strike>(),
        ModelDb.Card<global::lifemastermod.Scripts.Cards.Defend>(),
        ModelDb.Card<global::lifemastermod.Scripts.Cards.Defend>(),
        ModelDb.Card<global::lifemastermod.Scripts.Cards.Defend>(),
        ModelDb.Card<global::lifemastermod.Scripts.Cards.Defend>(),
        
        
    };
	
	/// <summary>
	/// LifeMark is the only starting relic.
	/// </summary>
	public override IReadOnlyList<RelicModel> StartingRelics =>
    [
        ModelDb.Relic<global::lifemastermod.Scripts.Relics.LifeMark>(),
    ];
    
    /// <summary>
    /// Each call returns a fresh list of five effect paths, so callers can change it without
    /// affecting later calls.
    /// </summary>
    public override List<string> GetArchitectAttackVfx()
	{
		return new List<string>
		{
			"vfx/vfx_attack_blunt",
			"vfx/vfx_heavy_blunt",
			"vfx/vfx_attack_slash",
			"vfx/vfx_bloody_impact",
			"vfx/vfx_rock_shatter"
		};
	}
	
     
    }
