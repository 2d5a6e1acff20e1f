/*
 * Power card that plays the owner's "Cast" animation with the character's CastAnimDelay. It then
 * applies LifeSymphonyPower to the owner with the "RE" amount of 2. Its hover tip explains the
 * reproduce keyword. Upgrading adds Innate to its keywords and leaves the amount at 2.
 */
using lifemastermod.Scripts.Action;
using lifemastermod.Scripts.Cards.CardPools;
using lifemastermod.Scripts.Character;
using lifemastermod.Scripts.Patches.AddKeyWords;
using lifemastermod.Scripts.PatchesNModels;
using lifemastermod.Scripts.Power;
using MegaCrit.Sts2.Core.Commands;
using MegaCrit.Sts2.Core.Entities.Cards;
using MegaCrit.Sts2.Core.Entities.Creatures;
using MegaCrit.Sts2.Core.GameActions.Multiplayer;
using MegaCrit.Sts2.Core.HoverTips;
using MegaCrit.Sts2.Core.Localization.DynamicVars;
using MegaCrit.Sts2.Core.Logging;
using MegaCrit.Sts2.Core.Models.Cards;
using MegaCrit.Sts2.Core.Models.Characters;
using MegaCrit.Sts2.Core.Models.Orbs;
using MegaCrit.Sts2.Core.Models.Powers;
using MegaCrit.Sts2.Core.Nodes.Rewards;

namespace lifemastermod.Scripts.Cards;

public class LifeSymphony() : AbstractLMCard(1, CardType.Power, CardRarity.Rare,
    TargetType.Self, true)
{
    /// <summary>
    /// Adds no keywords of its own, so Innate comes only from OnUpgrade.
    /// </summary>
    public override IEnumerable<CardKeyword> CanonicalKeywords =>
        base.CanonicalKeywords.Concat([]);

    protected override IEnumerable<IHoverTip> ExtraHoverTips =>
    [
        HoverTipFactory.FromKeyword(LMCardKeyWords.reproduce)
    ];
    protected override IEnumerable<DynamicVar> CanonicalVars =>
    [
        new DynamicVar("RE", 2m)
    ];

    protected override async Task OnPlay(PlayerChoiceContext choiceContext,CardPlay cardPlay)
    {
        await CreatureCmd.TriggerAnim(Owner.Creature, "Cast", Owner.Character.CastAnimDelay);
        // The decimal BaseValue is passed directly as the power amount.
        await PowerCmd.Apply<LifeSymphonyPower>(choiceContext, Owner.Creature, DynamicVars["RE"].BaseValue, Owner.Creature, this);
    }

    protected override void OnUpgrade()
    {
        // The upgrade leaves the amount and the cost untouched.
        AddKeyword(CardKeyword.Innate);
    }
}
