/*
 * Plays the game's lane, tactics-grid and realtime battles the way a player reaches them, and
 * checks both what the game sends the server and the state left on the board. CombatSession holds
 * the shared hands: it finds each mode's live controller, taps or drags hand cards and board
 * objects by their index among objects of their type, reads the endBattle request, and rewrites
 * the canned startBattle reply. CombatTests walks whole battles from the hideout to the results
 * and back. CombatRuleTests checks targeting, grid movement, status stacking and the seeded play
 * map on their own. Where a reply is rewritten (PrePlace, endBattle rewards), that happens before
 * BootToHideout.
 */
using System.Collections.Generic;
using System.Linq;
using DorvaDex.Data;
using Newtonsoft.Json.Linq;
using UnityEngine;
using UnityEngine.UI;
using Xunit;
using Object = UnityEngine.Object;

namespace Tests {
	/// <summary>A battle reached as a player reaches it, and the player's hands in it.</summary>
	public abstract class CombatSession : GameSession {
		/// <summary>
		/// Mission id for every StartBattle command here; the first lane test also expects it back
		/// as the battle_id sent with startBattle.
		/// </summary>
		protected const string Battle = "sewer_ambush";

		/// <summary>
		/// Looked up again on each access, so it is null before the lane battle loads and after the
		/// game leaves it; the first test relies on that to see the battle closed.
		/// </summary>
		protected static BattleController Lanes => Object.FindObjectOfType<BattleController>();

		/// <summary>Waits until the player is asked for a card, then taps the card in the hand and the slot of the board.</summary>
		protected void PlayCard(int uid, int slotID) {
			// A card counts as asked for only once its Image takes raycasts; the card can exist
			// before that, so the wait checks both.
			RunUntil(() => HandCard(uid) != null && HandCard(uid).GetComponent<Image>().raycastTarget);
			// The card is tapped before the slot so that the slot tap places it; slotID is matched
			// against SlotID, not the slot's position in the panel.
			HandCard(uid).OnTapped();
			TapOnBoard(Lanes.PlayerPanel.GetSlot(s => s.SlotID == slotID));
		}

		/// <summary>
		/// Null when no hand card carries that combat uid, as after the card is played; cards
		/// without CardData are skipped.
		/// </summary>
		protected static CombatHandCard HandCard(int uid) {
			return Object.FindObjectsOfType<CombatHandCard>().FirstOrDefault(c => c.CardData != null && c.CardData.CombatUID == uid);
		}

		/// <summary>The host's tap on a board object (the Nth of its type).</summary>
		protected void TapOnBoard(MonoBehaviour target) {
			// The host addresses objects as "Type:N", N being the index among all live objects of
			// the same runtime type; Array.IndexOf gives -1 if the target is not among them.
			Do("tap " + target.GetType().Name + ":" + System.Array.IndexOf(Object.FindObjectsOfType(target.GetType()), target));
		}

		/// <summary>The "results" the game sent with "endBattle": the cards played, [{id, slot, turn}].</summary>
		protected JArray PlayedCards() {
			// The field is reparsed from its string form; an entry {id: 12, slot: 1, turn: 1}
			// means card 12 went to slot 1 on turn 1.
			return JArray.Parse(Sent("endBattle")["results"].ToString());
		}

		/// <summary>
		/// Like Lanes, null until the grid battle exists.
		/// </summary>
		protected static TacticsBattleController Grid => Object.FindObjectOfType<TacticsBattleController>();

		/// <summary>
		/// Like Lanes, null until the realtime battle exists.
		/// </summary>
		protected static RealtimeBattleController Field => Object.FindObjectOfType<RealtimeBattleController>();

		/// <summary>The realtime mode, as the server's player data sets it, and the mission's battle, once its data is in.</summary>
		protected void StartRealtimeBattle() {
			// The mode must be set before the battle starts for that battle to be realtime.
			Do("CombatManager.SetCombatMode Realtime");
			Do("CombatManager.StartBattle Mission " + Battle + " 1");
			// The field exists before its CombatData is filled; hand cards and entities are only
			// read after both are there.
			RunUntil(() => Field != null && Field.CombatData != null);
		}

