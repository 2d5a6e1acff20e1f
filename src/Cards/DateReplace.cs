/*
 * An uncommon 1-cost skill that draws HT cards, 6 by default. If the other cards already in hand
 * plus HT reach 10 or more, the cards just drawn are discarded straight away. Upgrading adds
 * Retain.
 */
using System.Collections.Generic;
using System.Linq;
using System.Threading.Tasks;
using lifemastermod.Scripts.Action;
using MegaCrit.Sts2.Core.Assets;
using MegaCrit.Sts2.Core.Bindings.MegaSpine;
using MegaCrit.Sts2.Core.Commands;
using MegaCrit.Sts2.Core.Nodes.CommonUi;
using MegaCrit.Sts2.Core.Entities.Cards;
using MegaCrit.Sts2.Core.GameActions.Multiplayer;
using MegaCrit.Sts2.Core.HoverTips;
using MegaCrit.Sts2.Core.Localization.DynamicVars;
using MegaCrit.Sts2.Core.Models;

namespace lifemastermod.Scripts.Cards;

[Pool(typeof(LMCardPool))]
public class DateReplace() : AbstractLMCard(1, CardType.Skill, CardRarity.Uncommon, TargetType.Self)
{
    public override IEnumerable<CardKeyword> CanonicalKeywords => base.CanonicalKeywords!.Concat([
    ]);

    protected override IEnumerable<DynamicVar> CanonicalVars => [
        new DynamicVar("HT",6)
    ];

    protected override async Task OnPlay(PlayerChoiceContext choiceContext, CardPlay cardPlay)
    {
        var handPile = PileType.Hand.GetPile(Owner).Cards;
        // Unlike DateChange, this compares by reference, so only this exact instance is left out
        // of the count.
        var validCards = handPile.Where(c => c != this).ToList();
        int count = validCards.Count;
        
        // Example: 4 other cards gives 4 + 6 = 10, so the draw is followed by a discard. With 3
        // other cards, 9 stays under 10 and the drawn cards are kept.
        if (count + DynamicVars["HT"].BaseValue >= 10)
        {
            // Draw returns the cards it actually drew, and only those are discarded; the cards
            // held before the play stay in hand.
            var cards = await CardPileCmd.Draw(choiceContext, DynamicVars["HT"].BaseValue, Owner);
            await CardCmd.Discard(choiceContext, cards);
        }
        else
        {
            await CardPileCmd.Draw(choiceContext, DynamicVars["HT"].BaseValue, Owner);
        }

    }

    protected override void OnUpgrade()
    {
        AddKeyword(CardKeyword.Retain);
    }
}
