/*
 * Power card that plays the owner's "Cast" animation with the character's CastAnimDelay. It then
 * applies LifeFeedingBackPower to the owner with the "Re" amount of 1. Upgrading lowers its energy
 * cost by one instead of changing the power amount.
 */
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
using MegaCrit.Sts2.Core.ValueProps;
using MegaCrit.Sts2.Core.Nodes.Rewards;

namespace lifemastermod.Scripts.Cards;

public class LifeFeedingBack() : AbstractLMCard(1, CardType.Power, CardRarity.Rare,
    TargetType.Self, true)
{
    public override IEnumerable<CardKeyword> CanonicalKeywords =>
        base.CanonicalKeywords.Concat([]);

    protected override IEnumerable<IHoverTip> ExtraHoverTips =>
    [
        HoverTipFactory.FromKeyword(LMCardKeyWords.group)
    ];

    protected override IEnumerable<DynamicVar> CanonicalVars =>
    [
        new DynamicVar("Re", 1m)
    ];

    protected override async Task OnPlay(PlayerChoiceContext choiceContext,CardPlay cardPlay)
    {
        // Awaited, so the power is applied only after this call completes.
        await CreatureCmd.TriggerAnim(Owner.Creature, "Cast", Owner.Character.CastAnimDelay);
        // The decimal BaseValue is passed directly as the amount, with no cast.
        await PowerCmd.Apply<LifeFeedingBackPower>(choiceContext, Owner.Creature, DynamicVars["Re"].BaseValue, Owner.Creature, this);
    }

    protected override void OnUpgrade()
    {
        // Energy cost drops by one, and the "Re" amount stays at 1.
        EnergyCost.UpgradeBy(-1);
    }
}
