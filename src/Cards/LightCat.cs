/*
 * Defines an attack card whose number of hits grows with the other live copies of itself that its
 * owner holds. It also makes a copy of itself in the discard pile each time it is drawn. A static
 * helper counts copies that share its Id and are in any pile except Exhaust, and a CalculatedVar
 * feeds that count into the hit count. On play the card attacks first, then exhausts same-name
 * cards through LDCardLogicUtils, and draws only if at least one card was consumed.
 */
using lifemastermod.Scripts.Action;
using lifemastermod.Scripts.PatchesNModels;
using MegaCrit.Sts2.Core.Commands;
using MegaCrit.Sts2.Core.Entities.Cards;
using MegaCrit.Sts2.Core.GameActions.Multiplayer;
using MegaCrit.Sts2.Core.HoverTips;
using MegaCrit.Sts2.Core.Localization.DynamicVars;
using MegaCrit.Sts2.Core.Models;
using MegaCrit.Sts2.Core.Nodes.CommonUi;
using MegaCrit.Sts2.Core.ValueProps;

namespace lifemastermod.Scripts.Cards;

public class LightCat() : AbstractLMCard(
    1,
    CardType.Attack,
    CardRarity.Uncommon,
    TargetType.AnyEnemy,
    true,
    true)
{
    protected override HashSet<CardTag> CanonicalTags => [LMCardTags.Group];

    public override IEnumerable<CardKeyword> CanonicalKeywords => base.CanonicalKeywords
        .Concat([]);

    protected override IEnumerable<IHoverTip> ExtraHoverTips => [HoverTipFactory.FromKeyword(LMCardKeyWords.group)];

    /// <summary>
    /// Damage is 6 per hit. LDAmount caps how many same-name cards the exhaust step may take, and
    /// Dr is the number of cards drawn afterwards. The CalculatedHits multiplier is the count of
    /// other live copies.
    /// </summary>
    protected override IEnumerable<DynamicVar> CanonicalVars =>
    [
        new DamageVar(6m, ValueProp.Move),
        new DynamicVar("LDAmount", 3m),
        new DynamicVar("Dr", 1m),
        new CalculationBaseVar(0m),
        new CalculationExtraVar(1m),
        new CalculatedVar("CalculatedHits").WithMultiplier(static (card, _) =>
            GetCountOfOtherSameNameCards(card))
    ];

    /// <summary>
    /// Counts the owner's other cards with the same Id. It skips this instance, cards with no pile,
    /// and exhausted cards. For example, with four LightCats in combat and one of them exhausted,
    /// the played copy sees 2. It returns 0 when there is no card or owner, such as outside a
    /// player's combat.
    /// </summary>
    private static int GetCountOfOtherSameNameCards(CardModel? currentCard)
    {
        if (currentCard == null || currentCard.Owner == null)
        {
            return 0;
        }

        return currentCard.Owner.PlayerCombatState.AllCards.Count(c =>
            c != currentCard &&
            c.Id == currentCard.Id &&
            (c.Pile != null && c.Pile.Type != PileType.Exhaust));
    }

    protected override async Task OnPlay(PlayerChoiceContext choiceContext, CardPlay cardPlay)
    {
        ArgumentNullException.ThrowIfNull(cardPlay.Target, nameof(cardPlay.Target));
        // Hits are fixed here, before the exhaust step below, so copies that are about to be
        // exhausted still add hits to this attack.
        int hitCount = (int)((CalculatedVar)DynamicVars["CalculatedHits"]).Calculate(cardPlay.Target);
        await DamageCmd.Attack(DynamicVars.Damage.BaseValue)
            .WithHitCount(hitCount)
            .FromCard(this)
            .Targeting(cardPlay.Target)
            .WithHitFx("vfx/vfx_attack_slash")
            .Execute(choiceContext);
        var consumedCount = await LDCardLogicUtils.ExhaustAllSameNameCards(
            cardPlay,
            this,
            (int)DynamicVars["LDAmount"].BaseValue,
            choiceContext);
        // The draw only happens when the exhaust call reports that it consumed one or more cards.
        if (consumedCount > 0)
        {
            await CardPileCmd.Draw(choiceContext, DynamicVars["Dr"].BaseValue, Owner);
        }
    }

    public override async Task AfterCardDrawn(PlayerChoiceContext choiceContext, CardModel card, bool fromHandDraw)
    {
        // This only reacts to this instance being drawn, not to other cards. Each draw adds one
        // more clone to the discard pile, so the copies and hit counts keep rising over a combat.
        if (card == this)
        {
            var clone = this.CreateClone();
            CardCmd.PreviewCardPileAdd(await CardPileCmd.AddGeneratedCardToCombat(clone, PileType.Discard, Owner), 0.3f,
                CardPreviewStyle.HorizontalLayout);
        }
    }

    protected override void OnUpgrade()
    {
        DynamicVars.Damage.UpgradeValueBy(2m);
    }
}