		/// <summary>The player's turns on the grid: each unit attacks the enemy commander (else any foe in reach) when fight, else just ends its turn; a card is played where the hand is asked for one.</summary>
		protected void PlayTacticsUntilTheEnd(bool fight) {
			// Each pass returns true to stop when the grid is gone or the match is over, else acts
			// once and returns false; the pass is repeated for up to 600 seconds.
			RunUntil(() => {
				TacticsBattleController grid = Grid;
				if (grid == null || grid.IsMatchComplete) {
					return true;
				}
				// Snapshot of every square, taken anew each pass because statuses change after
				// each action.
				List<TacticsCombatFieldSlot> slots = grid.CombatField.SlotMap.Values.ToList();
				TacticsCombatFieldSlot select = slots.FirstOrDefault(s => s.ActionStatus == CombatFieldActionStatus.CanSelect);
				// A hand card is playable only while its Image takes raycasts.
				CombatHandCard card = Object.FindObjectsOfType<CombatHandCard>().FirstOrDefault(c => c.CardData != null && c.GetComponent<Image>().raycastTarget);
				// A selectable unit on the player's own turn takes priority over playing a card.
				if (select != null && grid.CurrentTurnPlayer == grid.GetPlayer(true)) {
					TapOnBoard(select);
					// Attackable squares are sorted with the commander's first (key 0, others 1),
					// so a commander in reach is always struck before any other foe.
					TacticsCombatFieldSlot target = slots.Where(s => s.ActionStatus == CombatFieldActionStatus.CanAttack)
						.OrderBy(s => s.ActiveEntity.IsCommander ? 0 : 1).FirstOrDefault();
					// First expects a FinishTurn square to exist whenever a unit is selectable.
					if (!fight || target == null) {
						target = slots.First(s => s.ActionStatus == CombatFieldActionStatus.FinishTurn);
					}
					TapOnBoard(target);
					// Selecting the unit and its target only stages the action; the commit button
					// carries it out.
					Do("ActionCommitButton.OnTap");
				} else if (card != null && slots.Any(s => s.IsValidPlayLocation(true))) {
					card.OnTapped();
					TapOnBoard(slots.First(s => s.ActionStatus == CombatFieldActionStatus.CanPlay));
				}
				// Half a second between passes lets animations and the enemy's turn move on.
				Run(0.5f);
				return false;
			}, 600f);
		}

		/// <summary>The host's drag of a card of the hand (the Nth) onto the realtime battlefield.</summary>
		protected void DropCard(int uid) {
			// If the uid is not in the hand, HandCard gives null and the index becomes -1.
			Do("drag CombatHandCard:" + System.Array.IndexOf(Object.FindObjectsOfType<CombatHandCard>(), HandCard(uid)) + " onto Battlefield Drop Zone");
		}

		/// <summary>Each second, drags the first card of the hand onto the battlefield (it stays in the hand while the mana is short), until done.</summary>
		protected void PlayRealtimeUntil(System.Func<bool> done) {
			// Waits a second before each drag, and checks done only after the drag; gives up after
			// 300 seconds.
			RunUntil(() => {
				Run(1f);
				// Takes whichever hand card FindObjectOfType returns; a card dropped without mana
				// stays and is tried again next second.
				CombatHandCard card = Object.FindObjectOfType<CombatHandCard>();
				if (card != null && card.CardData != null) {
					DropCard(card.CardData.CombatUID);
				}
				return done();
			}, 300f);
		}

		protected static int[] PlayerUnits() {
			// Combat uids of the player's live entities, in the field's list order.
			return Field.EntityList.Where(e => e.IsPlayerEntity).Select(e => e.CombatUID).ToArray();
		}

		/// <summary>A battle whose units stand on the board from the start (play_map turn 0): uid → slot.</summary>
		protected void PrePlace(params (int uid, int slot)[] units) {
			// Edits the canned reply and stores it back, so it takes effect only for a startBattle
			// sent afterwards.
			JObject reply = Server.Reply("startBattle");
			// Replaces the whole unit array of play_map; (22, 4) becomes {id: 22, slot: 4, turn:
			// 0}, turn 0 meaning on the board before the first play.
			reply["combat_data"]["play_map"]["unit"] = new JArray(units.Select(u => new JObject { ["id"] = u.uid, ["slot"] = u.slot, ["turn"] = 0 }));
			Server.SetReply("startBattle", reply);
		}

