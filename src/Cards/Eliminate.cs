/*
 * A common skill that exhausts itself. It grants block equal to the number of Group or Create
 * cards in the owner's discard pile, and then exhausts all of those cards. The block is worked out
 * before the exhausts begin. Upgrading lowers the cost from 1 to 0.
 */
using System.Collections.Generic;
using System.Linq;
using System.Threading.Tasks;
using lifemastermod.Scripts.PatchesNModels;
using MegaCrit.Sts2.Core.Assets;
using MegaCrit.Sts2.Core.Bindings.MegaSpine;
using MegaCrit.Sts2.Core.Commands;
using MegaCrit.Sts2.Core.Nodes.CommonUi;
using MegaCrit.Sts2.Core.Entities.Cards;
using MegaCrit.Sts2.Core.GameActions.Multiplayer;
using MegaCrit.Sts2.Core.HoverTips;
using MegaCrit.Sts2.Core.Localization.DynamicVars;
using MegaCrit.Sts2.Core.Models;
using MegaCrit.Sts2.Core.ValueProps;

namespace lifemastermod.Scripts.Cards;

[Pool(typeof(LMCardPool))]
public class Eliminate()
    : AbstractLMCard(1, CardType.Skill, CardRarity.Common, TargetType.Self)
{
    public override IEnumerable<CardKeyword> CanonicalKeywords => base.CanonicalKeywords!.Concat([
        CardKeyword.Exhaust
    ]);

    protected override IEnumerable<IHoverTip> ExtraHoverTips => new IHoverTip[]
    {
        HoverTipFactory.FromKeyword(LMCardKeyWords.group),
        HoverTipFactory.FromKeyword(LMCardKeyWords.create)
    };

    /// <summary>
    /// The multiplier counts cards tagged Group or Create in the discard pile. Example: 4 such
    /// cards give 0 + 1 × 4 = 4 block, and an empty discard pile gives 0.
    /// </summary>
    protected override IEnumerable<DynamicVar> CanonicalVars => [
        new DynamicVar("HT", 1M),
        new CalculationBaseVar(0M), // 初始为 0
        new CalculationExtraVar(1M), // 每张牌增加 1 格挡
        new CalculatedBlockVar(DamageProps.card)
            .WithMultiplier((card, _) =>
                PileType.Discard.GetPile(card.Owner).Cards.Count(e =>
                    e.Tags.Contains(LMCardTags.Group)||e.Tags.Contains(LMCardTags.Create)))
    ];

    protected override async Task OnPlay(PlayerChoiceContext choiceContext, CardPlay cardPlay)
    {
        // Block is calculated first because exhausting the tagged cards would empty the count the
        // multiplier relies on and leave 0.
        await CreatureCmd.GainBlock(Owner.Creature, DynamicVars.CalculatedBlock.Calculate(cardPlay.Target),
            DynamicVars.CalculatedBlock.Props, cardPlay, false);

        var player = Owner;
        IReadOnlyList<CardModel> discardPile = PileType.Discard.GetPile(player).Cards;
        // ToList takes a snapshot before exhausting, since each exhaust removes a card from the
        // discard pile being read.
        var validCards = discardPile
            .Where(c => c.Tags.Contains(LMCardTags.Group)||c.Tags.Contains(LMCardTags.Create)).ToList();
        if (validCards.Count > 0)
        {
            // 消耗弃牌堆中所有符合条件的卡牌
            var exhaustTasks = new List<Task>();
            foreach (var card in validCards)
            {
                // Every exhaust is started before any is awaited, so they run together.
                exhaustTasks.Add(CardCmd.Exhaust(choiceContext, card));
            }

            await Task.WhenAll(exhaustTasks);
        }
    }

    protected override void OnUpgrade()
    {
        // Takes the cost from 1 to 0, and this is the upgrade's only change.
        EnergyCost.UpgradeBy(-1);
    }
}
