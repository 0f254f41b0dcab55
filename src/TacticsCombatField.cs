/*
 * Builds the combat grid of slots from map data and keeps two lookup tables: slots by a
 * "column,row" key and entities by combat UID. It also decides which action highlight each slot
 * shows. Setup must run before any lookup, since GetSlot, the play checks and the highlight passes
 * all walk SlotMap. Highlights come from UpdateCombatFieldActions during a player's action phase
 * and from the card-play start and end messages. Between those two messages a flag blocks the
 * action pass so the valid play spots stay visible.
 */
using System.Collections;
using System.Collections.Generic;
using UnityEngine;

public class TacticsCombatField : MonoBehaviour
{
	[SerializeField]
	private TacticsBattleController _controller;
	public TacticsBattleController Controller { get { return _controller; } }

	public AbstractCombatAI AI { get; protected set; }

	[SerializeField]
	private TacticsCombatFieldSlot SlotTemplate;

	[SerializeField]
	private TacticsCombatEntity EntityTemplate;

	[SerializeField]
	private CardVisual CardPrefab;

	/// <summary>
	/// Keys are built as column + "," + row, for example "3,1". GetSlot and the slot's own SlotKey
	/// build the same format, so all three must change together.
	/// </summary>
	public Dictionary<string, TacticsCombatFieldSlot> SlotMap = new Dictionary<string, TacticsCombatFieldSlot>();

	public Dictionary<int, TacticsCombatEntity> CombatEntityMap = new Dictionary<int, TacticsCombatEntity>();

	[SerializeField]
	private Transform TileStart;

	[SerializeField]
	private Vector2 TileOffset;

	[SerializeField]
	private TerrainTileType[] TileTypes;

	// NEW STATE STUFF
	private bool cardBeingPlayed;

	private void Awake()
	{

	}

	private void Start()
	{

	}

	private void OnEnable()
	{
		Messenger<int>.AddListener("COMBAT_CARD_PLAY_CARD_STARTED", OnPlayCardStarted);
		Messenger<int>.AddListener("COMBAT_CARD_PLAY_CARD_ENDED", OnPlayCardEnded);
	}

	private void OnDisable()
	{
		Messenger<int>.RemoveListener("COMBAT_CARD_PLAY_CARD_STARTED", OnPlayCardStarted);
		Messenger<int>.RemoveListener("COMBAT_CARD_PLAY_CARD_ENDED", OnPlayCardEnded);
	}

	/// <summary>
	/// With no map data, a full 7 by 5 grid is made with no terrain tiles. Otherwise MapData holds
	/// one character per tile, with rows separated by the two characters backslash and n. The
	/// column count is the position of the first separator, and the row count is the stripped
	/// length divided by it. Example: "012", separator, "345" gives 3 columns and a stripped
	/// "012345" of length 6, so 2 rows.
	/// </summary>
	public void Setup(ServiceCombatData combatData)
	{
		int numColumns;
		int numRows;
		string mapData = null;
		if (combatData.MapData == null)
		{
			numColumns = 7;
			numRows = 5;
		}
		else
		{
			mapData = combatData.MapData.Replace("\\n", string.Empty);
			numColumns = combatData.MapData.IndexOf("\\n");
			numRows = mapData.Length / numColumns; // \\n are replaced with empty string
		}

		for (int column = 0; column < numColumns; column++)
		{
			for (int row = 0; row < numRows; row++)
			{
				string tile = GetTileCharacter(mapData, numColumns, numRows, column, row);
				// A "-" marks a hole where no slot is created. GetSlot then returns null there,
				// and neighbour checks treat the cell as holding no entity.
				if (!string.IsNullOrEmpty(mapData) && tile == "-")
				{
					continue;
				}

				TacticsCombatFieldSlot slot = Instantiate(SlotTemplate, transform);
				slot.transform.localPosition = new Vector3(
						TileStart.localPosition.x + column * TileOffset.x,
						0f,
						TileStart.localPosition.z + row * TileOffset.y);
				string slotKey = string.Empty + column + "," + row;
				SlotMap[slotKey] = slot;
				slot.gameObject.name = string.Format("Combat Slot [{0}]", slotKey);
				slot.Setup(Controller, column, row);
				slot.gameObject.SetActive(true);

				if (mapData != null)
				{
					CreateTile(tile, slot);
				}
			}
		}
	}