		protected static int[] Slots(IEnumerable<IFieldEntity> targets) {
			// Slots give their SlotID, any other target its CombatUID; sorting ascending makes
			// comparisons ignore the finder's order.
			return targets.Select(t => t is CombatFieldSlot slot ? slot.SlotID : t.CombatUID).OrderBy(i => i).ToArray();
		}
	}

	public class CombatTests : CombatSession {
		[Fact]
		public void APlayerWhoBlocksTheEnemysLanesWinsTheLaneBattleAndTakesTheRewards() {
			// The endBattle reply is set before boot so the win brings a RewardsPopup (50 of item
			// 1) that the test later closes.
			Server.SetReply("endBattle", JObject.Parse("{\"reward_data\": {\"delay_display\": true, \"item\": [{\"item_id\": 1, \"quantity\": 50}]}}"));
			BootToHideout();
			StartLaneBattle();
			Assert.Equal(1, CallCount("startBattle"));
			Assert.Equal(Battle, Sent("startBattle")["battle_id"].ToString());

			PlayCard(12, 1);
			CombatFieldSlot rat = null;
			// The enemy's slot must hold a live card with visual data before the tap, or the
			// tooltip has no name to show.
			RunUntil(() => (rat = Lanes.EnemyPanel.GetSlot(s => s.IsCardAlive)) != null && rat._visual != null && rat._visual.CardData != null);
			TapOnBoard(rat);
			Assert.Contains(Lanes.UnitTooltip.GetComponentsInChildren<TMPro.TMP_Text>(true), label => label.text == "Sewer Rat");
			// With card 12 in slot 1, cards 11 and 13 fill slots 2 and 0, one card per lane.
			PlayCard(11, 2);
			PlayCard(13, 0);
			RunUntil(() => CallCount("endBattle") == 1 && Object.FindObjectOfType<RewardsPopup>() != null, 120f);

			Assert.Equal(0, Lanes.EnemyPanel.Health);
			Assert.Equal("1", Sent("endBattle")["is_win"].ToString());
			// The results hold both sides' plays: the player's card 12 and the enemy's 21, both in
			// slot 1.
			Assert.Contains(PlayedCards(), e => (int)e["id"] == 12 && (int)e["slot"] == 1 && (int)e["turn"] == 1);
			Assert.Contains(PlayedCards(), e => (int)e["id"] == 21 && (int)e["slot"] == 1);
			Do("RewardsPopup.OnClose");
			// Closing the rewards leads to the world map and the lane controller is gone.
			RunUntil(() => Managers.Display.CurrentScreen == TScreen.WorldMap && Lanes == null);
		}

		[Fact]
		public void APlayerWhoStacksOneLaneLeavesTheCommanderOpenAndLoses() {
			BootToHideout();
			StartLaneBattle();
			// Cards 12 and 13 both go to slot 0 and 11 to slot 3, leaving lanes open.
			PlayCard(12, 0);
			PlayCard(11, 3);
			PlayCard(13, 0);
			RunUntil(() => CallCount("endBattle") == 1 && Object.FindObjectOfType<CombatResultsPopup>() != null, 120f);

			Assert.Equal(0, Lanes.PlayerPanel.Health);
			Assert.True(Lanes.EnemyPanel.Health > 0);
			Assert.Equal("0", Sent("endBattle")["is_win"].ToString());
			// The second play in slot 0 is recorded on turn 3.
			Assert.Contains(PlayedCards(), e => (int)e["id"] == 13 && (int)e["slot"] == 0 && (int)e["turn"] == 3);
			// The results popup lists a MainText label in the host's "show" output.
			Assert.Contains("MainText: ", Do("show"));
		}

