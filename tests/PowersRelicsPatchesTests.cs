/*
 * Tests the mod's powers, relics and patches of host-game code through xUnit tests that set up
 * runs or combats, act through the game's command classes and then assert on piles, powers,
 * energy, relics, dynamic-var previews and save progress. Most tests run a combat with LMCharacter
 * through TestGame. The patch tests repeat the same calls for the Hermit character declared in the
 * OtherGame namespace, so both the LM branch and the path left to other characters are checked.
 * All tests share RunManager.Instance and CombatManager.Instance, and they run one at a time
 * because TestGame's assembly attribute disables parallelization.
 */
using Godot;
using lifemastermod.Scripts.Action;
using lifemastermod.Scripts.Cards;
using lifemastermod.Scripts.Characters;
using lifemastermod.Scripts.PatchesNModels;
using lifemastermod.Scripts.Power;
using lifemastermod.Scripts.Relics;
using MegaCrit.Sts2.Core.Combat;
using MegaCrit.Sts2.Core.Commands;
using MegaCrit.Sts2.Core.Entities.Cards;
using MegaCrit.Sts2.Core.Entities.Creatures;
using MegaCrit.Sts2.Core.Entities.Players;
using MegaCrit.Sts2.Core.Localization.DynamicVars;
using MegaCrit.Sts2.Core.Models;
using MegaCrit.Sts2.Core.Models.Cards;
using MegaCrit.Sts2.Core.Models.Events;
using MegaCrit.Sts2.Core.Models.Powers;
using MegaCrit.Sts2.Core.Models.Relics;
using MegaCrit.Sts2.Core.Runs;
using MegaCrit.Sts2.Core.Saves.Managers;
using OtherGame;
using SignatureLib.SignatureLibCode.Core;
using Xunit;
using VoidCard = MegaCrit.Sts2.Core.Models.Cards.Void;

namespace lifemastermod.Tests
{
    public class PowersRelicsPatchesTests
    {
        /// <summary>
        /// Loads the mod so ModelDb can resolve the mod's models, then starts a one-player run with
        /// seed 1 for character T and returns that player without entering combat. Tests that need
        /// the non-LM path call it a second time to get a separate Hermit player.
        /// </summary>
        private static Player NewRun<T>() where T : CharacterModel
        {
            TestGame.LoadMod();
            return RunManager.Instance.StartRun([ModelDb.Character<T>()], 1).Players[0];
        }

        [Fact]
        public async Task AngryLifeDrawsOneMoreAfterDrawingAGroupOrCreateAttackOnly()
        {
            TestGame game = await TestGame.Start();
            await game.Play<AngryLife>();
            // Clearing after AngryLife is played leaves the draw pile holding only the four cards
            // added next, in the order they are drawn.
            await game.ClearPiles();
            await game.Add<NeverEndMiracle>(PileType.Draw);
            await game.Add<Strike>(PileType.Draw);
            await game.Add<IronWood>(PileType.Draw);
            await game.Add<Defend>(PileType.Draw);

            // Two cards are asked for and three reach the hand, so exactly one extra card is drawn
            // after NeverEndMiracle and Strike, and Defend is left behind.
            await CardPileCmd.Draw(game.Context, 2, game.Player);

            Assert.Equal(["NeverEndMiracle", "Strike", "IronWood"], TestGame.Names(game.State.Hand.Cards));
            Assert.Equal(["Defend"], TestGame.Names(game.State.DrawPile.Cards));
        }

        [Fact]
        public async Task BluePoisonRaisesOnlyThePoisonAppliedWhileItIsOn()
        {
            TestGame game = await TestGame.Start();
            await game.ClearPiles();

            // AbyssFlower is played once before and once after BluePoison is on, so the first
            // play's poison shows what an unraised play gives.
            await game.Play<AbyssFlower>();
            await PowerCmd.Apply<BluePoisonPower>(game.Context, game.Player.Creature, 2, game.Player.Creature, null);
            await game.Play<AbyssFlower>();

            // Vulnerable totals 20 over the two plays and poison ends 2 higher at 22. That matches
            // the 2 BluePoison applied between the plays, counted on the second play only.
            Assert.Equal(22, game.Monster.GetPowerAmount<PoisonPower>());
            Assert.Equal(20, game.Monster.GetPowerAmount<VulnerablePower>());
        }

