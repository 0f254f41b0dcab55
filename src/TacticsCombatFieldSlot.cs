/*
 * One grid cell of the combat field. It holds at most one entity, knows its column and row, and
 * shows a highlight for its current action status. Clicks on a slot with a status are broadcast as
 * a tapped message for the active player to handle; with no status they only fill the unit
 * tooltip. The field sets statuses, and the play check asks the field, through the controller,
 * about neighbouring slots.
 */
using System.Collections;
using UnityEngine;
using UnityEngine.EventSystems;

[RequireComponent(typeof(SkillInstanceTracker))]
public class TacticsCombatFieldSlot : MonoBehaviour, IFieldSlot, IPointerClickHandler
{
	public TacticsCombatEntity ActiveEntity { get; private set; }
	public TacticsBattleController Controller { get; private set; }

	[SerializeField]
	private SpriteRenderer Highlight;

	[SerializeField]
	private Sprite[] HighlightSprites;

	[SerializeField]
	private SpriteRenderer EnemyHighlight;

	[SerializeField]
	private Sprite[] AllyOrEnemySprites;

	[SerializeField]
	private Animator HighlightAnimator;

	[SerializeField]
	private GameObject SelectionObject;

	public int Row { get; private set; }
	public int Column { get; private set; }

	public string SlotKey { get { return string.Empty + Column + "," + Row; } }
	public int SlotID { get { return 0; } }

	/// <summary>
	/// Set by the field from the terrain type; unwalkable slots are never valid play locations.
	/// </summary>
	public bool Walkable = true;

	#region NEW_VALIDATION_STUFF
	public CombatFieldActionStatus ActionStatus { get; private set; }

	/// <summary>
	/// Drops are accepted only while the slot is marked CanPlay.
	/// </summary>
	public bool IsValidDragTarget { get { return ActionStatus == CombatFieldActionStatus.CanPlay; } }

	public static readonly Vector3 JumpToTargetOffset = new Vector3(2f, 0f, 0f);

	[SerializeField]
	private ParticleSystem PlayEffect;

	[SerializeField]
	private GameObject PlayConfirmTile;
	#endregion

	[SerializeField]
	private Transform grid;

	private void Awake()
	{
		SetActionStatus(CombatFieldActionStatus.None);
		UpdateAllyOrEnemyTile();
		PlayConfirmTile.SetActive(false);
	}

	private void OnDestroy()
	{
	}

	public void Setup(TacticsBattleController controller, int column, int row)
	{
		Controller = controller;
		Column = column;
		Row = row;

	}

	/// <summary>
	/// Parents the entity here. When it comes from another slot it tweens over one second;
	/// otherwise it is placed at once. The play effect is then turned off since the slot is filled.
	/// </summary>
	public void SetActiveEntity(TacticsCombatEntity entity, TacticsCombatFieldSlot oldSlot)
	{
		ActiveEntity = entity;
		ActiveEntity.transform.SetParent(transform);
		if (oldSlot != null)
		{
			iTween.MoveTo(ActiveEntity.gameObject, transform.position, 1f);
		}
		else
		{
			ActiveEntity.transform.Identity();
		}

		UpdateHeight();
		UpdateTileName();
		Debug.LogWarning("Played card to slot: " + ActiveEntity);

		UpdateAllyOrEnemyTile();

		// Hide the effect
		SetPlayEffectEnabled(false);
	}

	public void ClearActiveEntity()
	{
		ActiveEntity = null;
		UpdateHeight();

		UpdateTileName();
		UpdateAllyOrEnemyTile();
	}

	/// <summary>
	/// Any status other than None sends the tapped message, which the player's OnSlotTapped turns
	/// into a select, move, attack or finish action.
	/// </summary>
	public void OnPointerClick(PointerEventData eventData)
	{
		EventSystem.current.SetSelectedGameObject(gameObject, eventData);

		if (ActionStatus == CombatFieldActionStatus.None)
		{
			if (ActiveEntity != null)
			{
				Controller.UnitTooltip.Populate(ActiveEntity);
			}
		}
		else
		{
			Messenger<TacticsCombatFieldSlot>.Broadcast("COMBAT_FIELD_SLOT_TAPPED", this);
		}
	}

	#region public helpers

