/*
 * A rare one-cost attack that exhausts after use and hits one enemy. Then, if REcount reaches Dr,
 * the player picks cards from the draw pile. Picked cards that can be upgraded are upgraded, and
 * all picked cards move to the discard pile. Each pick is capped by Dr2 and by the room left below
 * ten cards in the discard pile. Each IceMoonPower stack on the owner adds another pass, and every
 * pass recomputes that cap.
 */
using lifemastermod.Scripts.Action;
using lifemastermod.Scripts.PatchesNModels;
using lifemastermod.Scripts.Power;
using MegaCrit.Sts2.Core.CardSelection;
using MegaCrit.Sts2.Core.Commands;
using MegaCrit.Sts2.Core.Entities.Cards;
using MegaCrit.Sts2.Core.HoverTips;
using MegaCrit.Sts2.Core.Localization.DynamicVars;
using MegaCrit.Sts2.Core.Models;
using MegaCrit.Sts2.Core.Nodes.CommonUi;
using MegaCrit.Sts2.Core.ValueProps;

namespace lifemastermod.Scripts.Cards;

public class Squirrel() : AbstractLMCard(
    cost: 1,
    type: CardType.Attack,
    rarity: CardRarity.Rare,
    target: TargetType.AnyEnemy,
    showInCardLibrary: true,
    autoAdd: true
)
{
    protected override HashSet<CardTag> CanonicalTags => [LMCardTags.Create];
    public override IEnumerable<CardKeyword> CanonicalKeywords => 
        base.CanonicalKeywords.Concat(new[] { CardKeyword.Exhaust });

    protected override IEnumerable<IHoverTip> ExtraHoverTips
    {
        get
        {
            return [
                HoverTipFactory.FromKeyword(LMCardKeyWords.create)
            ];
        }
    }

    protected override IEnumerable<DynamicVar> CanonicalVars
    {
        get
        {
            return [
                new DamageVar(11, DamageProps.card),
                new REcardsVar("RE", 0),
                new DynamicVar("Dr",2),
                new DynamicVar("Dr2",3)
            ];
        }
    }
    private int REcount => RECardLogicUtils.GetDeckDifference(this);
    
    /// <summary>
    /// The glow uses the same threshold as OnPlay, so it shows when a play would open the
    /// selection.
    /// </summary>
    protected override bool ShouldGlowGoldInternal => REcount >= DynamicVars["Dr"].BaseValue;

    protected override async Task OnPlay(MegaCrit.Sts2.Core.GameActions.Multiplayer.PlayerChoiceContext choiceContext, CardPlay cardPlay)
    {
        ArgumentNullException.ThrowIfNull(cardPlay.Target, "cardPlay.Target");
        await DamageCmd.Attack(DynamicVars.Damage.BaseValue).FromCard(this).Targeting(cardPlay.Target).Execute(choiceContext);

        // REcount is read once and the threshold is checked once, so either all passes run or none
        // do.
        int times = REcount;
        int passes = 1;
        if (Owner.Creature.HasPower<IceMoonPower>())
        {
            passes += Owner.Creature.GetPowerAmount<IceMoonPower>();
        }
        if (times >= DynamicVars["Dr"].BaseValue)
        {
            for (int i = 0; i < passes; i++)
            {
                int discardCount = PileType.Discard.GetPile(Owner).Cards.Count;
                // For example, with Dr2 at 3 and 8 cards already in the discard pile, the cap is
                // min(3, 2) = 2. With 10 or more cards the cap is zero or less, so that pass skips
                // selection. The cap is recomputed on each pass because earlier passes add cards
                // to the discard pile.
                int maxAllowed = Math.Min((int)DynamicVars["Dr2"].BaseValue, 10 - discardCount);
                
                if (maxAllowed > 0)
                {
                    // maxAllowed is passed to CardSelectorPrefs as the selection amount for the
                    // grid.
                    var selectedCards = await CardSelectCmd.FromSimpleGrid(
                        choiceContext,
                        PileType.Draw.GetPile(Owner).Cards, 
                        Owner, 
                        new CardSelectorPrefs(SelectionScreenPrompt, maxAllowed)
                    );
                    
                    foreach (CardModel card in selectedCards)
                    {
                        // Cards that cannot be upgraded are still moved to the discard pile below.
                        if (card.IsUpgradable)
                        {
                            CardCmd.Upgrade(card, CardPreviewStyle.MessyLayout);
                        }
                    }
                    
                    var allCardsList = selectedCards.ToList();
                    await CardPileCmd.Add(allCardsList, PileType.Discard, CardPilePosition.Random);
                }
            }
        }
    }

    protected override void OnUpgrade()
    {
        // After upgrade the card deals 15 damage and allows up to 4 picks per pass, still subject
        // to the discard-pile cap.
        DynamicVars.Damage.UpgradeValueBy(4m);
        DynamicVars["Dr2"].UpgradeValueBy(1m);
    }
}