		[Fact]
		public void TheBackKeySurrendersAfterConfirmationAndTheBattleEndsAsALoss() {
			BootToHideout();
			StartLaneBattle();
			PressBackKey();
			RunUntil(() => Object.FindObjectOfType<ConfirmPopup>() != null);
			Assert.Contains("Surrender this battle?", Do("show"));
			// The back key only asks; nothing is sent until the surrender is confirmed.
			Assert.Equal(0, CallCount("endBattle"));

			Do("ConfirmPopup.Confirm");
			RunUntil(() => CallCount("endBattle") == 1 && Object.FindObjectOfType<CombatResultsPopup>() != null);
			Assert.Equal("0", Sent("endBattle")["is_win"].ToString());
			Assert.True(Lanes.IsMatchComplete);
		}

		[Fact]
		public void TheBackKeyLeavesTheResultsOfAWonBattleOpenUntilContinueLeadsToTheMap() {
			BootToHideout();
			StartLaneBattle();
			PlayCard(12, 1);
			PlayCard(11, 2);
			PlayCard(13, 0);
			// The match is over before the back key is pressed.
			RunUntil(() => Lanes.IsMatchComplete, 120f);
			PressBackKey();
			// Confirming a surrender after a won match must leave one endBattle with is_win 1, as
			// asserted below.
			Do("ConfirmPopup.Confirm");
			RunUntil(() => Object.FindObjectOfType<CombatResultsPopup>() != null);
			// Two more back presses while the results are open leave the Continue button on
			// screen.
			PressBackKey();
			PressBackKey();
			Run(1f);
			Assert.Contains("Continue", Do("show"));
			Assert.Equal(1, CallCount("endBattle"));
			Assert.Equal("1", Sent("endBattle")["is_win"].ToString());

			Do("CombatResultsPopup.ContinueButtonPressed");
			RunUntil(() => Live<MapController>() != null && Managers.Display.CurrentScreen == TScreen.WorldMap);
		}

		[Fact]
		public void TheFirstWonBattlePlaysTheInvasionCutsceneBackAtTheHideout() {
			BootToHideout();
			StartLaneBattle();
			PlayCard(12, 1);
			PlayCard(11, 2);
			PlayCard(13, 0);
			RunUntil(() => Object.FindObjectOfType<CombatResultsPopup>() != null, 120f);
			Do("CombatResultsPopup.ContinueButtonPressed");
			RunUntil(() => Live<MapController>() != null && Managers.Display.CurrentScreen == TScreen.WorldMap);
			// Going back from the map to the hideout after the first win is what brings the
			// invasion cutscene.
			Do("MapController.OnTapBackButton");

			RunUntil(() => Live<InvasionCutsceneController>() != null);
			// The cutscene needs two continue presses before it hands over to the hideout.
			Do("InvasionCutsceneController.OnPressContinue");
			Do("InvasionCutsceneController.OnPressContinue");
			RunUntil(() => Managers.Display.CurrentScreen == TScreen.Hideout && Live<HideoutController>() != null);
			Run(1f);
			Assert.Null(Live<InvasionCutsceneController>());
			Assert.Empty(Errors);
		}

		[Fact]
		public void TheTacticsModeIsSwitchedInTheSettingsAndItsBattleIsWonByStrikingTheEnemyCommander() {
			// UnityEngine.Random is seeded before boot with 9; the losing grid test uses 4.
			Random.InitState(9);
			BootToHideout();
			Do("HideoutController.GoToMainMenu");
			Run(1f);
			Do("SettingsPopup.OnToggleTacticsCombatTapped");
			Run(1f);
			// The settings toggle both sends switchCombatMode with combat_mode 1 and switches the
			// local mode.
			Assert.Equal("1", Sent("switchCombatMode")["combat_mode"].ToString());
			Assert.Equal(CombatMode.Tactics, Managers.Combat.GetCombatMode());
			Do("CombatManager.StartBattle Mission " + Battle + " 1");
			RunUntil(() => Grid != null && Grid.CombatField.SlotMap.Count > 0);

			// The grid has 35 squares, and square (3, 1) is rubble that cannot be walked.
			Assert.Equal(35, Grid.CombatField.SlotMap.Count);
			Assert.False(Grid.CombatField.GetSlot(3, 1).Walkable);
			PlayTacticsUntilTheEnd(true);
			RunUntil(() => CallCount("endBattle") == 1);

			Assert.Equal("1", Sent("endBattle")["is_win"].ToString());
			Assert.False(Grid.GetPlayer(false).Commander.IsCardAlive);
		}