        [Fact]
        public async Task LifeMarksDazedAndExtraDrawComeInRoundOneOnly()
        {
            // On round one, LifeMark leaves 8 cards in hand and exactly one Dazed among the
            // combat's cards.
            TestGame game = await TestGame.Start();
            Assert.Equal(8, game.State.Hand.Cards.Count);
            Assert.Single(game.State.AllCards.OfType<Dazed>());

            await CombatManager.Instance.EndTurn();

            // After the turn ends the hand is back to 5, the Dazed count stays at one, and energy
            // is 3, so no round-one extra carries over.
            Assert.Equal(5, game.State.Hand.Cards.Count);
            Assert.Single(game.State.AllCards.OfType<Dazed>());
            Assert.Equal(3, game.State.Energy);
        }

        [Fact]
        public async Task LifeMarkUpgradesToVoidMarkWhichAddsAVoidDrawsOneMoreAndGivesEnergy()
        {
            Player player = NewRun<LMCharacter>();
            RelicModel lifeMark = Assert.IsType<LifeMark>(Assert.Single(player.Relics));
            // The starting relic is swapped by hand, because TestGame.Start would begin a run that
            // keeps LifeMark. Its upgrade replacement has to come out as a VoidMark.
            player.Relics.Remove(lifeMark);
            Assert.IsType<VoidMark>(player.ObtainRelic(lifeMark.GetUpgradeReplacement()!));

            await CombatManager.Instance.StartCombat(player.RunState, [new Creature("Dummy", 999)]);
            PlayerCombatState state = player.PlayerCombatState!;

            // With VoidMark, round one gives 6 cards in hand out of 12 in hand plus draw, one Void
            // card, no Dazed and 4 energy. Round two gives a hand of 5, still one Void, and energy
            // stays 4.
            Assert.Equal(6, state.Hand.Cards.Count);
            Assert.Equal(12, state.Hand.Cards.Count + state.DrawPile.Cards.Count);
            Assert.Single(state.AllCards.OfType<VoidCard>());
            Assert.Empty(state.AllCards.OfType<Dazed>());
            Assert.Equal(4, state.Energy);

            await CombatManager.Instance.EndTurn();

            Assert.Equal(5, state.Hand.Cards.Count);
            Assert.Single(state.AllCards.OfType<VoidCard>());
            Assert.Equal(4, state.Energy);
        }

        [Fact]
        public async Task MirrorFlowerClonesAPickedHandCardWithoutExhaustEachTurn()
        {
            TestGame game = await TestGame.Start();
            game.Player.ObtainRelic(ModelDb.Relic<MirrorFlower>());
            await game.ClearPiles();
            await game.Add<AbyssFlower>(PileType.Draw);
            await game.Add<Strike>(PileType.Draw);
            await game.Add<Defend>(PileType.Draw);
            // Only Defend is taken from whatever the relic offers, so the clone lands as a second
            // Defend.
            game.Pick = (options, prefs) => options.Where(c => c is Defend);

            await CombatManager.Instance.EndTurn();

            // The offer recorded at the next turn lists Strike and Defend but leaves AbyssFlower
            // out, even though all three were drawn into the hand.
            Assert.Equal(["Strike", "Defend"], TestGame.Names(game.Offers.Last()));
            Assert.Equal(["AbyssFlower", "Strike", "Defend", "Defend"], TestGame.Names(game.State.Hand.Cards));
        }

        [Fact]
        public async Task FateBalanceDiscardsTheHandForAsManyUpgradedPoolCards()
        {
            TestGame game = await TestGame.Start();
            game.Player.ObtainRelic(ModelDb.Relic<FateBalance>());
            await game.ClearPiles();
            // The draw pile holds only these five Defends, so the next turn's draw takes all of
            // them, and each one must end up in the discard pile.
            List<CardModel> drawn = await game.AddMany<Defend>(5, PileType.Draw);

            await CombatManager.Instance.EndTurn();

            Assert.Equal(5, game.State.DiscardPile.Cards.Count);
            Assert.All(drawn, c => Assert.Contains(c, game.State.DiscardPile.Cards));
            var pool = ModelDb.CardPool<LMCardPool>().AllCards.Select(c => c.GetType()).ToList();
            Assert.Equal(5, game.State.Hand.Cards.Count);
            // Each of the five new hand cards must be upgraded and have a type found in
            // LMCardPool.
            Assert.All(game.State.Hand.Cards, c =>
            {
                Assert.True(c.IsUpgraded);
                Assert.Contains(c.GetType(), pool);
            });
        }

