/*
 * A rare two-cost Create skill that gains block repeatedly once the count from
 * RECardLogicUtils.GetDeckDifference reaches Repeat. The count also sets how many block gains each
 * pass makes. Each IceMoonPower stack on the owner adds one pass, so a play that meets the
 * threshold makes count × passes gains of the Block value.
 */
using System;
using System.Collections.Generic;
using System.ComponentModel.Design;
using System.Linq;
using System.Threading.Tasks;
using BaseLib.Utils;
using lifemastermod.Scripts.Action;
using lifemastermod.Scripts.Extensions;
using lifemastermod.Scripts.Power;
using lifemastermod.Scripts.PatchesNModels;
using MegaCrit.Sts2.Core.Bindings.MegaSpine;
using MegaCrit.Sts2.Core.Commands;
using MegaCrit.Sts2.Core.Entities.Cards;
using MegaCrit.Sts2.Core.Entities.Powers;
using MegaCrit.Sts2.Core.GameActions.Multiplayer;
using MegaCrit.Sts2.Core.HoverTips;
using MegaCrit.Sts2.Core.Localization.DynamicVars;
using MegaCrit.Sts2.Core.Models;
using MegaCrit.Sts2.Core.Models.Cards;
using MegaCrit.Sts2.Core.Models.Characters;
using MegaCrit.Sts2.Core.Models.Monsters;
using MegaCrit.Sts2.Core.Models.Powers;
using MegaCrit.Sts2.Core.Nodes.CommonUi;
using MegaCrit.Sts2.Core.ValueProps;
using MegaCrit.Sts2.Core.Characters;
using MegaCrit.Sts2.Core.Combat;
using MegaCrit.Sts2.Core.Nodes.Combat;
using MegaCrit.Sts2.Core.Nodes.Vfx.Backgrounds;
using MegaCrit.Sts2.Core.Entities.Relics;
using MegaCrit.Sts2.Core.GameActions;
using MegaCrit.Sts2.Core.Context;
using BaseLib.Abstracts;
using MegaCrit.Sts2.addons.mega_text;
using MegaCrit.Sts2.Core.Helpers;
using MegaCrit.Sts2.Core.Hooks;
using MegaCrit.Sts2.Core.MonsterMoves.Intents;
using MegaCrit.Sts2.Core.Rooms;
namespace lifemastermod.Scripts.Cards;

public class Throns() :
    AbstractLMCard(2, CardType.Skill, CardRarity.Rare, TargetType.Self)
{
    protected override HashSet<CardTag> CanonicalTags =>
    [
        LMCardTags.Create
    ];

    public override IEnumerable<CardKeyword> CanonicalKeywords =>
        base.CanonicalKeywords.Concat([]);
    protected override IEnumerable<IHoverTip> ExtraHoverTips =>
    [
        HoverTipFactory.FromKeyword(LMCardKeyWords.create)
    ];
    public override bool GainsBlock => true;
    /// <summary>
    /// Here RepeatVar is the threshold of 4, not a hit count. Block is 5 per gain, or 7 after
    /// upgrade.
    /// </summary>
    protected override IEnumerable<DynamicVar> CanonicalVars =>
    [
        new RepeatVar(4),
        new BlockVar(5m,ValueProp.Move),
        new REcardsVar("RE",0),
    ];
    private int REcount => RECardLogicUtils.GetDeckDifference(this);
    /// <summary>
    /// The glow uses the live count and the same comparison that OnPlay makes against its snapshot.
    /// </summary>
    protected override bool ShouldGlowGoldInternal => REcount >= DynamicVars.Repeat.IntValue;
    protected override async Task OnPlay(PlayerChoiceContext choiceContext, CardPlay cardPlay)
    {
        // The cast animation plays before any block, whether or not the threshold is met.
        await CreatureCmd.TriggerAnim(Owner.Creature, "Cast", Owner.Character.CastAnimDelay);
        int times = REcount;
        int passes = 1;
        if (Owner.Creature.HasPower<IceMoonPower>())
        {
            passes += Owner.Creature.GetPowerAmount<IceMoonPower>();
        }
        // times is fixed before the loop, so either every pass gains block or none does. Example:
        // a count of 6 with 1 IceMoonPower stack gives 2 passes of 6 gains each, for 12 gains of
        // the Block value.
        for (int j = 0; j < passes; j++)
        {
            if (times >= DynamicVars.Repeat.IntValue)
            {
                for (int i = 0; i < times; i++)
                    await CreatureCmd.GainBlock(Owner.Creature, DynamicVars.Block, cardPlay, false);
            }
        }
    }

    protected override void OnUpgrade()
    {
        // Upgrade changes only the per-gain block, from 5 to 7. The threshold stays at 4.
        DynamicVars.Block.UpgradeValueBy(2m);
    }
}
