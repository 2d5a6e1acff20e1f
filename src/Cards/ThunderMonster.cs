/*
 * An uncommon zero-cost Group attack that hits all enemies, then consumes same-named copies, and
 * copies itself into the discard pile each time it is drawn. The damage resolves first. After
 * that, LDCardLogicUtils.ExhaustAllSameNameCards receives LDAmount 4, and the count it returns
 * decides whether ShadowStepPower is applied to the owner. GetCountOfOtherSameNameCards supplies
 * the CalculatedHits multiplier.
 */
using System;
using System.Collections.Generic;
using System.ComponentModel.Design;
using System.Linq;
using System.Threading.Tasks;
using BaseLib.Utils;
using lifemastermod.Scripts.Action;
using lifemastermod.Scripts.Extensions;
using lifemastermod.Scripts.Power;
using lifemastermod.Scripts.PatchesNModels;
using MegaCrit.Sts2.Core.Bindings.MegaSpine;
using MegaCrit.Sts2.Core.Commands;
using MegaCrit.Sts2.Core.Entities.Cards;
using MegaCrit.Sts2.Core.Entities.Powers;
using MegaCrit.Sts2.Core.GameActions.Multiplayer;
using MegaCrit.Sts2.Core.HoverTips;
using MegaCrit.Sts2.Core.Localization.DynamicVars;
using MegaCrit.Sts2.Core.Models;
using MegaCrit.Sts2.Core.Models.Cards;
using MegaCrit.Sts2.Core.Models.Characters;
using MegaCrit.Sts2.Core.Models.Monsters;
using MegaCrit.Sts2.Core.Models.Powers;
using MegaCrit.Sts2.Core.Nodes.CommonUi;
using MegaCrit.Sts2.Core.ValueProps;
using MegaCrit.Sts2.Core.Characters;
using MegaCrit.Sts2.Core.Combat;
using MegaCrit.Sts2.Core.Nodes.Combat;
using MegaCrit.Sts2.Core.Nodes.Vfx.Backgrounds;
using MegaCrit.Sts2.Core.Entities.Relics;
using MegaCrit.Sts2.Core.GameActions;
using MegaCrit.Sts2.Core.Context;
using BaseLib.Abstracts;
using MegaCrit.Sts2.addons.mega_text;
using MegaCrit.Sts2.Core.Helpers;
using MegaCrit.Sts2.Core.Hooks;
using MegaCrit.Sts2.Core.MonsterMoves.Intents;
using MegaCrit.Sts2.Core.Rooms;
namespace lifemastermod.Scripts.Cards;

public class ThunderMonster() :
    AbstractLMCard(0, CardType.Attack, CardRarity.Uncommon, TargetType.AllEnemies)
{
    protected override HashSet<CardTag> CanonicalTags =>
        [
            LMCardTags.Group
        ];
    public override IEnumerable<CardKeyword> CanonicalKeywords =>
        base.CanonicalKeywords.Concat([]);
    protected override IEnumerable<IHoverTip> ExtraHoverTips =>
    [
        HoverTipFactory.FromKeyword(LMCardKeyWords.group)
    ];
    /// <summary>
    /// Damage is 5 per enemy, or 8 after upgrade. LDAmount 4 goes to the exhaust helper. Dr is the
    /// ShadowStepPower amount: 1, or 2 after upgrade.
    /// </summary>
    protected override IEnumerable<DynamicVar> CanonicalVars =>
        [
            new DamageVar(5, ValueProp.Move),
                new DynamicVar("LDAmount",4),
                new DynamicVar("Dr",1),
                new CalculationBaseVar(1m),
                new CalculationExtraVar(1m),
                new CalculatedVar("CalculatedHits").WithMultiplier((CardModel card, MegaCrit.Sts2.Core.Entities.Creatures.Creature? _) => GetCountOfOtherSameNameCards(card)),

        ];
    /// <summary>
    /// Counts other instances with this Id that sit in any pile except the exhaust pile. Example:
    /// two clones, one in hand and one in the draw pile, with none exhausted, give 2. Returns 0
    /// when there is no card or no owner.
    /// </summary>
    private static int GetCountOfOtherSameNameCards(CardModel? currentCard)
    {
        if (currentCard == null || currentCard.Owner == null)
        {
            return 0;
        }

        return currentCard.Owner.PlayerCombatState.AllCards
            .Count(c => c != currentCard &&
                        c.Id == currentCard.Id &&
                        c.Pile != null &&
                        c.Pile.Type != PileType.Exhaust);
    }
    protected override async Task OnPlay(PlayerChoiceContext choiceContext, CardPlay cardPlay)
    {
        // A single hit on every opponent in CombatState. No target check is needed because the
        // card targets AllEnemies.
        await DamageCmd.Attack(DynamicVars.Damage.BaseValue).FromCard(this).TargetingAllOpponents(CombatState)
            .WithHitFx("vfx/vfx_attack_slash").Execute(choiceContext);

        // The exhaust helper runs only after the damage. A return of 0 skips the power entirely.
        int consumedCount = await LDCardLogicUtils.ExhaustAllSameNameCards(cardPlay, this, (int)DynamicVars["LDAmount"].BaseValue, choiceContext);
        if (consumedCount > 0)
        {
            await PowerCmd.Apply<ShadowStepPower>(
                choiceContext,
                Owner.Creature,
                DynamicVars["Dr"].BaseValue,
                Owner.Creature,
                this);
        }
    }
    public override async Task AfterCardDrawn(
        PlayerChoiceContext choiceContext,
        CardModel card,
        bool fromHandDraw)
    {
        // Draws of other cards are ignored, so only this instance's own draw spawns a clone.
        if (card != this)
        {
            return;
        }
        // Each draw puts a clone on top of the discard pile with a quick preview. The clones keep
        // this hook, so the number of copies can grow every time one of them is drawn.
        CardModel clone = CreateClone();
        CardCmd.PreviewCardPileAdd(await CardPileCmd.AddGeneratedCardToCombat(clone, PileType.Discard, Owner, CardPilePosition.Top), visibility: CardPreviewStyle.QuickPreview);
    }

    protected override void OnUpgrade()
    {
        // Upgrade raises both the damage and the ShadowStepPower amount.
        DynamicVars.Damage.UpgradeValueBy(3);
        DynamicVars["Dr"].UpgradeValueBy(1);
    }

}