		[Fact]
		public void ATacticsPlayerWhoOnlyEndsTurnsLosesTheCommanderAndTheBattle() {
			Random.InitState(4);
			BootToHideout();
			// Sets the mode directly, without the settings popup or a switchCombatMode call.
			Do("CombatManager.SetCombatMode Tactics");
			Do("CombatManager.StartBattle Mission " + Battle + " 1");
			RunUntil(() => Grid != null && Grid.CombatField.SlotMap.Count > 0);
			// With fight false every unit only ends its turn, so the enemy's units reach the
			// player's commander.
			PlayTacticsUntilTheEnd(false);
			RunUntil(() => CallCount("endBattle") == 1 && Object.FindObjectOfType<CombatResultsPopup>() != null);

			Assert.Equal("0", Sent("endBattle")["is_win"].ToString());
			Assert.False(Grid.GetPlayer(true).Commander.IsCardAlive);
			Assert.True(Grid.GetPlayer(false).Commander.IsCardAlive);
			Assert.Empty(Errors);
		}

		[Fact]
		public void ARealtimeBattleIsFoughtByTheUnitsTheCardsDropUntilARiftStoneFalls() {
			BootToHideout();
			StartRealtimeBattle();
			// The enemy starts with two entities on the field.
			Assert.Equal(2, Field.EntityList.Count(e => !e.IsPlayerEntity));

			DropCard(11);
			// Dropped right after card 11, card 12 stays in the hand, so only 11 becomes a unit.
			DropCard(12);
			Assert.Equal(new[] { 11 }, PlayerUnits());
			Assert.NotNull(HandCard(12));
			Run(1f);
			DropCard(12);
			// After ten more seconds the mana allows card 13, which leaves the hand once dropped.
			Run(10f);
			DropCard(13);
			Assert.Contains(13, PlayerUnits());
			Assert.Null(HandCard(13));
			// The surrender confirm opened here is left waiting while play goes on; confirming it
			// after the win sends no second endBattle and keeps is_win at 1.
			PressBackKey();
			PlayRealtimeUntil(() => CallCount("endBattle") == 1);
			Do("ConfirmPopup.Confirm");
			Run(2f);

			Assert.Equal(1, CallCount("endBattle"));
			Assert.Equal("1", Sent("endBattle")["is_win"].ToString());
			Assert.False(Field.EnemyPanel.Riftstone.IsAlive);
		}

		[Fact]
		public void TheRealtimeEnemyPlaysItsFallenUnitsAgainAsItsManaAllows() {
			BootToHideout();
			StartRealtimeBattle();
			// Snapshot of the enemy's first units; Unity's == reports a destroyed entity as null,
			// so the wait below ends when all have fallen.
			RealtimeBattleEntity[] first = Field.EntityList.Where(e => !e.IsPlayerEntity).ToArray();
			PlayRealtimeUntil(() => first.All(e => e == null));
			// Within 20 seconds the enemy has two units again, and the battle has not ended.
			RunUntil(() => Field.EntityList.Count(e => !e.IsPlayerEntity) == 2, 20f);
			Assert.Equal(0, CallCount("endBattle"));
		}

		[Fact]
		public void ARealtimeSurrenderIsSentOnceAndShowsOneResult() {
			BootToHideout();
			StartRealtimeBattle();
			// The back key is pressed only after the VS popup has gone.
			RunUntil(() => Live<VSPopup>() == null);
			PressBackKey();
			Do("ConfirmPopup.Confirm");
			RunUntil(() => Live<CombatResultsPopup>() != null);
			// Two more seconds give time for a second endBattle or a second results popup to show
			// up, which the asserts rule out.
			Run(2f);

			Assert.Equal(1, CallCount("endBattle"));
			Assert.Equal("0", Sent("endBattle")["is_win"].ToString());
			Assert.Single(Object.FindObjectsOfType<CombatResultsPopup>());
		}
	}