	/// <summary>
	/// True for a walkable empty slot next to, diagonals included, a slot holding an entity of the
	/// given side. Example: a friendly entity at 2,2 makes every cell from 1,1 to 3,3 valid except
	/// 2,2 itself.
	/// </summary>
	public bool IsValidPlayLocation(bool isActivePlayer)
	{
		if (!Walkable)
		{
			return false;
		}

		if (ActiveEntity != null)
		{
			return false;
		}

		if (Controller.CombatField.CheckSlotContainsEntityOwnedByPlayer(isActivePlayer, Column - 1, Row))
		{
			return true;
		}

		if (Controller.CombatField.CheckSlotContainsEntityOwnedByPlayer(isActivePlayer, Column + 1, Row))
		{
			return true;
		}

		if (Controller.CombatField.CheckSlotContainsEntityOwnedByPlayer(isActivePlayer, Column, Row - 1))
		{
			return true;
		}

		if (Controller.CombatField.CheckSlotContainsEntityOwnedByPlayer(isActivePlayer, Column, Row + 1))
		{
			return true;
		}

		if (Controller.CombatField.CheckSlotContainsEntityOwnedByPlayer(isActivePlayer, Column - 1, Row - 1))
		{
			return true;
		}

		if (Controller.CombatField.CheckSlotContainsEntityOwnedByPlayer(isActivePlayer, Column - 1, Row + 1))
		{
			return true;
		}

		if (Controller.CombatField.CheckSlotContainsEntityOwnedByPlayer(isActivePlayer, Column + 1, Row - 1))
		{
			return true;
		}

		if (Controller.CombatField.CheckSlotContainsEntityOwnedByPlayer(isActivePlayer, Column + 1, Row + 1))
		{
			return true;
		}

		return false;
	}

	/// <summary>
	/// The grid object is looked up by name under the parent on first use and cached; if none is
	/// found nothing happens.
	/// </summary>
	public void ShowGrid(bool isShown)
	{
		if (grid == null)
		{
			grid = transform.parent.Find("Grid");
		}

		if (grid != null)
		{
			grid.gameObject.SetActive(isShown);
		}
	}

	#endregion

	public void UpdateAllyOrEnemyTile()
	{
		EnemyHighlight.gameObject.SetActive(ActiveEntity != null && !ActiveEntity.IsActivePlayer);
	}

	/// <summary>
	/// Both highlight objects are hidden first so at most one shows. Other statuses pick from
	/// HighlightSprites by the enum's integer value, so the array needs an entry for each such
	/// value.
	/// </summary>
	public void SetActionStatus(CombatFieldActionStatus status)
	{
		ActionStatus = status;
		Highlight.gameObject.SetActive(false);
		SelectionObject.SetActive(false);

		if (status == CombatFieldActionStatus.None)
		{
			Highlight.gameObject.SetActive(false);
		}
		else if (status == CombatFieldActionStatus.CanSelect)
		{
			SelectionObject.SetActive(true);
		}
		else
		{
			Highlight.sprite = HighlightSprites[(int)status];
			Highlight.gameObject.SetActive(true);
		}

		UpdateTileName();
	}

	/// <summary>
	/// A commander's slot is named for its side whatever its status; otherwise the name shows the
	/// status or the coordinates.
	/// </summary>
	public void UpdateTileName()
	{
		if (ActiveEntity && ActiveEntity.IsCommander)
		{
			if (ActiveEntity.IsActivePlayer)
			{
				gameObject.name = "PlayerChampion";
			}
			else
			{
				gameObject.name = "EnemyChampion";
			}
		}
		else if (ActionStatus == CombatFieldActionStatus.None)
		{
			gameObject.name = string.Format("Combat Slot [{0},{1}]", Column, Row);
		}
		else
		{
			gameObject.name = ActionStatus.ToString();
		}
	}

	/// <summary>
	/// Euclidean distance in grid units; for example, from 0,0 to 3,4 it is 5.
	/// </summary>
	public float GetDistanceTo(TacticsCombatFieldSlot slot)
	{
		int colDiff = slot.Column - Column;
		int rowDiff = slot.Row - Row;
		float distance = Mathf.Sqrt(colDiff * colDiff + rowDiff * rowDiff);
		return distance;
	}

	/// <summary>
	/// The effect and confirm tile can only be turned on while the slot is CanPlay.
	/// </summary>
	public void SetPlayEffectEnabled(bool enabled)
	{
		if (ActionStatus != CombatFieldActionStatus.CanPlay)
		{
			enabled = false;
		}
		var emissionModule = PlayEffect.emission;
		emissionModule.enabled = enabled;
		PlayConfirmTile.SetActive(enabled);
	}

	/// <summary>
	/// iTween calls UpdateHeight by name when the punch ends.
	/// </summary>
	public void PunchBounce(float amount = 3f)
	{
		System.Collections.Hashtable settings = new System.Collections.Hashtable();
		settings.Add("amount", new Vector3(0f, amount, 0f));
		settings.Add("time", 1f);
		settings.Add("oncomplete", "UpdateHeight");
		iTween.PunchPosition(gameObject, settings);
	}

	public void UpdateHeight()
	{
	}
}
