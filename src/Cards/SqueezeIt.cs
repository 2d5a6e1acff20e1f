/*
 * A zero-cost attack that deals Damage to one chosen enemy and then applies SqueezePower to that
 * same enemy, with RE as the amount. Upgrading adds Retain and changes no number.
 */
using lifemastermod.Scripts.Power;
using MegaCrit.Sts2.Core.Commands;
using MegaCrit.Sts2.Core.Entities.Cards;
using MegaCrit.Sts2.Core.HoverTips;
using MegaCrit.Sts2.Core.Localization.DynamicVars;
using MegaCrit.Sts2.Core.ValueProps;
using lifemastermod.Scripts.PatchesNModels;

namespace lifemastermod.Scripts.Cards;

public class SqueezeIt() : AbstractLMCard(
    cost: 0,
    type: CardType.Attack,
    rarity: CardRarity.Uncommon,
    target: TargetType.AnyEnemy,
    showInCardLibrary: true,
    autoAdd: true
)
{
    public override IEnumerable<CardKeyword> CanonicalKeywords => base.CanonicalKeywords.Concat([]);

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
            // Here RE is a plain DynamicVar that holds the SqueezePower amount (1); it is not the
            // REcardsVar used by other cards.
            return [
                new DamageVar(3, DamageProps.card),
                new DynamicVar("RE", 1)
            ];
        }
    }

    protected override async Task OnPlay(MegaCrit.Sts2.Core.GameActions.Multiplayer.PlayerChoiceContext choiceContext, CardPlay cardPlay)
    {
        ArgumentNullException.ThrowIfNull(cardPlay.Target, "cardPlay.Target");
        await DamageCmd.Attack(DynamicVars.Damage.BaseValue).FromCard(this).Targeting(cardPlay.Target).Execute(choiceContext);
        
        ArgumentNullException.ThrowIfNull(cardPlay.Target, "cardPlay.Target");
        // The power goes on the attacked target, with the owner's creature as the applier and this
        // card as the source.
        await PowerCmd.Apply<SqueezePower>(choiceContext, cardPlay.Target, DynamicVars["RE"].BaseValue,Owner.Creature, this);
    }

    protected override void OnUpgrade()
    {
        // The upgrade changes only the keywords, so damage stays 3 and SqueezePower stays 1.
        AddKeyword(CardKeyword.Retain);
    }
}
