/*
 * Defines a zero-cost rare skill aimed at its player that trades a self-debuff for a transform. It
 * applies Weak to the owner's creature, then passes "Dr2" to GrowAction.PerformGrowTransform.
 * Upgrading raises the amount passed to the transform from 4 to 6, while the Weak amount stays at
 * 2.
 */
using BaseLib.Abstracts;
using BaseLib.Utils;
using lifemastermod.Scripts.Action;
using lifemastermod.Scripts.PatchesNModels;
using MegaCrit.Sts2.Core.Assets;
using MegaCrit.Sts2.Core.Commands;
using MegaCrit.Sts2.Core.Entities.Cards;
using MegaCrit.Sts2.Core.Entities.Creatures;
using MegaCrit.Sts2.Core.Entities.Orbs;
using MegaCrit.Sts2.Core.GameActions;
using MegaCrit.Sts2.Core.GameActions.Multiplayer;
using MegaCrit.Sts2.Core.HoverTips;
using MegaCrit.Sts2.Core.Localization;
using MegaCrit.Sts2.Core.Localization.DynamicVars;
using MegaCrit.Sts2.Core.Models;
using MegaCrit.Sts2.Core.Models.Powers;
using MegaCrit.Sts2.Core.Nodes;

namespace lifemastermod.Scripts.Cards;

public class ChildBirth() : AbstractLMCard(0, CardType.Skill, CardRarity.Rare, TargetType.Self)
{
    public override IEnumerable<CardKeyword> CanonicalKeywords => [.. base.CanonicalKeywords];
    protected override IEnumerable<IHoverTip> ExtraHoverTips =>
    [
        HoverTipFactory.FromKeyword(LMCardKeyWords.grow),
        HoverTipFactory.FromPower<WeakPower>(),
    ];

    protected override IEnumerable<DynamicVar> CanonicalVars =>
    [
        new DynamicVar("Dr", 2),
        new DynamicVar("Dr2", 4),
    ];

    protected override async Task OnPlay(PlayerChoiceContext choiceContext, CardPlay cardPlay)
    {
        // Weak goes on the owner's own creature, which is both target and applier. It is applied
        // before the transform starts.
        await PowerCmd.Apply<WeakPower>(choiceContext, Owner.Creature, DynamicVars["Dr"].BaseValue, Owner.Creature, this);
        // 启动孕育变身
        int selectAmount = (int)DynamicVars["Dr2"].BaseValue;
        // The decimal BaseValue is cast to int before being passed as the transform's selection
        // amount.
        int successCount = await GrowAction.PerformGrowTransform(choiceContext, Owner, selectAmount);
    }
    protected override void OnUpgrade()
    {
        DynamicVars["Dr2"].UpgradeValueBy(2m);
    }
}
