/*
 * Card text variable whose preview adds a third of the owner's deck difference to its base value.
 */
using MegaCrit.Sts2.Core.Entities.Cards;
using MegaCrit.Sts2.Core.Entities.Creatures;
using MegaCrit.Sts2.Core.Localization.DynamicVars;
using MegaCrit.Sts2.Core.Models;
using MegaCrit.Sts2.Core.Models.Monsters;
using MegaCrit.Sts2.Core.Models.Powers;

namespace lifemastermod.Scripts.Action;

public class REcardsGhostVar : DynamicVar
{
    public const string defaultName = "REG";
    public const string VarName = "Diff";
    public REcardsGhostVar(string name, decimal baseValue) : base(name, baseValue)
    {

    }
    public REcardsGhostVar() : base(VarName, 0m)
    {
    }
    public override void UpdateCardPreview(CardModel card, CardPreviewMode previewMode, Creature? target, bool runGlobalHooks)
    {
        int difference = RECardLogicUtils.GetDeckDifference(card);
        // Decimal division keeps the fraction. Base 2 with a difference of 4 previews as 2 + 4/3,
        // about 3.33. Outside combat the difference is 0, so only the base shows.
        PreviewValue = BaseValue + difference / 3m;
    }
}
