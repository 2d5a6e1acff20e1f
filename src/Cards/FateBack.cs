/*
 * An attack on one enemy that, after dealing damage, copies the owner's most recent other card
 * played this turn into the hand, but only if that card has the Create tag. The WasLastCardPlayed
 * property searches the combat history and is shared by OnPlay and the gold glow, so the glow
 * appears exactly when a copy would be made.
 */
using System;
using System.Collections.Generic;
using BaseLib.Abstracts;
using MegaCrit.Sts2.Core.Assets;
using MegaCrit.Sts2.Core.Bindings.MegaSpine;
using lifemastermod.Scripts.Character;
using lifemastermod.Scripts.PatchesNModels;
using MegaCrit.Sts2.Core.Commands;
using MegaCrit.Sts2.Core.Entities.Cards;
using MegaCrit.Sts2.Core.Entities.Multiplayer;
using MegaCrit.Sts2.Core.GameActions;
using MegaCrit.Sts2.Core.GameActions.Multiplayer;
using MegaCrit.Sts2.Core.HoverTips;
using MegaCrit.Sts2.Core.Localization;
using MegaCrit.Sts2.Core.Localization.DynamicVars;
using MegaCrit.Sts2.Core.Logging;
using MegaCrit.Sts2.Core.Models;
using MegaCrit.Sts2.Core.Nodes.Combat;
using MegaCrit.Sts2.Core.Nodes.Debug.Multiplayer;
using MegaCrit.Sts2.Core.Nodes.Rewards;
using MegaCrit.Sts2.Core.Nodes.Screens.MainMenu;
using MegaCrit.Sts2.Core.ValueProps;
using MegaCrit.Sts2.addons.mega_text;
using System.Threading.Tasks;
using System.Linq;
using MegaCrit.Sts2.Core.Entities.Creatures;
using MegaCrit.Sts2.Core.Models.Powers;
using lifemastermod.Scripts.Action;
using MegaCrit.Sts2.Core.Combat;

namespace lifemastermod.Scripts.Cards;

public class FateBack() : AbstractLMCard(
    1, CardType.Attack, CardRarity.Uncommon, target: TargetType.AnyEnemy, true,
    true)
{
    protected override IEnumerable<IHoverTip> ExtraHoverTips =>
    [
        HoverTipFactory.FromKeyword(LMCardKeyWords.create),
    ];

    protected override IEnumerable<DynamicVar> CanonicalVars =>
    [
        new DamageVar(8, DamageProps.card),
        new DynamicVar("RE", 2m),
    ];

    protected override async Task OnPlay(
        PlayerChoiceContext choiceContext,
        CardPlay cardPlay
    )
    {
        // The card targets a single enemy, so a missing target is an error rather than a silent
        // no-op.
        ArgumentNullException.ThrowIfNull(cardPlay.Target, "cardPlay.Target");
        await DamageCmd
            .Attack(DynamicVars.Damage.BaseValue)
            .FromCard(this)
            .Targeting(cardPlay.Target)
            .Execute(choiceContext);
        // The property is read here, after the attack resolves, and its value is kept in a local
        // so every copy comes from the same card.
        if (WasLastCardPlayed != null)
        {
            CardModel selectedCard = WasLastCardPlayed;
            // RE is 2, or 3 when upgraded, and that many clones are added; the count applies to
            // the chosen card, not to this one.
            for (int i = 0; i < DynamicVars["RE"].BaseValue; i++)
            {
                // Each pass makes a new clone and adds it to the hand as a generated card, so the
                // played source card is never moved.
                CardModel clone = selectedCard.CreateClone();
                await CardPileCmd.AddGeneratedCardToCombat(clone, PileType.Hand, Owner);
            }
        }


    }
    protected override bool ShouldGlowGoldInternal =>
        WasLastCardPlayed != null;
    // 標記符合資格的發光條件

    private CardModel WasLastCardPlayed
    {
        // The search takes the last entry in CardPlaysStarted whose card belongs to this owner,
        // happened this turn, and is not this card, so copies of FateBack itself can still
        // qualify.
        get
        {
            // 1. 找出本回合最後打出的另一張牌
            var playStartedEntry = CombatManager.Instance.History.CardPlaysStarted
                .LastOrDefault(e => e.CardPlay.Card.Owner == base.Owner
                    && e.HappenedThisTurn(base.CombatState)
                    && e.CardPlay.Card != this);

            CardModel? card = playStartedEntry?.CardPlay.Card;


            // Only the single most recent play is checked; if that card lacks the Create tag, the
            // result is null even when an earlier card this turn has the tag.
            if (card == null || !card.Tags.Contains(LMCardTags.Create))
            {
                return null;
            }

            return card;
        }
    }
    protected override void OnUpgrade()
    {
        DynamicVars.Damage.UpgradeValueBy(3);
        // An upgrade raises damage from 8 to 11 and the copy count from 2 to 3.
        DynamicVars["RE"].UpgradeValueBy(1);
    }
}