	public class CombatRuleTests : CombatSession {
		[Fact]
		public void TargetsAreFoundByTeamLaneAndRow() {
			// Player unit 11 faces enemy 21 in slot 1, and enemy 22 stands in slot 4, behind in
			// the same lane; all are placed before boot.
			PrePlace((11, 1), (21, 1), (22, 4));
			BootToHideout();
			BattleController battle = StartLaneBattle();
			CombatFieldSlot actor = battle.PlayerPanel.GetSlot(s => s.SlotID == 1);

			// The standard attack finds only the foe straight ahead, in slot 1.
			Assert.Equal(new[] { 1 }, Slots(CombatUtils.FindTargetsFor(actor, CombatTargeting.StandardAttack)));
			Assert.Equal(new[] { 4 }, Slots(CombatUtils.FindTargetsFor(actor, new CombatTargeting(CombatTargetTeam.enemy, CombatTargetLane.all, CombatTargetRow.back))));
			Assert.Equal(new[] { 1 }, Slots(CombatUtils.FindTargetsFor(actor, new CombatTargeting(CombatTargetTeam.enemy, CombatTargetLane.all, CombatTargetRow.front))));
			Assert.Equal(new[] { 4 }, Slots(CombatUtils.FindTargetsFor(actor, new CombatTargeting(CombatTargetTeam.enemy, CombatTargetLane.self, CombatTargetRow.behind))));
			// No enemy stands in another lane, so lane "other" finds nothing.
			Assert.Empty(CombatUtils.FindTargetsFor(actor, new CombatTargeting(CombatTargetTeam.enemy, CombatTargetLane.other, CombatTargetRow.all)));
			// The actor is the only ally in its lane, so other rows hold no allies.
			Assert.Empty(CombatUtils.FindTargetsFor(actor, new CombatTargeting(CombatTargetTeam.ally, CombatTargetLane.self, CombatTargetRow.other)));
			// Manual targets: the frontmost unit of each enemy lane, and the commander while a lane is open.
			Assert.Equal(new[] { -2, 1 }, Slots(CombatUtils.FindManualTargetsFor(actor)));
		}

		[Fact]
		public void WithManualTargetingThePlayersUnitStrikesTheTargetThePlayerTaps() {
			BootToHideout();
			Do("HideoutController.GoToMainMenu");
			Run(1f);
			Do("SettingsPopup.OnToggleTargetingTapped");
			// The toggle stores manual_targeting as 1 in PlayerPrefs, which the battle started
			// next reads.
			Assert.Equal(1, PlayerPrefs.GetInt("manual_targeting"));
			Do("CombatManager.StartBattle Mission sewer_ambush 1");
			RunUntil(() => Lanes != null && Lanes.GetTurn() >= 1);
			BattleController battle = Lanes;

			PlayCard(12, 1);
			CombatFieldSlot rat = null;
			RunUntil(() => (rat = battle.EnemyPanel.GetSlot(s => s.IsCardAlive)) != null && rat.IsTargetable);
			// Two more seconds with no tap: the enemy commander still has its full 80 health, so
			// nothing is struck on its own.
			Run(2f);
			Assert.Equal(80, battle.EnemyPanel.Health);
			battle.EnemyPanel.OnTappedAsTarget();
			RunUntil(() => battle.EnemyPanel.Health < 80);

			// The tapped commander takes the blow, 80 − 12 = 68, while the rat keeps 30 health and
			// is no longer targetable.
			Assert.Equal(80 - 12, battle.EnemyPanel.Health);
			Assert.False(rat.IsTargetable);
			Assert.Equal(30, rat.GetHealth());
		}

