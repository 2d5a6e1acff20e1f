/*
 * Card that, when played, runs GrowAction's grow transform for the owner with a count taken from
 * "Re" and then gives the owner RestPower stacks from "Re2". The two steps run in that order, and
 * each is awaited before the next begins. Upgrading raises only "Re2", so the grow count stays at
 * 3.
 */
using System.Threading.Tasks;
using lifemastermod.Scripts.Action;
using lifemastermod.Scripts.Cards.CardPools;
using lifemastermod.Scripts.Power;
using Godot;
using MegaCrit.Sts2.Core.Assets;
using lifemastermod.Scripts.PatchesNModels;
using MegaCrit.Sts2.Core.Commands;
using MegaCrit.Sts2.Core.Entities.Cards;
using MegaCrit.Sts2.Core.Entities.Creatures;
using MegaCrit.Sts2.Core.GameActions.Multiplayer;
using MegaCrit.Sts2.Core.HoverTips;
using MegaCrit.Sts2.Core.Localization.DynamicVars;
using MegaCrit.Sts2.Core.Models;
using MegaCrit.Sts2.Core.Models.Cards;
using MegaCrit.Sts2.Core.Models.Characters;
using MegaCrit.Sts2.Core.Models.Powers;

namespace lifemastermod.Scripts.Cards;

public class InspirationMushroom() : AbstractLMCard(0, CardType.Skill, CardRarity.Uncommon, TargetType.Self, true)
{
    /// <summary>
    /// Concatenates an empty collection, so the card carries exactly the inherited keyword set.
    /// </summary>
    public override IEnumerable<CardKeyword> CanonicalKeywords =>
        base.CanonicalKeywords.Concat([]);

    protected override IEnumerable<IHoverTip> ExtraHoverTips =>
    [
        HoverTipFactory.FromKeyword(LMCardKeyWords.grow),
        HoverTipFactory.FromKeyword(LMCardKeyWords.group)
    ];

    protected override IEnumerable<DynamicVar> CanonicalVars =>
    [
        new DynamicVar("Re", 3m),
        new DynamicVar("Re2", 1m),
    ];

    protected override async Task OnPlay(PlayerChoiceContext choiceContext,CardPlay cardPlay)
    {
        // Var values are decimals and are cast to int here, so "Re" of 3 becomes a grow count of
        // 3.
        int successCount = await GrowAction.PerformGrowTransform(
            choiceContext, Owner, (int)DynamicVars["Re"].BaseValue);
        await PowerCmd.Apply<RestPower>(choiceContext, Owner.Creature, (int)DynamicVars["Re2"].BaseValue, Owner.Creature, this);
    }

    protected override void OnUpgrade()
    {
        // Takes the RestPower amount from 1 to 2 and leaves "Re" unchanged.
        DynamicVars["Re2"].UpgradeValueBy(1m);
    }
}
