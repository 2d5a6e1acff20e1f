/*
 * A one-cost, Innate attack that deals one hit of base damage to a chosen enemy, 13 or 16 once
 * upgraded. It then exhausts every card in the discard pile tagged LMCardTags.Create. The exhaust
 * step does nothing when no such card is in the discard pile.
 */
using System.Threading.Tasks;
using lifemastermod.Scripts.Action;
using lifemastermod.Scripts.PatchesNModels;
using MegaCrit.Sts2.Core.Commands;
using MegaCrit.Sts2.Core.Entities.Cards;
using MegaCrit.Sts2.Core.GameActions.Multiplayer;
using MegaCrit.Sts2.Core.HoverTips;
using MegaCrit.Sts2.Core.Localization.DynamicVars;
using MegaCrit.Sts2.Core.Models;
using MegaCrit.Sts2.Core.ValueProps;

namespace lifemastermod.Scripts.Cards;

public class Inactivation : AbstractLMCard
{
    public Inactivation() : base(1, CardType.Attack, CardRarity.Common, TargetType.AnyEnemy)
    {
    }

    public override IEnumerable<CardKeyword> CanonicalKeywords =>
    [
        .. base.CanonicalKeywords,
        .. new[] { CardKeyword.Innate },
    ];

    protected override IEnumerable<DynamicVar> CanonicalVars =>
    [
        new DamageVar(13m, DamageProps.card),
        new DynamicVar("RE", 2m),
    ];

    protected override async Task OnPlay(PlayerChoiceContext choiceContext, CardPlay cardPlay)
    {
        //造成伤害
        ArgumentNullException.ThrowIfNull(cardPlay.Target, nameof(cardPlay.Target));
        await DamageCmd.Attack(DynamicVars.Damage.BaseValue)
            .FromCard(this)
            .Targeting(cardPlay.Target)
            .Execute(choiceContext);
        //将弃牌堆中所有【创造类】牌进行消耗
        var discardPile = Owner.PlayerCombatState.DiscardPile.Cards;
        var validCards = new List<CardModel>();
        // ToList copies the matching cards, so the loop walks a fixed list even if exhausting
        // changes the discard pile.
        validCards = discardPile.Where(c => c.Tags.Contains(LMCardTags.Create)).ToList();
        var count = validCards.Count;
        if (count > 0)
        {
            var exhaustTasks = new List<Task>();
            foreach (var card in validCards)
            {
                exhaustTasks.Add(CardCmd.Exhaust(choiceContext, card));
            }

            // Every exhaust command is started before any is awaited, and they are then awaited
            // together, so they run at once rather than one after another.
            await Task.WhenAll(exhaustTasks);
        }
    }

    //可变
    protected override void OnUpgrade()
    {
        DynamicVars.Damage.UpgradeValueBy(3m);
        DynamicVars["RE"].UpgradeValueBy(1m);
    }
}
