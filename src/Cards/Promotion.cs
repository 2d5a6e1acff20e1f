/*
 * Defines a two-cost exhausting skill that lets the player pick one card from the deck. It then
 * adds one to the base replay count of every combat card sharing that card's Id across the hand,
 * draw, discard and exhaust piles.
 */
using System.Threading.Tasks;
using lifemastermod.Scripts.PatchesNModels; 
using MegaCrit.Sts2.Core.Commands;
using MegaCrit.Sts2.Core.Entities.Cards;
using MegaCrit.Sts2.Core.GameActions.Multiplayer;
using MegaCrit.Sts2.Core.HoverTips;
using MegaCrit.Sts2.Core.Localization.DynamicVars;
using MegaCrit.Sts2.Core.Models;
using MegaCrit.Sts2.Core.CardSelection;

namespace lifemastermod.Scripts.Cards;

public class Promotion()
    : AbstractLMCard(2, CardType.Skill, CardRarity.Rare, TargetType.Self, true, true)
{
    public override IEnumerable<CardKeyword> CanonicalKeywords =>
        base.CanonicalKeywords.Concat([CardKeyword.Exhaust]);

    protected override IEnumerable<IHoverTip> ExtraHoverTips =>
    [
        HoverTipFactory.Static(StaticHoverTip.Repeat)
    ];

    protected override IEnumerable<DynamicVar> CanonicalVars => [];

    protected override async Task OnPlay(PlayerChoiceContext choiceContext, CardPlay cardPlay)
    {
        await CreatureCmd.TriggerAnim(Owner.Creature, "Cast", Owner.Character.CastAnimDelay);
        var owner = Owner;
        // The pool comes from the deck pile, so cards generated during
        // combat cannot be chosen as the seed.
        var deckPile = PileType.Deck.GetPile(owner).Cards;
        var validCards = deckPile.ToList(); 

        // Exactly one card is requested. An empty deck or no pick leaves selectedCards empty, and
        // nothing further happens.
        var selectPrefs = new CardSelectorPrefs(SelectionScreenPrompt, 1);
        var selectedCards = (await CardSelectCmd.FromSimpleGrid(choiceContext, validCards, owner, selectPrefs)).ToList();

       
        if (selectedCards.Count > 0)
        {
            var seedCard = selectedCards[0];
            // Only these four piles are searched, and matching is done by Id. For example, picking
            // a card with two copies in the draw pile and one in the exhaust pile raises all three
            // by 1.
            var allPiles = new[] { PileType.Hand, PileType.Draw, PileType.Discard, PileType.Exhaust };
            var targets = new List<CardModel>();

            foreach (var type in allPiles)
            {
                
                targets.AddRange(type.GetPile(owner).Cards
                    .Where(c => c.Id == seedCard.Id)); 
            }

            foreach (var target in targets)
            {
                target.BaseReplayCount += 1;
            }
        }
    }
    protected override void OnUpgrade()
    {
        // Upgrading lowers the cost from 2 to 1.
        EnergyCost.UpgradeBy(-1);
    }
}
