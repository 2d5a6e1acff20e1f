/*
 * Defines a rare skill that kills its target outright, but only when the owner has enough
 * Group-tagged cards still live in combat. The threshold is the HT value, 29. The same count
 * drives both the card's gold glow and the check on play. When the check passes, it plays a cast
 * animation and a magic-missile effect at the enemies' floor centre, waits for it, and then kills
 * the target. Otherwise the play does nothing.
 */
using lifemastermod.Scripts.PatchesNModels;
using MegaCrit.Sts2.Core.Combat;
using MegaCrit.Sts2.Core.Commands;
using MegaCrit.Sts2.Core.Entities.Cards;
using MegaCrit.Sts2.Core.Entities.Players;
using MegaCrit.Sts2.Core.GameActions.Multiplayer;
using MegaCrit.Sts2.Core.Helpers;
using MegaCrit.Sts2.Core.HoverTips;
using MegaCrit.Sts2.Core.Localization.DynamicVars;
using MegaCrit.Sts2.Core.Models;
using MegaCrit.Sts2.Core.Nodes.Rooms;
using MegaCrit.Sts2.Core.Nodes.Vfx;

namespace lifemastermod.Scripts.Cards;

public class MasterJudgement() : AbstractLMCard(
    3,
    CardType.Skill,
    CardRarity.Rare,
    TargetType.AnyEnemy,
    true,
    true)
{
    public override IEnumerable<CardKeyword> CanonicalKeywords => base.CanonicalKeywords
        .Concat([]);

    protected override IEnumerable<IHoverTip> ExtraHoverTips => [HoverTipFactory.FromKeyword(LMCardKeyWords.group)];

    protected override IEnumerable<DynamicVar> CanonicalVars =>
    [
        new DynamicVar("HT",29),
        new CalculationBaseVar(0m),
        new CalculationExtraVar(1m),

        new CalculatedVar("CalculatedHits").WithMultiplier(static (card, _) =>
            GetLiveGroupCards(card.Owner).Count())
    ];

    /// <summary>
    /// The glow uses the same count as OnPlay, so it lights up exactly when a play would kill.
    /// </summary>
    protected override bool ShouldGlowGoldInternal => GetLiveGroupCards(Owner).Count() >= DynamicVars["HT"].BaseValue;
    
    
    /// <summary>
    /// Counts cards in every pile of the owner's combat state except Exhaust, not just the hand.
    /// </summary>
    private static IEnumerable<CardModel> GetLiveGroupCards(Player owner)
    {
        return owner.PlayerCombatState.AllCards.Where(c =>
            c.Tags.Contains(LMCardTags.Group) && c.Pile.Type != PileType.Exhaust);
    }

    protected override async Task OnPlay(PlayerChoiceContext choiceContext, CardPlay cardPlay)
    {
        int groupCount = (int)((CalculatedVar)DynamicVars["CalculatedHits"]).Calculate(cardPlay.Target);
        // For example, 28 live Group cards fail the check, and the card is spent with no effect.
        if (groupCount >= DynamicVars["HT"].BaseValue)
        {
            await CreatureCmd.TriggerAnim(Owner.Creature, "Cast",
                Owner.Character.CastAnimDelay);
            var enemyFloorCenter = VfxCmd.GetSideCenterFloor(CombatSide.Enemy, CombatState);
            // The effect is skipped when no enemy floor centre is found, but the kill still
            // happens.
            if (enemyFloorCenter.HasValue)
            {
                var node = NLargeMagicMissileVfx.Create(enemyFloorCenter.Value, new Godot.Color("8c2447"));
                if (node != null)
                {
                    NCombatRoom.Instance?.CombatVfxContainer.AddChildSafely(node);
                    // Waiting here lets the missile finish before the target dies.
                    await Cmd.Wait(node.WaitTime);
                }
            }

            await CreatureCmd.Kill(cardPlay.Target);
        }
    }


    protected override void OnUpgrade()
    {
        // Upgrading adds Retain instead of changing numbers.
        AddKeyword(CardKeyword.Retain);
    }
}
