/*
 * Builds the battle scenes and the battle assets they use, as builder callbacks handed to
 * EngineLoop. DeclareCombat registers two scene builders plus the unit art, background and terrain
 * assets. The builders run the scene objects' parts through BuildHand, BuildPanel, HealthBar and
 * the template helpers, then link them by setting fields with EngineLoop.SetField. The combat
 * scene picks the lane board or the tactics grid from the live combat manager's mode. The enemy
 * side always gets Missing<CombatHand>(), a destroyed component that compares equal to null.
 */
using System;
using System.Collections.Generic;
using UnityEngine;
using UnityEngine.UI;

namespace Host {
	/// <summary>The battle scenes, their templates and the units' art.</summary>
	public static partial class GameHost {
		static partial void DeclareCombat() {
			EngineLoop.DeclareScene("CombatScene", BuildCombatScene);
			EngineLoop.DeclareScene("RealtimeCombatScene", BuildRealtimeScene);
			// Each unit name under "Units" gets its own character art, whose blank model is named
			// "Unit Model " plus that name.
			EngineLoop.DeclareAssetFolder("Units", name => CharacterArt(name, "Unit Model " + name, typeof(Animator), typeof(CharacterAnimatorEvent)));
			EngineLoop.DeclarePrefab("CombatBG/sewer_level", typeof(MeshRenderer));
			// The tactics field's TileTypes loads both terrain paths, so these declarations must
			// come before that scene is built. Street is walkable and Rubble is not.
			EngineLoop.DeclareAsset("Terrain/Street", () => TerrainType("Street", true));
			EngineLoop.DeclareAsset("Terrain/Rubble", () => TerrainType("Rubble", false));
		}

		/// <summary>"CombatScene" holds the board of the player's combat mode: the lane board (affinity) or the grid (tactics).</summary>
		static void BuildCombatScene() {
			Root("EventSystem", typeof(UnityEngine.EventSystems.EventSystem));
			// The lane board is also built when no combat manager exists, not only in the other
			// modes.
			if (Managers.Combat != null && Managers.Combat.GetCombatMode() == CombatMode.Tactics) {
				BuildTacticsBoard();
			} else {
				BuildLaneBoard();
			}
		}

		/// <summary>The lane battle's board: the controller, both sides' panels with six slots each, the player's hand.</summary>
		static void BuildLaneBoard() {
			GameObject battle = Root("Battle", typeof(Canvas), typeof(BattleController));
			BattleController controller = battle.GetComponent<BattleController>();
			EngineLoop.SetField(controller, "combatCamera", Child(battle, "Combat Camera", typeof(Camera)).GetComponent<Camera>());
			// AnimationCurve.Constant(0, 4, 12) holds the value 12 over times 0 to 4, so the
			// camera height stays at 12 and its depth at 0.
			EngineLoop.SetField(controller, "CameraPositionY", AnimationCurve.Constant(0f, 4f, 12f));
			EngineLoop.SetField(controller, "CameraPositionZ", AnimationCurve.Constant(0f, 4f, 0f));
			EngineLoop.SetField(controller, "effectTextTemplate", Template("Floating Combat Text", typeof(RectTransform), typeof(FloatingCombatText)));

			CombatHand hand = BuildHand(battle);

			// The side sign places each panel's rows; the player side (-1) sits nearer the camera
			// than the enemy side (+1), as BuildPanel traces.
			controller.PlayerPanel = BuildPanel(battle, controller, "Player Panel", hand, -1f);
			controller.EnemyPanel = BuildPanel(battle, controller, "Enemy Panel", Missing<CombatHand>(), 1f);

			GameObject hud = Child(battle, "Turn Order", typeof(RectTransform), typeof(CombatTurnOrderHUD));
			// The turn-order HUD starts hidden.
			hud.SetActive(false);
			DataList turnOrder = Child(hud, "List", typeof(RectTransform), typeof(DataList)).GetComponent<DataList>();
			ElementTemplate(turnOrder, typeof(CombatTurnOrderElement));
			EngineLoop.SetField(hud.GetComponent<CombatTurnOrderHUD>(), "TurnOrderList", turnOrder);
			EngineLoop.SetField(controller, "TurnOrderHUD", hud.GetComponent<CombatTurnOrderHUD>());
		}