		[Fact]
		public void OnTheGridUnitsMoveAroundFoesAndRubbleStrikeOnlyFoesInReachAndCardsArePlayedBesideTheirSide() {
			BootToHideout();
			Do("CombatManager.SetCombatMode Tactics");
			Do("CombatManager.StartBattle Mission " + Battle + " 1");
			RunUntil(() => Grid != null && Grid.GetPlayer(true).Commander != null);
			TacticsCombatField field = Grid.CombatField;
			TacticsCombatEntity nova = Grid.GetPlayer(true).Commander;
			TacticsCombatFieldSlot king = Grid.GetPlayer(false).Commander.FieldSlot;
			// The player's commander starts at column 1, row 2, and the enemy's at column 5, row
			// 2.
			Assert.Equal((1, 2), (nova.FieldSlot.Column, nova.FieldSlot.Row));
			Assert.Equal((5, 2), (king.Column, king.Row));

			// A card goes on an empty walkable square next to one of its side's units.
			Assert.True(field.GetSlot(2, 2).IsValidPlayLocation(true));
			// (0, 1) touches (1, 2) only by a corner, and still counts as beside the commander.
			Assert.True(field.GetSlot(0, 1).IsValidPlayLocation(true));
			// (3, 2) is two squares away, (1, 2) holds the commander, and the enemy has no unit
			// beside (2, 2).
			Assert.False(field.GetSlot(3, 2).IsValidPlayLocation(true));
			Assert.False(field.GetSlot(1, 2).IsValidPlayLocation(true));
			Assert.False(field.GetSlot(2, 2).IsValidPlayLocation(false));

			// Two steps of movement, not through rubble; the foe is out of reach even after a move.
			nova.UpdateValidMoveTiles();
			// (3, 2) and (1, 0) are two steps away; (0, 0) takes three, and (3, 1) is rubble.
			Assert.True(nova.IsValidMoveTile(field.GetSlot(3, 2)));
			Assert.True(nova.IsValidMoveTile(field.GetSlot(1, 0)));
			Assert.False(nova.IsValidMoveTile(field.GetSlot(0, 0)));
			Assert.False(nova.IsValidMoveTile(field.GetSlot(3, 1)));
			// The enemy commander is four columns away, out of reach with or without a move.
			Assert.False(nova.CanAttack(king));
			Assert.False(nova.CanMoveAndAttack(king, out _));

			// An ally can be passed but not struck; a foe blocks the way, and its armor keyword blunts the blow.
			Grid.PlayCard(Grid.GetPlayer(true), Grid.GetCardFromCombatUID(11), 2, 2);
			Grid.PlayCard(Grid.GetPlayer(false), Grid.GetCardFromCombatUID(22), 2, 3);
			nova.UpdateValidMoveTiles();
			Assert.False(nova.CanAttack(field.GetSlot(2, 2)));
			Assert.False(nova.IsValidMoveTile(field.GetSlot(2, 2)));
			// (3, 2) is still reached in two steps, through the ally on (2, 2).
			Assert.True(nova.IsValidMoveTile(field.GetSlot(3, 2)));
			Assert.False(nova.IsValidMoveTile(field.GetSlot(2, 3)));
			Assert.True(nova.CanAttack(field.GetSlot(2, 3)));
			// The armored unit takes 14 − 2 = 12 from the commander, the unarmored enemy commander
			// the full 14.
			Assert.Equal(14 - 2, field.GetSlot(2, 3).ActiveEntity.GetAttackDamageFromEntity(nova));
			Assert.Equal(14, Grid.GetPlayer(false).Commander.GetAttackDamageFromEntity(nova));

			// Every square within reach counts, however the search first came to it.
			Grid.PlayCard(Grid.GetPlayer(false), Grid.GetCardFromCombatUID(21), 4, 2);
			// The rat is placed at (4, 2) and its reach is checked from there.
			TacticsCombatEntity rat = field.GetSlot(4, 2).ActiveEntity;
			rat.UpdateValidMoveTiles();
			Assert.True(rat.IsValidMoveTile(field.GetSlot(4, 4)));
		}