        [Fact]
        public async Task ArchitectWithoutDialogueMarksTheLocalPlayerReadyInsteadOfEndingTheRun()
        {
            Player lm = NewRun<LMCharacter>();
            // For an LM owner with no dialogue loaded, WinRun leaves the run open and lists only
            // that player's NetId in ReadyPlayers.
            await new TheArchitect { Owner = lm }.WinRun();
            Assert.False(lm.RunState.IsOver);
            Assert.Equal([lm.NetId], RunManager.Instance.ActChangeSynchronizer.ReadyPlayers);

            Player other = NewRun<Hermit>();
            var architect = new TheArchitect { Owner = other };
            // With dialogue loaded for Hermit, WinRun ends the run, and no player is left marked
            // ready.
            architect.LoadDialogue("Hermit");
            await architect.WinRun();
            Assert.True(other.RunState.IsOver);
            Assert.Empty(RunManager.Instance.ActChangeSynchronizer.ReadyPlayers);
        }

        [Fact]
        public async Task ArchaicToothTurnsAnLmPlayersNeverEndMiracleIntoNeverEndWish()
        {
            Player lm = NewRun<LMCharacter>();
            // A Strike on top of the deck keeps the first deck card from being the starter, so the
            // relic has to find NeverEndMiracle elsewhere in the deck.
            await CardPileCmd.Add(lm.RunState.CreateCard(ModelDb.Card<Strike>(), lm), PileType.Deck, CardPilePosition.Top);
            var tooth = (ArchaicTooth)lm.ObtainRelic(ModelDb.Relic<ArchaicTooth>());
            CardModel starter = tooth.GetTranscendenceStarterCard(lm)!;
            Assert.IsType<NeverEndMiracle>(starter);
            Assert.Contains(starter, lm.Deck.Cards);
            // The starter is upgraded before it is transformed, so the check that follows shows
            // the upgrade carries over to NeverEndWish.
            CardCmd.Upgrade(starter);
            CardModel wish = tooth.GetTranscendenceTransformedCard(starter)!;
            Assert.IsType<NeverEndWish>(wish);
            Assert.True(wish.IsUpgraded);
            Assert.Same(lm, wish.Owner);

            Player other = NewRun<Hermit>();
            tooth = (ArchaicTooth)other.ObtainRelic(ModelDb.Relic<ArchaicTooth>());
            starter = tooth.GetTranscendenceStarterCard(other)!;
            // Hermit's deck starts with HermitStrike only, so the starter is the first deck card,
            // and its transformation comes from HermitStrike's own ITranscendenceCard method.
            Assert.Same(other.Deck.Cards[0], starter);
            Assert.IsType<HermitSecret>(tooth.GetTranscendenceTransformedCard(starter));
        }

        [Fact]
        public void DustyTomeGivesAnLmPlayerReForm()
        {
            Player lm = NewRun<LMCharacter>();
            var tome = (DustyTome)lm.ObtainRelic(ModelDb.Relic<DustyTome>());
            tome.SetupForPlayer(lm);
            // For an LM player the tome's ancient card is ReForm. For Hermit it is HermitSecret,
            // the Ancient card in HermitCardPool.
            Assert.Equal(ModelDb.Card<ReForm>().Id, tome.AncientCard);

            Player other = NewRun<Hermit>();
            tome = (DustyTome)other.ObtainRelic(ModelDb.Relic<DustyTome>());
            tome.SetupForPlayer(other);
            Assert.Equal(ModelDb.Card<HermitSecret>().Id, tome.AncientCard);
        }

        [Fact]
        public void EpochChecksAreSkippedForAnLmPlayer()
        {
            // Fifteen elites and fifteen bosses meet the counts the check names use. The Hermit
            // pass gains all three epochs with these counts, so the empty list after the LM pass
            // comes from the skip, not from unmet counts.
            var progress = new ProgressSaveManager { ElitesDefeated = 15, BossesDefeated = 15 };
            void CheckAll(Player player)
            {
                progress.ObtainCharUnlockEpoch(player, 1);
                progress.CheckFifteenElitesDefeatedEpoch(player);
                progress.CheckFifteenBossesDefeatedEpoch(player);
            }

            CheckAll(NewRun<LMCharacter>());
            Assert.Empty(progress.ObtainedEpochs);

            CheckAll(NewRun<Hermit>());
            Assert.Equal(["Hermit_ACT1", "Hermit_ELITES", "Hermit_BOSSES"], progress.ObtainedEpochs);
        }

        [Fact]
        public async Task BluePoisonVarPreviewsBasePlusThePowerDuringCombat()
        {
            TestGame game = await TestGame.Start();
            CardModel card = await game.Add<PoisonTip>();
            DynamicVar bluePoison = card.DynamicVars[BluePoisonVar.defaultName];
            card.UpdateDynamicVarPreviews();
            // The preview starts at PoisonTip's base of 4, rises to 7 with 3 BluePoison on the
            // player, and drops back to 4 once the only monster is killed.
            Assert.Equal(4, bluePoison.PreviewValue);

            await PowerCmd.Apply<BluePoisonPower>(game.Context, game.Player.Creature, 3, game.Player.Creature, null);
            card.UpdateDynamicVarPreviews();
            Assert.Equal(7, bluePoison.PreviewValue);

            await CreatureCmd.Kill(game.Monster);
            card.UpdateDynamicVarPreviews();
            Assert.Equal(4, bluePoison.PreviewValue);
        }

