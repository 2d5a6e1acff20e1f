/*
 * Defines an uncommon one-cost attack that hits one enemy and passes LDAmount to the shared
 * same-name exhaust helper. If that helper exhausts anything, the card gives its owner Plating
 * based on the damage it dealt. Each time an instance is drawn, it adds a clone of itself to the
 * discard pile, so copies build up over a combat.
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
using MegaCrit.Sts2.Core.Models.Powers;
using MegaCrit.Sts2.Core.Nodes.CommonUi;
using MegaCrit.Sts2.Core.ValueProps;

namespace lifemastermod.Scripts.Cards;

public class Panda()
    : AbstractLMCard(1, CardType.Attack, CardRarity.Uncommon, TargetType.AnyEnemy, true, true)
{
    protected override HashSet<CardTag> CanonicalTags => [LMCardTags.Group];

    public override IEnumerable<CardKeyword> CanonicalKeywords =>
        base.CanonicalKeywords.Concat([CardKeyword.Exhaust]);

    protected override IEnumerable<IHoverTip> ExtraHoverTips => new global::System.Collections.Generic.List<MegaCrit.Sts2.Core.HoverTips.IHoverTip>()
    {
        HoverTipFactory.FromKeyword(LMCardKeyWords.group),
        HoverTipFactory.FromPower<PlatingPower>()
    };
    /// <summary>
    /// CalculatedHits takes its multiplier from the count of the other live copies. For example,
    /// with three Pandas outside the exhaust pile, each one sees 2.
    /// </summary>
    protected override IEnumerable<DynamicVar> CanonicalVars =>
    [
        new DamageVar(6m, DamageProps.card),
        new DynamicVar("LDAmount", 3m),

        new CalculationBaseVar(Decimal.One),
        new CalculationExtraVar(Decimal.One),
        new CalculatedVar("CalculatedHits")
            .WithMultiplier((card, _) => GetCountOfOtherSameNameCards(card))
    ];

    /// <summary>
    /// Counts the owner's combat cards that have this card's Id. It leaves out this instance and
    /// any copy that has no pile or is in the exhaust pile. A card with no owner yields 0.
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
        // A play with no target throws here, before any damage is dealt.
        ArgumentNullException.ThrowIfNull(cardPlay.Target, nameof(cardPlay.Target));
        var attackCommand = await DamageCmd.Attack(DynamicVars.Damage.BaseValue).FromCard(this)
            .Targeting(cardPlay.Target)
            .WithHitFx("vfx/vfx_attack_slash")
            .Execute(choiceContext);
        // The attack resolves first so that its results can be summed below. The count returned
        // here is the only thing that decides whether Plating is granted.
        var consumedCount = await LDCardLogicUtils.ExhaustAllSameNameCards(cardPlay, this, (int)DynamicVars["LDAmount"].BaseValue,
            choiceContext);
        if (consumedCount > 0)
        {
            // Plating equals every hit's total, so a 6 damage hit on an enemy with 2 HP left
            // grants 2; the overkill is not counted.
            var totalDamage = attackCommand.Results.SelectMany(r => r).Sum(r => r.TotalDamage);
            await PowerCmd.Apply<PlatingPower>(choiceContext, base.Owner.Creature, totalDamage, base.Owner.Creature,
                this);
        }
    }

    public override async Task AfterCardDrawn(PlayerChoiceContext choiceContext, CardModel card, bool fromHandDraw)
    {
        // Only the drawing of this instance triggers the clone. The clone is itself a Panda, so it
        // clones again when it is drawn.
        if (card == this)
        {
            var clone = CreateClone();
            CardCmd.PreviewCardPileAdd(await CardPileCmd.AddGeneratedCardToCombat(clone, PileType.Discard, Owner));
        }
    }

    protected override void OnUpgrade()
    {
        // Upgrading raises the hit from 6 to 8.
        DynamicVars.Damage.UpgradeValueBy(2m);
    }
}
