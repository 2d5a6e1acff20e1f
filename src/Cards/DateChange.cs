/*
 * A rare zero-cost skill that exhausts itself. It discards every other card in hand and then puts
 * a fresh clone of each discarded card back into the hand, so the hand keeps its contents as newly
 * generated copies. Upgrading adds Retain.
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
public class DateChange() : AbstractLMCard(0, CardType.Skill, CardRarity.Rare, TargetType.Self)
{
    public override IEnumerable<CardKeyword> CanonicalKeywords => base.CanonicalKeywords!.Concat([
        CardKeyword.Exhaust
    ]);

    protected override IEnumerable<DynamicVar> CanonicalVars => [
        new DynamicVar("HT", 1M)
    ];

    protected override async Task OnPlay(PlayerChoiceContext choiceContext, CardPlay cardPlay)
    {
        await CreatureCmd.TriggerAnim(Owner.Creature, "Cast", Owner.Character.CastAnimDelay);
        var handPile = PileType.Hand.GetPile(Owner).Cards;
        // Filtering by Id rather than by reference also leaves out other copies of this card in
        // hand. ToList takes a snapshot because the discard below changes the hand pile.
        var validCards = handPile.Where(c => c.Id != Id).ToList();
        int count = validCards.Count;
        
        // The discard finishes before cloning begins. The clones are made from the discarded
        // cards, and an empty list makes both steps do nothing.
        await CardCmd.Discard(choiceContext, validCards);
        foreach (CardModel card in validCards)
        {
            CardModel clone = card.CreateClone();
            // Each clone is added as a generated card into the hand, one at a time and in the
            // original hand order.
            await CardPileCmd.AddGeneratedCardToCombat(clone, PileType.Hand, Owner);
        }
    }

    protected override void OnUpgrade()
    {
        AddKeyword(CardKeyword.Retain);
    }
}