        [Fact]
        public async Task PlayedCountVarPreviewsThisInstancesPlaysThisTurn()
        {
            TestGame game = await TestGame.Start();
            await game.ClearPiles();
            CardModel played = await game.Add<Retroaction>();
            CardModel other = await game.Add<Retroaction>();

            // The same instance is played twice while its twin stays unplayed, so the counter is
            // shown to be kept per card, not per card type.
            await game.Play(played);
            await game.Play(played);
            played.UpdateDynamicVarPreviews();
            other.UpdateDynamicVarPreviews();
            Assert.Equal(2, played.DynamicVars["PC"].PreviewValue);
            Assert.Equal(0, other.DynamicVars["PC"].PreviewValue);

            await CombatManager.Instance.EndTurn();
            played.UpdateDynamicVarPreviews();
            // After the turn ends the played card's count reads 0 again.
            Assert.Equal(0, played.DynamicVars["PC"].PreviewValue);
        }

        [Fact]
        public void MagicListIsEmpty()
        {
            Assert.Empty(MagicList.GetList());
        }

        [Fact]
        public void LmCardImagesAreNamedByTheLowercasedId()
        {
            TestGame.LoadMod();
            // The card's Id entry NeverEndMiracle is lowercased for file names. The signature
            // image adds the _s_p suffix and is drawn at half scale, while the portrait uses the
            // bare name.
            var card = (AbstractLMCard)ModelDb.Card<NeverEndMiracle>();

            SignatureInfo signature = Assert.Single(card.SignatureInfos);
            Assert.Equal("NeverEndMiracle", signature.Id);
            Assert.Equal("res://lifemastermod/images/cards/neverendmiracle_s_p.png", signature.Img);
            Assert.Equal(new Vector2(0.5f, 0.5f), signature.Scale);
            Assert.Equal("res://lifemastermod/images/cards/neverendmiracle.png", card.PortraitPath);
        }
    }

    /// <summary>
    /// A test-only Skill with a BluePoisonVar of base 4, so the preview test can read the var
    /// without playing the card.
    /// </summary>
    public sealed class PoisonTip() : CardModel(1, CardType.Skill, CardRarity.Common, TargetType.Self)
    {
        protected override IEnumerable<DynamicVar> CanonicalVars => [new BluePoisonVar(BluePoisonVar.defaultName, 4)];
    }
}

namespace OtherGame
{
    /// <summary>A character of another mod, with its own pools, for the patches' original paths.</summary>
    public sealed class Hermit : CharacterModel
    {
        public override int StartingHp => 70;

        public override CardPoolModel CardPool => ModelDb.CardPool<HermitCardPool>();

        public override RelicPoolModel RelicPool => ModelDb.RelicPool<HermitRelicPool>();

        public override PotionPoolModel PotionPool => ModelDb.PotionPool<MegaCrit.Sts2.Core.Models.Potions.SharedPotionPool>();

        /// <summary>
        /// HermitStrike as the only starting card is what makes it the first deck card in the
        /// ArchaicTooth test.
        /// </summary>
        public override IEnumerable<CardModel> StartingDeck =>
            [ModelDb.Card<HermitStrike>()];

        /// <summary>
        /// No starting relics, so the relic tests that use Hermit hold only the relic they obtain.
        /// </summary>
        public override IReadOnlyList<RelicModel> StartingRelics => [];
    }

    public sealed class HermitCardPool : CardPoolModel
    {
        /// <summary>
        /// HermitSecret is in the pool as the Ancient card that DustyTome picks for Hermit.
        /// </summary>
        protected override IEnumerable<CardModel> GenerateAll() =>
            [ModelDb.Card<HermitStrike>(), ModelDb.Card<HermitSecret>()];
    }

    public sealed class HermitRelicPool : RelicPoolModel
    {
    }

    public sealed class HermitStrike() : CardModel(1, CardType.Attack, CardRarity.Basic, TargetType.AnyEnemy), ITranscendenceCard
    {
        /// <summary>
        /// The transformation the ArchaicTooth test expects for non-LM starters.
        /// </summary>
        public CardModel GetTranscendenceTransformedCard() => ModelDb.Card<HermitSecret>();
    }

    public sealed class HermitSecret() : CardModel(1, CardType.Skill, CardRarity.Ancient, TargetType.Self);
}