	/// <summary>
	/// Reads the row-major index row * numColumns + column; for example, column 2, row 1 with 3
	/// columns reads index 5. Returns an empty string when there is no map data.
	/// </summary>
	private string GetTileCharacter(string mapData, int numColumns, int numRows, int column, int row)
	{
		if (mapData == null)
		{
			return string.Empty;
		}
		int index = row * numColumns + column;
		return string.Empty + mapData[index];
	}

	/// <summary>
	/// The tile character is parsed as a number and used as an index into TileTypes, so it must be
	/// a digit below the array length. The chosen type also decides whether the slot is walkable.
	/// </summary>
	private void CreateTile(string tileCharacter, TacticsCombatFieldSlot slot)
	{
		int index = int.Parse(tileCharacter);
		TerrainTileType tileType = TileTypes[index];
		GameObject tile = tileType.CreateTile();
		tile.transform.SetParent(slot.transform, false);
		slot.Walkable = tileType.Walkable;
	}

	public TacticsCombatEntity CreateCombatEntity(ServiceCombatCardData cardData, int column, int row, bool isCommander = false)
	{
		TacticsCombatEntity combatEntity = Instantiate(EntityTemplate, transform);
		combatEntity.Setup(Controller, cardData, column, row, isCommander);
		CombatEntityMap[cardData.CombatUID] = combatEntity;
		return combatEntity;
	}

	public void RemoveCombatEntity(TacticsCombatEntity entity)
	{
		if (CombatEntityMap.ContainsKey(entity.CombatUID))
		{
			entity.FieldSlot.ClearActiveEntity();
			CombatEntityMap.Remove(entity.CombatUID);
		}
	}

	/// <summary>
	/// Flashes each direct child of t in turn: every renderer under that child gets the colour for
	/// 0.2 seconds, then it is cleared. So n children take about 0.2 * n seconds; run it as a
	/// coroutine.
	/// </summary>
	public IEnumerator HitFlash(Transform t)
	{
		Color col = new Color(1f, 0.9f, 0.8f, 1f);

		foreach (Transform child in t)
		{
			foreach (Renderer rend in child.GetComponentsInChildren<Renderer>())
			{
				rend.material.SetColor("_HitFlash", col);
			}
			yield return new WaitForSeconds(0.2f);
			foreach (Renderer rend in child.GetComponentsInChildren<Renderer>())
			{
				rend.material.SetColor("_HitFlash", Color.clear);
			}
		}
	}

	public CardVisual CreateTeamUpCharacter(Transform spawnRef, ServiceCombatCardData cardData, bool isAttacker)
	{
		CardVisual unit = AssetUtils.CreateChild<CardVisual>(spawnRef, CardPrefab);
		unit.SetRotation(isAttacker ? 90 : 90);
		unit.gameObject.name = "Linker " + cardData.CombatUID;
		return unit;
	}

	public void ShowGrid(bool isShown)
	{
		foreach (var slot in SlotMap.Values)
		{
			slot.ShowGrid(isShown);
		}
	}

	public void ClearSlotStatuses()
	{
		foreach (var slot in SlotMap.Values)
		{
			slot.SetActionStatus(CombatFieldActionStatus.None);
		}
	}

