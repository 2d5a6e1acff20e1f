// Stand-in of the host game: moving, drawing, adding, discarding, exhausting, upgrading and choosing cards.
using MegaCrit.Sts2.Core.CardSelection;
using MegaCrit.Sts2.Core.Combat;
using MegaCrit.Sts2.Core.Entities.Cards;
using MegaCrit.Sts2.Core.Entities.Players;
using MegaCrit.Sts2.Core.GameActions.Multiplayer;
using MegaCrit.Sts2.Core.Hooks;
using MegaCrit.Sts2.Core.Models;
using MegaCrit.Sts2.Core.Nodes.CommonUi;

namespace MegaCrit.Sts2.Core.Commands
{
    /// <summary>Where a card ended up when it was added.</summary>
    public record CardPileAddResult(CardModel Card, CardPile? Pile);

    public static class CardPileCmd
    {
        /// <summary>Draws up to count cards, reshuffling the discard pile into an empty draw pile.</summary>
        public static async Task<IEnumerable<CardModel>> Draw(PlayerChoiceContext choiceContext, decimal count, Player player, bool fromHandDraw = false)
        {
            PlayerCombatState state = player.PlayerCombatState!;
            var drawn = new List<CardModel>();
            for (int i = 0; i < (int)count; i++)
            {
                if (state.Hand.Cards.Count >= PlayerCombatState.MaxHandSize(player)) break;
                if (state.DrawPile.Cards.Count == 0)
                {
                    foreach (CardModel card in state.DiscardPile.Cards.ToList())
                        await Move(card, PileType.Draw, CardPilePosition.Random, null);
                }
                if (state.DrawPile.Cards.Count == 0) break;
                CardModel next = state.DrawPile.Cards[0];
                await Move(next, PileType.Hand, CardPilePosition.Bottom, null);
                drawn.Add(next);
                await Hook.Each(state.CombatState, l => l.AfterCardDrawn(choiceContext, next, fromHandDraw));
            }
            return drawn;
        }

        public static async Task<CardPileAddResult> Add(CardModel card, PileType newPileType, CardPilePosition targetPosition = CardPilePosition.Bottom)
        {
            return await Move(card, newPileType, targetPosition, null);
        }

        public static async Task<IReadOnlyList<CardPileAddResult>> Add(IEnumerable<CardModel> cards, PileType newPileType, CardPilePosition targetPosition = CardPilePosition.Bottom)
        {
            var results = new List<CardPileAddResult>();
            foreach (CardModel card in cards.ToList()) results.Add(await Move(card, newPileType, targetPosition, null));
            return results;
        }

        /// <summary>Puts a card made during combat into one of the player's piles.</summary>
        public static async Task<CardPileAddResult> AddGeneratedCardToCombat(CardModel card, PileType newPileType, Player player, CardPilePosition position = CardPilePosition.Bottom)
        {
            card.Owner ??= player;
            card.CombatState ??= player.PlayerCombatState!.CombatState;
            return await Move(card, newPileType, position, null);
        }

        public static async Task<IReadOnlyList<CardPileAddResult>> AddGeneratedCardsToCombat(IEnumerable<CardModel> cards, PileType newPileType, Player player, CardPilePosition position = CardPilePosition.Bottom)
        {
            var results = new List<CardPileAddResult>();
            foreach (CardModel card in cards.ToList()) results.Add(await AddGeneratedCardToCombat(card, newPileType, player, position));
            return results;
        }

        /// <summary>Moves a card to a pile; a full hand sends it to the discard pile instead. Every move is heard by the listeners.</summary>
        internal static async Task<CardPileAddResult> Move(CardModel card, PileType newPileType, CardPilePosition position, AbstractModel? source)
        {
            Player player = card.Owner ?? throw new InvalidOperationException($"{card.Id} has no owner");
            PileType oldPileType = card.Pile?.Type ?? PileType.None;
            card.Pile?.Remove(card);
            if (newPileType == PileType.Hand && PileType.Hand.GetPile(player).Cards.Count >= PlayerCombatState.MaxHandSize(player))
                newPileType = PileType.Discard;
            CardPile? pile = newPileType == PileType.None ? null : newPileType.GetPile(player);
            pile?.Insert(card, position, player.RunState.Rng.Shuffle);
            await Hook.Each(card.CombatState, l => l.AfterCardChangedPiles(card, oldPileType, source));
            return new CardPileAddResult(card, pile);
        }
    }