		[Fact]
		public void StatusesSumWhileTheyLastAndTheStrongestOverridesTheWeaker() {
			int turn = 1;
			SkillInstanceTracker tracker = new GameObject("Unit").AddComponent<SkillInstanceTracker>();
			// The turn function reads the local turn, so assigning it advances the tracker's turn.
			tracker.SetTurnFunc(() => turn);
			CombatStatusDefinition rage = Definition("{\"id\":\"rage\",\"duration\":1,\"attribute\":\"Attack\"}");
			CombatStatusDefinition guard = Definition("{\"id\":\"guard\",\"duration\":-1,\"attribute\":\"Protect\",\"override_smaller\":true,\"removal_trigger\":\"on_play\"}");

			tracker.AddStatus(new CombatActionEffect { StatusDefinition = rage, X = 2 });
			tracker.AddStatus(new CombatActionEffect { StatusDefinition = rage, X = 3 });
			// Two rage statuses last side by side and sum: 2 + 3 = 5.
			Assert.Equal(5, tracker.GetModifierValues(CombatAttribute.Attack));
			turn = 2;
			// Added on turn 1 with duration 1, rage still counts on turn 2 and is gone on turn 3.
			Assert.Equal(5, tracker.GetModifierValues(CombatAttribute.Attack));
			turn = 3;
			Assert.Equal(0, tracker.GetModifierValues(CombatAttribute.Attack));

			tracker.AddStatus(new CombatActionEffect { StatusDefinition = guard, X = 4 });
			tracker.AddStatus(new CombatActionEffect { StatusDefinition = guard, X = 1 });
			// guard overrides smaller values: 1 does not lower 4, and 6 replaces it rather than
			// adding up to 10.
			Assert.Equal(4, tracker.GetModifierValues(CombatAttribute.Protect));
			tracker.AddStatus(new CombatActionEffect { StatusDefinition = guard, X = 6 });
			Assert.Equal(6, tracker.GetModifierValues(CombatAttribute.Protect));
			turn = 40;
			// Duration -1 keeps guard at turn 40; only its on_play removal trigger clears it.
			Assert.Equal(6, tracker.GetModifierValues(CombatAttribute.Protect));
			tracker.TriggerStatuses(CardSkillTrigger.OnPlay);
			Assert.Equal(0, tracker.GetModifierValues(CombatAttribute.Protect));
		}

		static CombatStatusDefinition Definition(string json) {
			// Definitions are built straight from JSON, without the game's data tables.
			return new CombatStatusDefinition(new JSONObject(json));
		}

		[Fact]
		public void TheSeedFixesTheDrawOrderAndThePlaysItAdds() {
			BootToHideout();
			// Both parses read the same combat_data text, so the seed in it is the same.
			string battle = Server.Reply("startBattle")["combat_data"].ToString();
			ServiceCombatData first = new ServiceCombatData(new JSONObject(battle));
			ServiceCombatData again = new ServiceCombatData(new JSONObject(battle));

			// Same seed, same draw order.
			Assert.Equal(first.PlayerCombatUIDs, again.PlayerCombatUIDs);
			Assert.Equal(new[] { 11, 12, 13 }, first.PlayerCombatUIDs.OrderBy(u => u));
			// The enemy's play map keeps its own plays first; the player's cards get seeded slots on the five rows, turn after turn.
			Assert.Equal(new[] { 21, 22 }, first.EnemyCombatUIDs);
			// Uids below 20 keep the player's cards 11 to 13 and leave out the enemy's 21 and 22.
			List<ServiceCombatPlayMapData> added = first.PlayMap.Where(p => p.UID < 20).OrderBy(p => p.Turn).ToList();
			Assert.Equal(first.PlayerCombatUIDs, added.Select(p => p.UID));
			// The player's cards are added one per turn, on turns 1, 2 and 3, in draw order.
			Assert.Equal(new[] { 1, 2, 3 }, added.Select(p => p.Turn));
			Assert.Equal(added.Select(p => p.Slot), again.PlayMap.Where(p => p.UID < 20).OrderBy(p => p.Turn).Select(p => p.Slot));
			// Each added slot lies in 0 to NUM_TACTICS_ROWS − 1.
			Assert.All(added, p => Assert.InRange(p.Slot, 0, ServiceCombatData.NUM_TACTICS_ROWS - 1));

			ZaldatraServerRandom random = new ZaldatraServerRandom(7);
			// 300 rolls of GetRandomInt(3) with seed 7 give each of 0, 1 and 2 and no other value.
			int[] rolls = Enumerable.Range(0, 300).Select(i => random.GetRandomInt(3)).ToArray();
			Assert.Equal(new[] { 0, 1, 2 }, rolls.Distinct().OrderBy(r => r));
		}
	}
}