		/// <summary>The player's hand of cards, copied from a card template of the scene (a dragged card moves over the battle's canvas).</summary>
		static CombatHand BuildHand(GameObject battle) {
			CombatHand hand = Child(battle, "Hand", typeof(RectTransform), typeof(CombatHand), typeof(Animator)).GetComponent<CombatHand>();
			EngineLoop.SetField(hand, "HandAnimator", hand.GetComponent<Animator>());
			// The card template is a scene object, kept inactive and passed to the hand as
			// HandCardTemplate. Its CardPrefab is the hero card declared at CardPrefab.
			GameObject card = Child(battle, "Hand Card", typeof(RectTransform), typeof(Image), typeof(CanvasGroup), typeof(LayoutElement), typeof(CombatHandCard));
			card.SetActive(false);
			EngineLoop.SetField(card.GetComponent<CombatHandCard>(), "CardPrefab", Resources.Load<CardUI>(CardPrefab));
			// Dragging moves a hand card under the battle's own transform.
			EngineLoop.SetField(card.GetComponent<CombatHandCard>(), "DragParent", battle.transform);
			EngineLoop.SetField(hand, "HandCardTemplate", card.GetComponent<CombatHandCard>());
			return hand;
		}

		/// <summary>The tactics grid: the controller, both players, the field built from the battle's map and the terrain tiles.</summary>
		static void BuildTacticsBoard() {
			GameObject battle = Root("Tactics Battle", typeof(Canvas), typeof(TacticsBattleController), typeof(CombatVisualUtils));
			TacticsBattleController controller = battle.GetComponent<TacticsBattleController>();
			Camera camera = Child(battle, "Combat Camera", typeof(Camera)).GetComponent<Camera>();
			GameObject text = Child(battle, "Effect Text", typeof(RectTransform), typeof(FloatingCombatText));
			text.SetActive(false);
			CombatVisualUtils visuals = battle.GetComponent<CombatVisualUtils>();
			// In tactics, the camera and effect text template go on CombatVisualUtils, not on the
			// controller as on the lane board.
			EngineLoop.SetField(visuals, "combatCamera", camera);
			EngineLoop.SetField(visuals, "effectTextTemplate", text);

			CombatHand hand = BuildHand(battle);
			EngineLoop.SetField(controller, "ActivePlayer", TacticsPlayer(battle, controller, "Player", hand));
			EngineLoop.SetField(controller, "EnemyPlayer", TacticsPlayer(battle, controller, "Enemy", Missing<CombatHand>()));

			TacticsCombatField field = Child(battle, "Field", typeof(TacticsCombatField)).GetComponent<TacticsCombatField>();
			EngineLoop.SetField(field, "_controller", controller);
			EngineLoop.SetField(field, "SlotTemplate", TacticsSlotTemplate());
			EngineLoop.SetField(field, "EntityTemplate", TacticsEntityTemplate());
			// Vector2.one sets the tile offset to 1 on both axes.
			EngineLoop.SetField(field, "TileOffset", Vector2.one);
			EngineLoop.SetField(field, "TileTypes", new[] { Resources.Load<TerrainTileType>("Terrain/Street"), Resources.Load<TerrainTileType>("Terrain/Rubble") });
			controller.CombatField = field;

			ActionCommitButton commit = Child(battle, "Commit Button", typeof(RectTransform), typeof(ActionCommitButton)).GetComponent<ActionCommitButton>();
			EngineLoop.SetField(commit, "Camera", camera);
			EngineLoop.SetField(commit, "Canvas", battle.GetComponent<Canvas>());
			// The commit button is wired to the shared camera and canvas, then hidden.
			commit.gameObject.SetActive(false);
			controller.ActionCommitButton = commit;
		}

		/// <summary>The realtime battlefield: both players with their rift stones and mana, the spawn groups ("Player" and the enemy's "1"), the unit template.</summary>
		static void BuildRealtimeScene() {
			Root("EventSystem", typeof(UnityEngine.EventSystems.EventSystem));
			GameObject battle = Root("Realtime Battle", typeof(Canvas), typeof(RealtimeBattleController));
			RealtimeBattleController controller = battle.GetComponent<RealtimeBattleController>();
			GameObject text = Child(battle, "Effect Text", typeof(RectTransform), typeof(FloatingCombatText));
			text.SetActive(false);
			EngineLoop.SetField(controller, "effectTextTemplate", text);
			// The unit template is a declared prefab. Its card model, health bar and empty Visual
			// are added inside the prefab's factory.
			EngineLoop.SetField(controller, "EntityTemplate", CombatPrefab("Realtime Unit", go => {
				RealtimeBattleEntity unit = go.GetComponent<RealtimeBattleEntity>();
				EngineLoop.SetField(unit, "CardPrefab", UnitTemplate());
				EngineLoop.SetField(unit, "HealthBarPrefab", HealthBar(go));
				unit.Visual = Missing<CardSprite>();
			}, typeof(RealtimeBattleEntity)).GetComponent<RealtimeBattleEntity>());

			CombatHand hand = BuildHand(battle);
			// The z values put the player's rift stone at -50 and the enemy's at 250, just behind
			// their spawn groups at 0 and 200.
			controller.PlayerPanel = RealtimePlayer(battle, controller, "Player", hand, -50f);
			controller.EnemyPanel = RealtimePlayer(battle, controller, "Enemy", Missing<CombatHand>(), 250f);
			Child(battle, "Battlefield Drop Zone", typeof(RectTransform), typeof(DraggableDropzone));
			SpawnGroup(battle, "Player", 0f);
			// The enemy's spawn group has the ID "1", not a side name.
			SpawnGroup(battle, "1", 200f);
		}

