/*
 * A basic one-cost attack tagged Strike that deals Damage to one chosen enemy: 6 before upgrade
 * and 10 after.
 */
using lifemastermod.Scripts.PatchesNModels;
using MegaCrit.Sts2.Core.Commands;
using MegaCrit.Sts2.Core.Entities.Cards;
using MegaCrit.Sts2.Core.HoverTips;
using MegaCrit.Sts2.Core.Localization.DynamicVars;
using MegaCrit.Sts2.Core.ValueProps;

namespace lifemastermod.Scripts.Cards;

public class Strike() : AbstractLMCard(
    cost: 1,
    type: CardType.Attack,
    rarity: CardRarity.Basic,
    target: TargetType.AnyEnemy,
    showInCardLibrary: true,
    autoAdd: true
)
{
    /// <summary>
    /// The override returns a new set, so Strike is this card's only canonical tag and nothing from
    /// the base set is kept.
    /// </summary>
    protected override HashSet<CardTag> CanonicalTags => [CardTag.Strike];

    protected override IEnumerable<DynamicVar> CanonicalVars
    {
        get
        {
            return [
                new DamageVar(6, DamageProps.card)
            ];
        }
    }

    protected override async Task OnPlay(MegaCrit.Sts2.Core.GameActions.Multiplayer.PlayerChoiceContext choiceContext, CardPlay cardPlay)
    {
        // If AnyEnemy targeting left no target, this throws before any damage is dealt.
        ArgumentNullException.ThrowIfNull(cardPlay.Target, "cardPlay.Target");
        await DamageCmd.Attack(DynamicVars.Damage.BaseValue).FromCard(this).Targeting(cardPlay.Target).Execute(choiceContext);
    }

    protected override void OnUpgrade()
    {
        // 6 + 4 gives 10 damage on the upgraded card.
        DynamicVars.Damage.UpgradeValueBy(4m);
    }
}
