/*
 * A zero-cost skill that plays a cast animation and then returns up to HT random cards from the
 * exhaust pile to the hand, skipping Status and Curse cards. HT is 2, or 3 once upgraded.
 */
using System.Threading.Tasks;
using lifemastermod.Scripts.Action;
using MegaCrit.Sts2.Core.Commands;
using MegaCrit.Sts2.Core.Entities.Cards;
using MegaCrit.Sts2.Core.GameActions.Multiplayer;
using MegaCrit.Sts2.Core.Localization.DynamicVars;
using MegaCrit.Sts2.Core.Random;

namespace lifemastermod.Scripts.Cards;

public class HungryAndThirsty : AbstractLMCard
{
    //群噬
    public HungryAndThirsty() : base(0, CardType.Skill, CardRarity.Rare, TargetType.Self)
    {
    }

    protected override IEnumerable<DynamicVar> CanonicalVars =>
    [
        new DynamicVar("HT", 2m),
    ];

    protected override async Task OnPlay(PlayerChoiceContext choiceContext, CardPlay cardPlay)
    {
        await CreatureCmd.TriggerAnim(Owner.Creature, "Cast", Owner.Character.CastAnimDelay);
        //将消耗牌堆中的随机HT张牌加入手牌
        var player = Owner;
        var exhaustPile = player.PlayerCombatState.ExhaustPile.Cards;
        // ToList takes a copy of the eligible cards, so later moves out of the exhaust pile leave
        // this list intact.
        var validCards = exhaustPile.Where(c => c.Type != CardType.Status && c.Type != CardType.Curse).ToList();

        if (validCards.Count > 0)
        {
            var amountToMove = (int)DynamicVars["HT"].BaseValue;
            // This caps the request at what is available: with HT 3 and only 1 eligible card, just
            // that card is returned, and an empty selection skips the block entirely.
            var actualCount = Math.Min(amountToMove, validCards.Count);

            // Sorting by a value drawn from the combat card generation RNG for each card gives a
            // random pick that follows the run's seed.
            var cardsToRetrieve = (from _ in validCards
                orderby Owner.RunState.Rng.CombatCardGeneration.NextInt(int.MaxValue)
                select _).Take(actualCount).ToList();

            foreach (var card in cardsToRetrieve)
            {
                await CardPileCmd.Add(card, PileType.Hand);
            }
        }
    }

    //可变
    protected override void OnUpgrade()
    {
        DynamicVars["HT"].UpgradeValueBy(1m);
    }
}