		/// <summary>
		/// Creates one side's player as a child of the battle, linked to the controller, its hand
		/// (empty for the enemy) and a Mana child. The rift stone is a sibling at depth z, not a
		/// child of the player.
		/// </summary>
		static RealtimePlayerController RealtimePlayer(GameObject battle, RealtimeBattleController controller, string name, CombatHand hand, float z) {
			RealtimePlayerController player = Child(battle, name, typeof(RealtimePlayerController)).GetComponent<RealtimePlayerController>();
			EngineLoop.SetField(player, "_controller", controller);
			EngineLoop.SetField(player, "_hand", hand);
			EngineLoop.SetField(player, "manaBar", Child(player.gameObject, "Mana", typeof(RectTransform), typeof(ManaBar)).GetComponent<ManaBar>());
			GameObject stone = Child(battle, name + " Rift Stone", typeof(RiftStone));
			stone.transform.position = new Vector3(0f, 0f, z);
			EngineLoop.SetField(player, "riftstone", stone.GetComponent<RiftStone>());
			return player;
		}

		static void SpawnGroup(GameObject battle, string id, float z) {
			GameObject group = Child(battle, "Spawn " + id, typeof(EntitySpawnGroup));
			group.transform.position = new Vector3(0f, 0f, z);
			group.GetComponent<EntitySpawnGroup>().SpawnID = id;
		}

		/// <summary>
		/// Creates a grid side as a battle child, linked to the controller and the given hand.
		/// </summary>
		static TacticsCombatPlayer TacticsPlayer(GameObject battle, TacticsBattleController controller, string name, CombatHand hand) {
			TacticsCombatPlayer player = Child(battle, name, typeof(TacticsCombatPlayer)).GetComponent<TacticsCombatPlayer>();
			EngineLoop.SetField(player, "_controller", controller);
			EngineLoop.SetField(player, "_hand", hand);
			return player;
		}

		static TacticsCombatFieldSlot TacticsSlotTemplate() {
			TacticsCombatFieldSlot slot = Template("Tactics Slot", typeof(TacticsCombatFieldSlot)).GetComponent<TacticsCombatFieldSlot>();
			// The array gets one sprite for each value Enum.GetValues returns for
			// CombatFieldActionStatus. Each sprite is a 1×1 rectangle with no texture.
			var highlights = new Sprite[Enum.GetValues(typeof(CombatFieldActionStatus)).Length];
			for (int i = 0; i < highlights.Length; i++) {
				highlights[i] = Sprite.Create(null, new Rect(0, 0, 1, 1), Vector2.zero);
			}
			EngineLoop.SetField(slot, "HighlightSprites", highlights);
			return slot;
		}

		/// <summary>A unit on the grid: its model and its health bar (a child the entity copies).</summary>
		static TacticsCombatEntity TacticsEntityTemplate() {
			return CombatPrefab("Tactics Unit", go => {
				TacticsCombatEntity entity = go.GetComponent<TacticsCombatEntity>();
				EngineLoop.SetField(entity, "CardPrefab", UnitTemplate());
				EngineLoop.SetField(entity, "HealthBarPrefab", HealthBar(go));
				EngineLoop.SetField(entity, "FollowerPrefab", Template("Follower", typeof(WorldToCanvasFollower)).GetComponent<WorldToCanvasFollower>());
			}, typeof(TacticsCombatEntity)).GetComponent<TacticsCombatEntity>();
		}

		/// <summary>A prefab with the given components and the parts fill adds (then blank-filled, as prefab data would be).</summary>
		static GameObject CombatPrefab(string name, Action<GameObject> fill, params Type[] components) {
			// Every combat prefab lives under "Host/Combat/". fill runs inside the factory, so the
			// parts it adds belong to the declared object, which Resources.Load then returns.
			string path = "Host/Combat/" + name;
			EngineLoop.DeclareAsset(path, () => {
				GameObject go = Root(name, components);
				fill(go);
				return go;
			});
			return Resources.Load<GameObject>(path);
		}