	/// <summary>
	/// Returns early while a card is being played so the CanPlay highlights stay. A null list
	/// clears every slot, which is how a paused turn hides its options.
	/// </summary>
	public void UpdateCombatFieldActions(TacticsCombatEntity selectedEntity, List<TacticsCombatEntity> availableEntities)
	{
		if (cardBeingPlayed)
		{
			return;
		}

		if (availableEntities == null)
		{
			ClearSlotStatuses();
			return;
		}

		foreach (TacticsCombatEntity entity in availableEntities)
		{
			entity.FieldSlot.SetActionStatus(CombatFieldActionStatus.CanSelect);
		}

		// Empty slots the selected entity can reach become CanMove, and occupied slots it can
		// reach an attack position for become CanAttack. Its own slot is set last so FinishTurn
		// overrides the CanSelect given above.
		if (selectedEntity != null)
		{
			selectedEntity.UpdateValidMoveTiles();

			TacticsCombatFieldSlot attackSlot = null;
			foreach (var slot in SlotMap.Values)
			{
				if (slot.ActiveEntity == null && selectedEntity.IsValidMoveTile(slot))
				{
					slot.SetActionStatus(CombatFieldActionStatus.CanMove);
				}
				else if (slot.ActiveEntity != null && selectedEntity.CanMoveAndAttack(slot, out attackSlot))
				{
					slot.SetActionStatus(CombatFieldActionStatus.CanAttack);
				}
			}

			selectedEntity.FieldSlot.SetActionStatus(CombatFieldActionStatus.FinishTurn);
		}
	}

	public void OnPlayCardStarted(int cardUID)
	{
		// Valid spots are found using the card's isAttacker flag as the side to match. An unknown
		// UID changes nothing and leaves the flag clear.
		ServiceCombatCardData card = Controller.GetCardFromCombatUID(cardUID);
		if (card == null)
		{
			return;
		}

		cardBeingPlayed = true;

		// Show valid locations
		List<TacticsCombatFieldSlot> validLocations = new List<TacticsCombatFieldSlot>();
		GetValidPlayLocations(card.isAttacker, validLocations);
		foreach (TacticsCombatFieldSlot loc in validLocations)
		{
			loc.SetActionStatus(CombatFieldActionStatus.CanPlay);
		}
	}

	public void OnPlayCardEnded(int cardUID)
	{
		cardBeingPlayed = false;

		foreach (TacticsCombatFieldSlot loc in SlotMap.Values)
		{
			loc.SetActionStatus(CombatFieldActionStatus.None);
		}
	}
	#region public helpers

	/// <summary>
	/// Distance is straight-line in grid units, so with range 1 the four orthogonal neighbours
	/// count but diagonals (about 1.41) do not. An entity on the target slot itself is included
	/// when it is on the given side.
	/// </summary>
	public List<TacticsCombatEntity> GetFriendlyTargetsNearSlot(bool isActivePlayer, TacticsCombatFieldSlot targetSlot, float range)
	{
		List<TacticsCombatEntity> friendlies = new List<TacticsCombatEntity>();
		foreach (TacticsCombatFieldSlot slot in SlotMap.Values)
		{
			if (slot.ActiveEntity != null &&
				slot.ActiveEntity.IsActivePlayer == isActivePlayer &&
				slot.GetDistanceTo(targetSlot) <= range)
			{
				friendlies.Add(slot.ActiveEntity);
			}
		}
		return friendlies;
	}

	/// <summary>
	/// Clears the caller's list first, so a reused list holds only this call's results.
	/// </summary>
	public void GetValidPlayLocations(bool isActivePlayer, List<TacticsCombatFieldSlot> validLocations)
	{
		validLocations.Clear();
		foreach (TacticsCombatFieldSlot slot in SlotMap.Values)
		{
			if (slot.IsValidPlayLocation(isActivePlayer))
			{
				validLocations.Add(slot);
			}
		}
	}

	public TacticsCombatFieldSlot GetSlot(int column, int row)
	{
		string key = string.Empty + column + "," + row;
		if (SlotMap.ContainsKey(key))
		{
			return SlotMap[key];
		}
		return null;
	}

	public bool CheckSlotContainsEntityOwnedByPlayer(bool isActivePlayer, int column, int row)
	{
		TacticsCombatFieldSlot slot = GetSlot(column, row);
		if (slot == null)
		{
			return false;
		}

		if (slot.ActiveEntity == null)
		{
			return false;
		}

		return slot.ActiveEntity.IsActivePlayer == isActivePlayer;
	}

	#endregion
}
