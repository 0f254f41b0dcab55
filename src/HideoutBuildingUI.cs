/*
 * Binds one hideout cell to its on-screen building widget. Populate resolves the cell and its
 * building definition, and SetConstructionStatus fills the construction bar from times that
 * HideoutCSystem passes in every frame. UpdateBuildingUI refreshes the level badge and reads
 * Building, so Populate must run before it.
 */
using UnityEngine;
using UnityEngine.EventSystems;
using Stores;
using DorvaDex;
using DorvaDex.Data;
using DorvaDex.Analytics;

public class HideoutBuildingUI : MonoBehaviour 
{
	public GameObject ConstructionGroup;
	public UnityEngine.UI.Image ConstructionBar;

    public GameObject levelBG;
    int level=0;

    [SerializeField]
    SynTextMeshPro levelLabel;

	public ServiceHideoutCellData Cell { get; private set; }
	public ServiceHideoutBuildingDefinition Building { get; private set; }

	public void Populate(DataObject data)
	{
		Cell = data as ServiceHideoutCellData;
		Building = Managers.Hideout.GetBuilding(Cell.BuildingID);

		string name = string.Empty;
		// Only cells whose BuildingID is 0 get a " Large" or " Small" suffix, chosen by Category.
		if(Cell.BuildingID == 0)
		{
            name += (Cell.Category == BuildingSizeCategory.Major) ? " Large" : " Small";
        }

		this.gameObject.name = "HideoutBuildingUI: " + Building.Name + name;
	}

	public void SetConstructionStatus(long constructionTimeRemaining, double constructionTimeDuration)
	{
		if(constructionTimeRemaining > 0)
		{
			if(ConstructionGroup != null)
				ConstructionGroup.SetActive(true);

			// The bar shows the fraction still remaining, so it empties as work goes on: 300 of
			// 600 seconds left gives 0.5.
			if(ConstructionBar != null)
                ConstructionBar.fillAmount = (float)((double)constructionTimeRemaining / constructionTimeDuration);
		}
		else
		{
			if(ConstructionGroup)
				ConstructionGroup.SetActive(false);
		}
	}

	public void UpdateBuildingUI(ServiceHideoutCellData Cell)
	{
            // The level is cached so the label is rewritten only when it changes; because the
            // cache starts at 0, a cell at level 0 never writes the label.
            if (level != Cell.Level)
            {
				level = Cell.Level;
                levelLabel.text = Cell.Level.ToString();
            }
        // The badge shows only for a built building whose definition allows more than one level.
        levelBG.SetActive(Cell.Level > 0 && Building.MaxLevel > 1);
    }
}
