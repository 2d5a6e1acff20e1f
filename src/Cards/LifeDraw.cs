/*
 * Skill aimed at one enemy. It applies VulnerablePower and WeakPower to the target, each with the
 * "Dr" amount, then runs the grow transform for the owner with a count from "Dr2". Both debuffs
 * are awaited before the grow step begins. Upgrading raises only the debuff amount.
 */
using lifemastermod.Scripts.Action;
using lifemastermod.Scripts.Cards.CardPools;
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
using MegaCrit.Sts2.Core.ValueProps;

namespace lifemastermod.Scripts.Cards;

public class LifeDraw() : AbstractLMCard(1, CardType.Skill, CardRarity.Uncommon,
    TargetType.AnyEnemy, true)
{
    public override IEnumerable<CardKeyword> CanonicalKeywords =>
        base.CanonicalKeywords.Concat([]);

    protected override IEnumerable<IHoverTip> ExtraHoverTips =>
    [
        HoverTipFactory.FromKeyword(LMCardKeyWords.grow),
        HoverTipFactory.FromPower<VulnerablePower>(),
        HoverTipFactory.FromPower<WeakPower>()
    ];
    protected override IEnumerable<DynamicVar> CanonicalVars =>
    [
        new DynamicVar("Dr", 1m),
        new DynamicVar("Dr2", 3m)
    ];
    protected override async Task OnPlay(PlayerChoiceContext choiceContext, CardPlay cardPlay)
    {
        // The card needs a chosen enemy, and without one it throws before any effect runs.
        ArgumentNullException.ThrowIfNull(cardPlay.Target);
        
        // Both debuffs use the same "Dr" value: 1 each, or 2 each when upgraded.
        await PowerCmd.Apply<VulnerablePower>(choiceContext, cardPlay.Target, DynamicVars["Dr"].BaseValue, Owner.Creature, this);
        await PowerCmd.Apply<WeakPower>(choiceContext, cardPlay.Target, DynamicVars["Dr"].BaseValue, Owner.Creature, this);
        
        // Gives 3 from "Dr2", truncated from the decimal var value.
        int selectAmount = (int)DynamicVars["Dr2"].BaseValue;
        int successCount = await GrowAction.PerformGrowTransform(
            choiceContext, Owner, selectAmount);
    }
    protected override void OnUpgrade()
    {
        // Raises both debuffs at once, because they share "Dr".
        DynamicVars["Dr"].UpgradeValueBy(1m);
    }
}
