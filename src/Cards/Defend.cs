/*
 * A basic 1-cost skill that gives its owner 5 block, or 8 once upgraded.
 */
using System.Collections.Generic;
using System.Threading.Tasks;
using lifemastermod.Scripts.Action;
using MegaCrit.Sts2.Core.Assets;
using MegaCrit.Sts2.Core.Bindings.MegaSpine;
using MegaCrit.Sts2.Core.Commands;
using MegaCrit.Sts2.Core.Nodes.CommonUi;
using MegaCrit.Sts2.Core.Entities.Cards;
using MegaCrit.Sts2.Core.GameActions.Multiplayer;
using MegaCrit.Sts2.Core.HoverTips;
using MegaCrit.Sts2.Core.Localization.DynamicVars;
using MegaCrit.Sts2.Core.ValueProps;

namespace lifemastermod.Scripts.Cards;

[Pool(typeof(LMCardPool))]
public class Defend()
    : AbstractLMCard(1, CardType.Skill, CardRarity.Basic, TargetType.Self)
{
    /// <summary>
    /// The Defend tag marks this card as a defend-type card for any code that checks that tag.
    /// </summary>
    protected override HashSet<CardTag> CanonicalTags => new HashSet<CardTag>() {
        CardTag.Defend
    };
    /// <summary>
    /// Tells the game this card grants block.
    /// </summary>
    public override bool GainsBlock => true;

    protected override IEnumerable<DynamicVar> CanonicalVars => [
        new BlockVar(5, DamageProps.card)
    ];

    protected override async Task OnPlay(PlayerChoiceContext choiceContext, CardPlay cardPlay)
    {
        // Passes cardPlay together with the BlockVar, so the block comes from this specific play.
        await CreatureCmd.GainBlock(Owner.Creature, DynamicVars.Block, cardPlay, false);
    }

    protected override void OnUpgrade()
    {
        DynamicVars.Block.UpgradeValueBy(3);
    }
}
