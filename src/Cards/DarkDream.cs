/*
 * A rare skill whose strength scales with the X energy value resolved at play. It plays the cast
 * animation and discards the whole hand. It then generates X combat cards from each of the two
 * lists returned by LMList and adds them to the hand with a preview. With X at zero, the discard
 * and generation are skipped, but an upgraded copy still grants 1 energy at the end.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using System.Threading.Tasks;
using lifemastermod.Scripts.Action;
using MegaCrit.Sts2.Core.Assets;
using MegaCrit.Sts2.Core.Bindings.MegaSpine;
using MegaCrit.Sts2.Core.Commands;
using MegaCrit.Sts2.Core.Nodes.CommonUi;
using MegaCrit.Sts2.Core.Entities.Cards;
using MegaCrit.Sts2.Core.Entities.Creatures;
using MegaCrit.Sts2.Core.Factories;
using MegaCrit.Sts2.Core.GameActions.Multiplayer;
using MegaCrit.Sts2.Core.HoverTips;
using MegaCrit.Sts2.Core.Localization.DynamicVars;
using MegaCrit.Sts2.Core.Models;
using MegaCrit.Sts2.Core.Models.Monsters;

namespace lifemastermod.Scripts.Cards;

[Pool(typeof(LMCardPool))]
public class DarkDream()
    : AbstractLMCard(0, CardType.Skill, CardRarity.Rare, TargetType.Self, true)
{
    public override IEnumerable<CardKeyword> CanonicalKeywords => base.CanonicalKeywords!.Concat([
    ]);

    protected override IEnumerable<IHoverTip> ExtraHoverTips => new IHoverTip[]
    {
        HoverTipFactory.FromKeyword(PatchesNModels.LMCardKeyWords.group),
        HoverTipFactory.FromKeyword(PatchesNModels.LMCardKeyWords.create)
    };

    protected override IEnumerable<DynamicVar> CanonicalVars => [
    ];

    /// <summary>
    /// Marks the cost as X, which is what lets ResolveEnergyXValue in OnPlay report how much energy
    /// this play used.
    /// </summary>
    protected override bool HasEnergyCostX => true;

    protected override async Task OnPlay(PlayerChoiceContext choiceContext, CardPlay cardPlay)
    {
        await CreatureCmd.TriggerAnim(Owner.Creature, "Cast", Owner.Character.CastAnimDelay);
        // Example: playing with 3 energy gives 3, so the hand is discarded and 3 cards from each
        // list are generated, 6 new cards in all.
        int energy = ResolveEnergyXValue();

        if (energy > 0){
            // 丢弃所有手牌
            await CardCmd.Discard(choiceContext, PileType.Hand.GetPile(Owner).Cards);
            List<CardModel> ldCardPool = LMList.GetLDList();
            // Both lists draw from the same combat card generation RNG, each asking for energy
            // cards, so the second batch depends on the rolls the first one consumed.
            var ldCards = CardFactory.GetForCombat(Owner, ldCardPool, energy, Owner.RunState.Rng.CombatCardGeneration);
            foreach (var card in ldCards){
                // Each add is awaited before the next, so cards enter the hand one at a time in
                // the order the factory returned them.
                CardCmd.PreviewCardPileAdd(await CardPileCmd.AddGeneratedCardToCombat(card, PileType.Hand, Owner), 1.2f, CardPreviewStyle.MessyLayout);
            }
            List<CardModel> reCardPool = LMList.GetREList();
            var reCards = CardFactory.GetForCombat(Owner, reCardPool, energy, Owner.RunState.Rng.CombatCardGeneration);
            foreach (var card in reCards){
                CardCmd.PreviewCardPileAdd(await CardPileCmd.AddGeneratedCardToCombat(card, PileType.Hand, Owner), 1.2f, CardPreviewStyle.MessyLayout);
            }
        }
        // Checked outside the energy test, so the upgraded card refunds 1 energy even when X was
        // zero.
        if (IsUpgraded){
            await PlayerCmd.GainEnergy(1m, Owner);
        }
    }

    protected override void OnUpgrade()
    {
       
    }
}
