/*
 * Card text variable whose preview adds the full deck difference from RECardLogicUtils to its base
 * value.
 */
using MegaCrit.Sts2.Core.Entities.Cards;
using MegaCrit.Sts2.Core.Entities.Creatures;
using MegaCrit.Sts2.Core.Localization.DynamicVars;
using MegaCrit.Sts2.Core.Models;
using MegaCrit.Sts2.Core.Models.Monsters;
using MegaCrit.Sts2.Core.Models.Powers;

namespace lifemastermod.Scripts.Action;

public class REcardsVar : DynamicVar
{
    public const string defaultName = "RE";
    public const string VarName = "Diff";
    public REcardsVar(string name, decimal baseValue) : base(name, baseValue)
    {

    }
    public REcardsVar() : base(VarName, 0m)
    {
    }
    public override void UpdateCardPreview(CardModel card, CardPreviewMode previewMode, Creature? target, bool runGlobalHooks)
    {
        int difference = RECardLogicUtils.GetDeckDifference(card);
        // For example, base 5, with 10 cards in the combat piles, a 13-card deck and no MirrorElf
        // in hand, previews 8.
        PreviewValue = BaseValue + difference;
    }
}
