/*
 * Card text variable, named P by default, whose preview shows how many times this same card has
 * started being played during the current turn.
 */
using MegaCrit.Sts2.Core.Combat;
using MegaCrit.Sts2.Core.Entities.Cards;
using MegaCrit.Sts2.Core.Entities.Creatures;
using MegaCrit.Sts2.Core.Localization.DynamicVars;
using MegaCrit.Sts2.Core.Models;

namespace lifemastermod.Scripts.Action;

public class PlayedCountVar : DynamicVar
{
    public const string DefaultName = "P";
    public PlayedCountVar(string name = DefaultName) : base(name, 0m)
    {
    }

    public override void UpdateCardPreview(CardModel card, CardPreviewMode previewMode, Creature? target, bool runGlobalHooks)
    {
        int count = 0;


        // Outside an active combat, or for a card with no combat state, the preview stays 0.
        if (CombatManager.Instance is { IsInProgress: true } && card.CombatState != null)
        {
            count = CombatManager.Instance.History.CardPlaysStarted.Count(e =>
                e.CardPlay.Card == card && e.HappenedThisTurn(card.CombatState));
        }


        PreviewValue = count;
    }
}