		/// <summary>A terrain type of the grid: one blank tile model (missing art).</summary>
		static TerrainTileType TerrainType(string name, bool walkable) {
			TerrainTileType type = ScriptableObject.CreateInstance<TerrainTileType>();
			type.name = name;
			// The tile list holds a single blank model named "Tile " plus the terrain name.
			type.Tiles = new[] { Template("Tile " + name, typeof(MeshRenderer)) };
			type.Walkable = walkable;
			return type;
		}

		/// <summary>One side: its commander, and six slot places in two rows of three lanes (the front row faces the other side, in front of the camera).</summary>
		static CombatPanel BuildPanel(GameObject battle, BattleController controller, string name, CombatHand hand, float side) {
			GameObject go = Child(battle, name, typeof(CombatPanel));
			CombatPanel panel = go.GetComponent<CombatPanel>();
			EngineLoop.SetField(panel, "_controller", controller);
			EngineLoop.SetField(panel, "_hand", hand);
			// The commander's ChampionVisual child is linked into its field first and deactivated
			// on the next steps, so the field holds an inactive object.
			GameObject commander = Child(go, "Commander", typeof(BattleCommander));
			EngineLoop.SetField(commander.GetComponent<BattleCommander>(), "ChampionVisual", Child(commander, "Champion", typeof(ChampionVisual)).GetComponent<ChampionVisual>());
			commander.transform.Find("Champion").gameObject.SetActive(false);
			EngineLoop.SetField(panel, "Commander", commander.GetComponent<BattleCommander>());
			var slots = new List<Transform>();
			for (int i = 0; i < 6; i++) {
				Transform place = Child(go, "Slot " + i).transform;
				// x = (i % 3 - 1) * 3 gives lanes -3, 0 and 3. Integer i / 3 is 0 for slots 0–2
				// and 1 for slots 3–5, so z = 16 + side * 2 or 16 + side * 5. For example, slot 4
				// on the player side (-1) gets x 0 and z 11. The first row sits at 14 for the
				// player and 18 for the enemy, facing each other across 16.
				place.position = new Vector3((i % 3 - 1) * 3f, 0f, 16f + side * (2f + i / 3 * 3f));
				slots.Add(place);
			}
			EngineLoop.SetField(panel, "Slots", slots);

			// The slots' template is an object of the scene (it points at the scene's hand), kept off the board.
			GameObject slotTemplate = Child(go, "Slot Template", typeof(CombatFieldSlot));
			CombatFieldSlot slot = slotTemplate.GetComponent<CombatFieldSlot>();
			// Each placed unit starts from the shared unit template, whose own HealthBar is left
			// empty. The slot carries a separate health bar template.
			EngineLoop.SetField(slot, "CardPrefab", UnitTemplate());
			EngineLoop.SetField(slot, "hand", hand);
			EngineLoop.SetField(slot, "HealthBarPrefab", HealthBar(slotTemplate));
			EngineLoop.SetField(panel, "SlotTemplate", slot);

			DataList skills = Child(go, "Activated Skills", typeof(DataList)).GetComponent<DataList>();
			// The activated skills list shows a CombatSkillDisplay element for each entry.
			ElementTemplate(skills, typeof(CombatSkillDisplay));
			panel.ActivatedSkills = skills;
			return panel;
		}

		/// <summary>A unit's health bar (copied for each unit): its affinity and status icon lists.</summary>
		static Transform HealthBar(GameObject parent) {
			// The bar is made a child of the given parent, so a prefab or slot template carries it
			// along when copied. The transform is returned for the owner's HealthBarPrefab field.
			CombatHealthBar bar = Child(parent, "Health Bar", typeof(CombatHealthBar)).GetComponent<CombatHealthBar>();
			// The affinity row is built the same way as on a hero card, with the AffinityList's
			// "list" field given an AffinityElement template.
			List(Part<AffinityList>(bar, "Affinities"), "list", typeof(AffinityElement));
			List(bar, "StatusList", typeof(StatusElement));
			return bar.transform;
		}

		/// <summary>A unit on the board: its model, and no health bar until it is played.</summary>
		static CardSprite UnitTemplate() {
			CardSprite unit = Template("Combat Unit", typeof(CardSprite)).GetComponent<CardSprite>();
			// Missing<CombatHealthBar>() is destroyed and compares equal to null. The field reads
			// as empty while still holding a component of the right type.
			unit.HealthBar = Missing<CombatHealthBar>();
			return unit;
		}
	}
}
