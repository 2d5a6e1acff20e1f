// Stand-in of the host game: the base of every model, its id, and the hooks listeners answer.
using MegaCrit.Sts2.Core.Combat;
using MegaCrit.Sts2.Core.Entities.Cards;
using MegaCrit.Sts2.Core.Entities.Creatures;
using MegaCrit.Sts2.Core.Entities.Players;
using MegaCrit.Sts2.Core.GameActions.Multiplayer;
using MegaCrit.Sts2.Core.Rooms;

namespace MegaCrit.Sts2.Core.Models;

/// <summary>Names a model: the root namespace of its type and its type name.</summary>
public sealed record ModelId(string Category, string Entry)
{
    public override string ToString() => $"{Category}:{Entry}";
}

public abstract class AbstractModel
{
    private ModelId? _id;

    public ModelId Id => _id ??= new ModelId(GetType().Namespace?.Split('.')[0] ?? "", GetType().Name);

    /// <summary>A copy of this model for use in a run or combat.</summary>
    internal AbstractModel MutableCopy()
    {
        AbstractModel copy = (AbstractModel)MemberwiseClone();
        copy.DeepCloneFields();
        return copy;
    }

    protected virtual void DeepCloneFields()
    {
    }

    public virtual Task AfterCardDrawn(PlayerChoiceContext choiceContext, CardModel card, bool fromHandDraw) => Task.CompletedTask;

    public virtual Task AfterCardChangedPiles(CardModel card, PileType oldPileType, AbstractModel? source) => Task.CompletedTask;

    public virtual Task AfterRoomEntered(AbstractRoom room) => Task.CompletedTask;

    public virtual Task BeforeHandDraw(Player player, PlayerChoiceContext choiceContext, ICombatState combatState) => Task.CompletedTask;

    public virtual Task AfterPlayerTurnStart(PlayerChoiceContext choiceContext, Player player) => Task.CompletedTask;

    public virtual decimal ModifyHandDraw(Player player, decimal count) => count;

    public virtual decimal ModifyMaxEnergy(Player player, decimal amount) => amount;

    public virtual bool TryModifyPowerAmountReceived(PowerModel canonicalPower, Creature target, decimal amount, Creature? source, out decimal modifiedAmount)
    {
        modifiedAmount = amount;
        return false;
    }
}
