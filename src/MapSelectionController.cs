/*
 * A world-select screen with three fixed buttons. On enable, each button is placed on the HUD
 * canvas under its world object, and the locked state of Gloomweave and Arcos is set from hideout
 * building levels. Tapping a world stores its map ID on the map manager and navigates to the world
 * map screen.
 */
using System;
using System.Collections.Generic;

using DorvaDex.Data;

using UnityEngine;
using UnityEngine.UI;

public class MapSelectionController : MonoBehaviour
{
	#region NESTED STRUCTURES
	#pragma warning disable 649
	/// <summary>
	/// Pairs a map ID with its UI button parts and the scene object the button is anchored to.
	/// </summary>
	[Serializable]
	public struct MapSelectionButton 
	{
		public int mapID;
		
		public RectTransform Root;
		public SynTextMeshPro TitleLabel;
		public Image ProgressFillBar;

		public Transform WorldObject;
	}
	#pragma warning restore 649
	#endregion NESTED STRUCTURES

	[SerializeField]
	private Canvas hudCanvas;
	[SerializeField]
	private Camera worldCamera;
	
	#region HEADER 1
	[Header("UI Button References")]
	[SerializeField] MapSelectionButton rifthaven;
	[SerializeField] MapSelectionButton gloomweave;
	[SerializeField] MapSelectionButton arcos;
	#endregion HEADER 1
	#region CACHE

	void OnEnable()
	{

		// update the UI button positions on the canvas
		float uiOffset = 84.0f;
		// Buttons sit 84 canvas units below the projected world point, since Vector2.down points
		// along negative y.
		Vector2 buttonOffset = Vector2.down * uiOffset;
		rifthaven.Root.localPosition = hudCanvas.WorldToCanvasPosition(rifthaven.WorldObject.position, worldCamera) + buttonOffset;
		gloomweave.Root.localPosition = hudCanvas.WorldToCanvasPosition(gloomweave.WorldObject.position, worldCamera) + buttonOffset;
		arcos.Root.localPosition = hudCanvas.WorldToCanvasPosition(arcos.WorldObject.position, worldCamera) + buttonOffset;

		DetermineUnlockedWorlds();
	}

	void DetermineUnlockedWorlds()
	{
		foreach(ServiceWorldMapData map in Managers.Map.Maps)
		{
			// Maps with no building requirement are skipped, so their buttons keep whatever
			// interactable state they already had.
			if (map.BuildingRequirement == null)
				continue;
			
			List<ServiceHideoutCellData> buildings = Managers.Hideout.GetAllCells(c => c.BuildingID == map.BuildingRequirement.BuildingID);
			// With no matching hideout cell the world is locked. Otherwise only the first cell
			// found is compared: for example, level 2 against a required 3 locks the world, and
			// level 3 unlocks it.
			if (map.ID == gloomweave.mapID)
			{
				if (buildings.IsNullOrEmpty())
					SetWorldAccess(gloomweave, true);
				else
				{
					int masteryLevel = buildings[0].Level;
					SetWorldAccess(gloomweave, (masteryLevel < map.BuildingRequirement.RequiredLevel));
				}
			}
			else if (map.ID == arcos.mapID)
			{
				if (buildings.IsNullOrEmpty())
					SetWorldAccess(arcos, true);
				else
				{
					int masteryLevel = buildings[0].Level;
					SetWorldAccess(arcos, (masteryLevel < map.BuildingRequirement.RequiredLevel));
				}
			}
		}
	}

	private void SetWorldAccess(MapSelectionButton worldButton, bool isLocked)
	{
		Button button = worldButton.Root.GetComponent<Button>();
		button.interactable = !isLocked;
	}
	#endregion CACHE

	#region USER EVENTS
	public void OnRifthavenSelected()
	{
		Managers.Map.SelectedMapID = rifthaven.mapID;
		Managers.Display.NavigateTo(TScreen.WorldMap);
	}
	
	public void OnGloomweaveSelected()
	{
		Managers.Map.SelectedMapID = gloomweave.mapID;
		Managers.Display.NavigateTo(TScreen.WorldMap);
	}
	
	public void OnArcosSelected()
	{
		Managers.Map.SelectedMapID = arcos.mapID;
		Managers.Display.NavigateTo(TScreen.WorldMap);
	}
	
	public void OnTapBackButton()
	{
		Managers.Display.NavigateTo(TScreen.WorldMap);
	}

	#endregion USER EVENTS
}
