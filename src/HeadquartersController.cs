/*
 * Loads the base map scene additively, finds its MapNodeHandler and fills it with the player's
 * cells, then pans the view to cells on request. LoadScene gathers cells keyed by id string, waits
 * for the scene and for OnSceneLoaded to find a ready handler, populates it and pans to node "0".
 * Selection messages and GoToCell reuse the same id-string lookup to broadcast PAN_TO_CELL.
 */
using UnityEngine;
using System.Collections.Generic;
using UnityEngine.SceneManagement;
using System.Collections;
using DorvaDex.Data;
using DorvaDex.AbstractManagers;

public class HeadquartersController : DorvaDex.SynapseBehaviourSingleton<HeadquartersController> {

    
    private MapNodeHandler mapNodeHandler;
    private Dictionary<string, ServiceData> interactablePoints = new Dictionary<string, ServiceData>();
    private ServiceAssetPrefabData sceneData = new ServiceAssetPrefabData("BaseScene2", 0);
    /// <summary>
    /// False when cells come from Managers.RiftMap rather than Managers.Hideout; handed to
    /// Populate.
    /// </summary>
    private bool interactable = true;

    public void Awake()
    {
        base.Awake();
        interactable = true;
        StartCoroutine(LoadScene(true));
    }

    private void OnEnable()
    {
        SceneManager.sceneLoaded += OnSceneLoaded;
        Messenger<IHideoutSelectable>.AddListener("SELECTED_BUILDING", OnHideoutSelectableSelected);
    }

    private void OnDisable()
    {
        SceneManager.sceneLoaded -= OnSceneLoaded;
        Messenger<IHideoutSelectable>.RemoveListener("SELECTED_BUILDING", OnHideoutSelectableSelected);

        // Pairs with MarkLoadCompleted("base") at the end of LoadScene.
        Managers.Performance.PauseReporting("base");
    }

    private  IEnumerator LoadScene(bool isAdditive = true)
    {
        if(sceneData.assetBundleID != 0)
        {
            AssetBundles.loadBundle(sceneData.assetBundleID, true);
        }

        // Dictionary.Add throws on a repeated key, so each cell id must appear once in the source
        // list.
        if (Managers.RiftMap.PlayerCells != null)
        {
            interactable = false;
            foreach (ServiceHideoutCellData n in Managers.RiftMap.PlayerCells)
            {
                interactablePoints.Add(n.CellID.ToString(), n);
            }
        }
        else
        {
            foreach (ServiceHideoutCellData n in Managers.Hideout.Cells)
            {
                interactablePoints.Add(n.CellID.ToString(), n);
            }
        }

        yield return SceneManager.LoadSceneAsync(sceneData.assetName, isAdditive ? LoadSceneMode.Additive : LoadSceneMode.Single);

        // Polls once per frame; mapNodeHandler is set by OnSceneLoaded once the scene finishes
        // loading, and the handler then has to report IsReady.
        while (mapNodeHandler == null || !mapNodeHandler.IsReady)
        {
            yield return null;
        }

        if (mapNodeHandler)
        {
            mapNodeHandler.Populate(interactablePoints, interactable);
        }

        MapNode node = mapNodeHandler.GetMapNodeFromLocation("0");

        Messenger<MapNode>.Broadcast("PAN_TO_CELL", node);

        Managers.Performance.MarkLoadCompleted("base");
    }

    private void OnSceneLoaded(Scene scene, LoadSceneMode mode)
    {
        if(scene.name == sceneData.assetName)
        {
            GameObject[] gameObjects = scene.GetRootGameObjects();
            // Stops at the first root object carrying a MapNodeHandler, and skips the search once
            // one is already held.
            for(int i = 0; mapNodeHandler == null && i < gameObjects.Length; ++i)
            {
                mapNodeHandler = gameObjects[i].GetComponent<MapNodeHandler>();
            }
        }
    }
    private void OnHideoutSelectableSelected(IHideoutSelectable hideoutSelectable)
    {
        MapNode node = mapNodeHandler.GetMapNodeFromLocation(hideoutSelectable.Cell.CellID.ToString());
        Messenger<MapNode>.Broadcast("PAN_TO_CELL", node);
    }

    public void GoToCell(ServiceHideoutCellData cellData)
    {
        MapNode node = mapNodeHandler.GetMapNodeFromLocation(cellData.CellID.ToString());
        Messenger<MapNode>.Broadcast("PAN_TO_CELL", node);
    }

}
