/*
 * Defines a zero-cost rare attack built like Panda: it hits one enemy, passes LDAmount to the
 * shared same-name exhaust helper, and clones itself into the discard pile when drawn. If that
 * helper reports any exhausted cards, the owner takes the Dr2 value as unblockable, unpowered
 * damage. In every case, the hand is then discarded and Dr cards are drawn.
 */
using System.Threading.Tasks;
using lifemastermod.Scripts.Action;
using lifemastermod.Scripts.PatchesNModels;
using MegaCrit.Sts2.Core.Commands;
using MegaCrit.Sts2.Core.Entities.Cards;
using MegaCrit.Sts2.Core.Entities.Creatures;
using MegaCrit.Sts2.Core.GameActions.Multiplayer;
using MegaCrit.Sts2.Core.HoverTips;
using MegaCrit.Sts2.Core.Localization.DynamicVars;
using MegaCrit.Sts2.Core.Models;
using MegaCrit.Sts2.Core.Nodes.CommonUi;
using MegaCrit.Sts2.Core.ValueProps;

namespace lifemastermod.Scripts.Cards;

public class PoisonElf()
    : AbstractLMCard(0, CardType.Attack, CardRarity.Rare, TargetType.AnyEnemy, true, true)
{
    protected override HashSet<CardTag> CanonicalTags => [LMCardTags.Group];

    public override IEnumerable<CardKeyword> CanonicalKeywords =>
        base.CanonicalKeywords.Concat([]);

    protected override IEnumerable<IHoverTip> ExtraHoverTips => new global::System.Collections.Generic.List<MegaCrit.Sts2.Core.HoverTips.IHoverTip>()
    {
        HoverTipFactory.FromKeyword(LMCardKeyWords.group),
        HoverTipFactory.FromKeyword(LMCardKeyWords.grow)
    };
    /// <summary>
    /// Damage starts at 6, LDAmount (4) goes to the exhaust helper, Dr (5) is the draw count, and
    /// Dr2 is used only for the self-damage. CalculatedHits multiplies by the number of other
    /// copies outside the exhaust pile.
    /// </summary>
    protected override IEnumerable<DynamicVar> CanonicalVars =>
    [
        new DamageVar(6m, DamageProps.card),
        new DynamicVar("LDAmount", 4m),
        new DynamicVar("Dr", 5m),
        new DynamicVar("Dr2", 9999m),

        new CalculationBaseVar(Decimal.One),
        new CalculationExtraVar(Decimal.One),
        new CalculatedVar("CalculatedHits")
            .WithMultiplier((card, _) => GetCountOfOtherSameNameCards(card))
    ];

    /// <summary>
    /// Uses the same rule as Panda's counter: a card counts if it has the same Id, is not this
    /// instance, and sits in a pile other than the exhaust pile. With no owner, it returns 0.
    /// </summary>
    private static int GetCountOfOtherSameNameCards(CardModel? currentCard)
    {
        if (currentCard?.Owner == null) return 0;
        return currentCard.Owner.PlayerCombatState.AllCards.Count(c =>
            c != currentCard                    // 不是自己
            && c.Id == currentCard.Id           // ID 相同
            && c.Pile is { Type: not PileType.Exhaust } // 有卡堆且不在消耗堆
        );
    }

    protected override async Task OnPlay(PlayerChoiceContext choiceContext, CardPlay cardPlay)
    {
        ArgumentNullException.ThrowIfNull(cardPlay.Target, nameof(cardPlay.Target));
        await DamageCmd.Attack(DynamicVars.Damage.BaseValue).FromCard(this)
            .Targeting(cardPlay.Target)
            .WithHitFx("vfx/vfx_attack_slash")
            .Execute(choiceContext);

        var consumedCount = await LDCardLogicUtils.ExhaustAllSameNameCards(cardPlay, this, (int)DynamicVars["LDAmount"].BaseValue, choiceContext);

        if (consumedCount > 0)
        {
            var damage = (int)DynamicVars["Dr2"].BaseValue;
            // The blood effect plays just before the self-damage, and only on the branch where
            // cards were exhausted.
            VfxCmd.PlayOnCreatureCenter(Owner.Creature, "vfx/vfx_bloody_impact");
            await CreatureCmd.Damage(choiceContext, Owner.Creature, damage,
                ValueProp.Unblockable | ValueProp.Unpowered | ValueProp.Move, this);
        }

        // The whole hand is discarded before the draw, so the cards drawn next stay in hand. With
        // Dr at 5, the player receives 5 fresh cards.
        await CardCmd.Discard(choiceContext, PileType.Hand.GetPile(Owner).Cards);

        var drawAmount = (int)DynamicVars["Dr"].BaseValue;
        await CardPileCmd.Draw(choiceContext, drawAmount, Owner);
    }

    public override async Task AfterCardDrawn(PlayerChoiceContext choiceContext, CardModel card, bool fromHandDraw)
    {
        // Only the drawing of this instance triggers the clone, and the clone is itself a
        // PoisonElf that clones again when drawn.
        if (card == this)
        {
            var clone = CreateClone();
            CardCmd.PreviewCardPileAdd(await CardPileCmd.AddGeneratedCardToCombat(clone, PileType.Discard, Owner));
        }
    }

    protected override void OnUpgrade()
    {
        DynamicVars.Damage.UpgradeValueBy(2m);
        // Upgrading raises damage from 6 to 8 and the draw from 5 to 7. LDAmount and the
        // self-damage stay unchanged.
        DynamicVars["Dr"].UpgradeValueBy(2m);
    }
}
