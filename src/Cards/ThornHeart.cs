/*
 * A common one-cost Create attack that gives the owner Thorns on entering each combat room. When
 * played with a count from RECardLogicUtils.GetDeckDifference of at least Dr, it grants more
 * Thorns and exhausts itself. The play-time Thorns is Dr2 per pass, with one pass plus one for
 * each stack of IceMoonPower on the owner.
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

public class ThornHeart() :
    AbstractLMCard(1, CardType.Attack, CardRarity.Common, TargetType.None)
{
    protected override HashSet<CardTag> CanonicalTags =>
    [
        LMCardTags.Create
    ];

    public override IEnumerable<CardKeyword> CanonicalKeywords =>
        base.CanonicalKeywords.Concat([]);
    protected override IEnumerable<IHoverTip> ExtraHoverTips =>
    [
        HoverTipFactory.FromKeyword(LMCardKeyWords.create),
        HoverTipFactory.FromKeyword(CardKeyword.Exhaust),
        HoverTipFactory.FromPower<ThornsPower>(),

    ];
    /// <summary>
    /// Dr is the threshold of 5 for the count. Dr2 is the Thorns per application: 3, or 5 after
    /// upgrade. RE starts at 0.
    /// </summary>
    protected override IEnumerable<DynamicVar> CanonicalVars =>
    [
        new REcardsVar("RE",0),
        new DynamicVar("Dr",5),
        new DynamicVar("Dr2",3)
    ];
    /// <summary>
    /// This is recomputed on every read, so the gold glow follows the current count while OnPlay
    /// takes one snapshot of it.
    /// </summary>
    private int REcount => RECardLogicUtils.GetDeckDifference(this);
    protected override bool ShouldGlowGoldInternal => REcount >= (int)DynamicVars["Dr"].BaseValue;
    protected override async Task OnPlay(PlayerChoiceContext choiceContext, CardPlay cardPlay)
    {
        int times = REcount;
        // Example: 2 IceMoonPower stacks give 3 passes, so an upgraded copy applies 5 Thorns three
        // times, for 15 in total.
        int passes = 1;
        if (Owner.Creature.HasPower<IceMoonPower>())
        {
            passes += Owner.Creature.GetPowerAmount<IceMoonPower>();
        }
        // Below the threshold the play applies nothing, and this method does not exhaust the card.
        if (times >= DynamicVars["Dr"].BaseValue)
        {
            for (int j = 0; j < passes; j++)
            {
                await PowerCmd.Apply<ThornsPower>(choiceContext,
                    Owner.Creature,
                    DynamicVars["Dr2"].BaseValue,
                    Owner.Creature,
                    this);
            }

                // The card exhausts only after every pass has applied its Thorns.
                await CardCmd.Exhaust(choiceContext, this);

        }
    }
    public override async Task AfterRoomEntered(AbstractRoom room)
    {
        // The hook supplies no choice context, so a ThrowingPlayerChoiceContext is created here.
        // Rooms that are not combat rooms are skipped. This grant is a single Dr2 application that
        // ignores IceMoonPower.
        if (room is CombatRoom )
        {
            await PowerCmd.Apply<ThornsPower>(new ThrowingPlayerChoiceContext(),
                Owner.Creature,
                DynamicVars["Dr2"].BaseValue,
                Owner.Creature,
                this);
        }
    }

    protected override void OnUpgrade()
    {
        DynamicVars["Dr2"].UpgradeValueBy(2m);
    }
}