    public static class CardCmd
    {
        public static async Task Discard(PlayerChoiceContext choiceContext, IEnumerable<CardModel> cards)
        {
            foreach (CardModel card in cards.ToList()) await CardPileCmd.Move(card, PileType.Discard, CardPilePosition.Top, null);
        }

        public static async Task Exhaust(PlayerChoiceContext choiceContext, CardModel card)
        {
            await CardPileCmd.Move(card, PileType.Exhaust, CardPilePosition.Top, null);
        }

        public static void Upgrade(CardModel card, CardPreviewStyle style = CardPreviewStyle.None) => card.ApplyUpgrade();

        public static void Upgrade(IEnumerable<CardModel> cards, CardPreviewStyle style = CardPreviewStyle.None)
        {
            foreach (CardModel card in cards.ToList()) card.ApplyUpgrade();
        }

        /// <summary>Puts the replacement where the original card is; the original leaves combat.</summary>
        public static Task Transform(CardModel original, CardModel replacement, CardPreviewStyle style = CardPreviewStyle.None)
        {
            replacement.Owner ??= original.Owner;
            replacement.CombatState ??= original.CombatState;
            original.Pile?.Replace(original, replacement);
            return Task.CompletedTask;
        }

        /// <summary>Shows cards arriving in a pile; nothing to show here.</summary>
        public static void PreviewCardPileAdd(CardPileAddResult result, float time = 0.3f, CardPreviewStyle visibility = CardPreviewStyle.None)
        {
        }

        public static void PreviewCardPileAdd(IReadOnlyList<CardPileAddResult> results, float time = 0.3f, CardPreviewStyle visibility = CardPreviewStyle.None)
        {
        }
    }

    public static class CardSelectCmd
    {
        /// <summary>The host's chooser: from the options, within the prefs, the cards picked.</summary>
        public static Func<IReadOnlyList<CardModel>, CardSelectorPrefs, IEnumerable<CardModel>>? Selector { get; set; }

        public static Task<IEnumerable<CardModel>> FromSimpleGrid(PlayerChoiceContext choiceContext, IEnumerable<CardModel> cards, Player player, CardSelectorPrefs prefs) =>
            Task.FromResult(Choose(choiceContext, cards.ToList(), prefs));

        public static Task<IEnumerable<CardModel>> FromHand(PlayerChoiceContext choiceContext, Player player, CardSelectorPrefs prefs, Func<CardModel, bool>? filter, AbstractModel? source) =>
            Task.FromResult(Choose(choiceContext, PileType.Hand.GetPile(player).Cards.Where(filter ?? (_ => true)).ToList(), prefs));

        public static Task<CardModel?> FromChooseACardScreen(PlayerChoiceContext choiceContext, IReadOnlyList<CardModel> cards, Player player, bool canSkip = false) =>
            Task.FromResult(Choose(choiceContext, cards, new CardSelectorPrefs("Choose a card", canSkip ? 0 : 1, 1)).FirstOrDefault());

        private static IEnumerable<CardModel> Choose(PlayerChoiceContext choiceContext, IReadOnlyList<CardModel> options, CardSelectorPrefs prefs)
        {
            if (options.Count == 0) return Array.Empty<CardModel>();
            choiceContext.BeforeChoice();
            Func<IReadOnlyList<CardModel>, CardSelectorPrefs, IEnumerable<CardModel>> selector =
                Selector ?? throw new InvalidOperationException("no card selector is set");
            List<CardModel> picked = selector(options, prefs).Distinct().Where(options.Contains).Take(prefs.MaxSelect).ToList();
            if (picked.Count < Math.Min(prefs.MinSelect, options.Count))
                throw new InvalidOperationException($"picked {picked.Count} cards, fewer than the minimum {prefs.MinSelect}");
            return picked;
        }
    }
}

namespace MegaCrit.Sts2.Core.CardSelection
{
    public class CardSelectorPrefs
    {
        public static readonly string TransformSelectionPrompt = "Choose cards to transform";

        /// <summary>Up to maxSelect cards, none required.</summary>
        public CardSelectorPrefs(string prompt, int maxSelect) : this(prompt, 0, maxSelect)
        {
        }

        public CardSelectorPrefs(string prompt, int minSelect, int maxSelect)
        {
            MinSelect = minSelect;
            MaxSelect = maxSelect;
        }

        public int MinSelect { get; }

        public int MaxSelect { get; }
    }
}

namespace MegaCrit.Sts2.Core.Nodes.CommonUi
{
    public enum CardPreviewStyle { None, EventLayout, HorizontalLayout, MessyLayout, QuickPreview }
}
