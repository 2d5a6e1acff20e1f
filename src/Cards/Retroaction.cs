/*
 * Defines a zero-cost, retained rare skill that swaps the owner's draw and discard piles. It can
 * be played only a limited number of times per turn, counted from the combat history's started
 * card plays. After each play it returns to hand rather than the discard pile, so it can be reused
 * within that limit.
 */
using System.Linq;
using System.Threading.Tasks;
using MegaCrit.Sts2.Core.Commands;
using MegaCrit.Sts2.Core.Entities.Cards;
using MegaCrit.Sts2.Core.Entities.Creatures;
using MegaCrit.Sts2.Core.Entities.Multiplayer;
using MegaCrit.Sts2.Core.Combat.History.Entries;
using MegaCrit.Sts2.Core.GameActions.Multiplayer;
using MegaCrit.Sts2.Core.HoverTips;
using MegaCrit.Sts2.Core.Localization.DynamicVars;
using MegaCrit.Sts2.Core.Models;
using MegaCrit.Sts2.Core.Combat;
using MegaCrit.Sts2.Core.Models.Powers;
using MegaCrit.Sts2.Core.Timeline;
using MegaCrit.Sts2.Core.ValueProps;
using MegaCrit.Sts2.Core.Bindings.MegaSpine;
using MegaCrit.Sts2.Core.Models.Cards;
using MegaCrit.Sts2.Core.Nodes;
using MegaCrit.Sts2.Core.Nodes.Combat;
using MegaCrit.Sts2.Core.Nodes.GodotExtensions;
using MegaCrit.Sts2.Core.Nodes.Vfx;
using lifemastermod.Scripts.Power;
using lifemastermod.Scripts.Action;
using MegaCrit.Sts2.Core.Context;
using MegaCrit.Sts2.Core.Localization;

namespace lifemastermod.Scripts.Cards;

public class Retroaction : AbstractLMCard
{
    public Retroaction() : base(
        0,
        CardType.Skill,
        CardRarity.Rare,
        TargetType.Self)
    {
    }

    public override IEnumerable<CardKeyword> CanonicalKeywords => base.CanonicalKeywords.Concat(new[]{CardKeyword.Retain});

    protected override IEnumerable<DynamicVar> CanonicalVars => new[]
    {
        new DynamicVar("RE", 2),
        new PlayedCountVar("PC"),
    };

    /// <summary>
    /// With RE at 2 the card can be played a first and a second time this turn; once two plays have
    /// started, 2 &lt; 2 is false. Upgrading raises the limit to 4.
    /// </summary>
    protected override bool IsPlayable => TimesPlayedThisTurn < DynamicVars["RE"].BaseValue;

    protected override async Task OnPlay(PlayerChoiceContext choiceContext, CardPlay cardPlay)
    {
        var owner = Owner;
        var discardPile = PileType.Discard.GetPile(owner).Cards;
        // Both piles are copied to lists first, so moving cards doesn't alter the collections
        // being looped over and the cards just moved out of discard aren't sent straight back.
        List<CardModel> discardCards = discardPile.ToList();
        var drawPile = PileType.Draw.GetPile(owner).Cards;
        List<CardModel> drawCards = drawPile.ToList();
        foreach (var card in discardCards)
        {
            // Each card is placed on top, so the last card of the discard list ends up on top of
            // the draw pile.
            await CardPileCmd.Add(card, PileType.Draw, CardPilePosition.Top);
        }
        foreach (var card in drawCards)
        {
            await CardPileCmd.Add(card, PileType.Discard, CardPilePosition.Top);
        }
    
    }

    private int TimesPlayedThisTurn
    {
        get
        {
            // Without combat history or state the count is 99, which exceeds any limit and keeps
            // the card unplayable.
            if (CombatManager.Instance?.History?.CardPlaysStarted == null || CombatState == null)
                return 99;
                
            return CombatManager.Instance.History.CardPlaysStarted.Count(e => 
                e.CardPlay.Card == this &&
                e.HappenedThisTurn(CombatState));
        }
    }
    protected override PileType GetResultPileTypeForCardPlay()
    {
        var originalPileType = base.GetResultPileTypeForCardPlay();

        // Only a discard destination is redirected to hand; exhaust or any other pile chosen by
        // the base logic passes through unchanged.
        if (originalPileType == PileType.Discard)
        {
            return PileType.Hand;
        }
        return originalPileType;
    }
    protected override void OnUpgrade()
    {
        DynamicVars["RE"].UpgradeValueBy(new decimal(2));
    }
}
