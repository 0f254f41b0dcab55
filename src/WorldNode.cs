/*
 * Makes a world on the selection map clickable and labelled. Start looks up the world's data by
 * the serialized worldID. It then creates one label from the template at the follower transform,
 * parented to it so the label moves with the node. A click opens a confirmation popup whose action
 * depends on the ID: 1 selects that world, 0 returns to the hideout screen, and 1000 selects world
 * 1 with the mission manager's arena ID. Any other ID only reports that the world is not
 * available.
 */
using UnityEngine;
using UnityEngine.EventSystems;


public class WorldNode : MonoBehaviour, IPointerClickHandler
{
    #region parameters

    [SerializeField]
    private int worldID;


    [SerializeField]
    private Transform labelFollower;


    [SerializeField]
    private WorldSelectionNodeLabel labelTemplate;

    private WorldSelectionNodeLabel label;


    private MapController controller;

    private ServiceWorldMapData world;



    #endregion

    #region unity_game_loop

    void Start()
    {
        EnsureController();

        // Get world data from world manager, using id
        world = Managers.Map.GetMap(worldID);

        if (label == null)
        {
            label = Instantiate(labelTemplate);
            label.transform.SetPositionAndRotation(labelFollower.position, Quaternion.Euler(new Vector3(0f, 0f, 0f)));
            label.transform.SetParent(labelFollower, true); // so position stays fixed with this world node
            label.Populate(world);
        }
    }

    void Update()
    {
    }

    #endregion

    #region unity_methods

    /// <summary>
    /// Called from both Start and OnPointerClick, so whichever runs first finds the controller and
    /// later calls reuse it.
    /// </summary>
    private void EnsureController()
    {
        if (controller == null)
        {
            // guaranteed that there is exactly one of this GO in scene
            controller = Object.FindObjectOfType<MapController>();
        }
    }

    #endregion

    #region IPointerClickHandler

    public void OnPointerClick(PointerEventData eventData)
    {
        EnsureController();

        Debug.Log($"WorldNode click id={worldID}");
        ConfirmPopup popup = ResourcePopup.StaticLoadAndOpenPopup<ConfirmPopup>();
        if (worldID == 1) {
            popup.PopulateConfirmation($"Travel to {world.Name}?",
                    () => controller.SelectWorld(worldID, null), false, null);
        }
        else if (worldID == 0) {
            popup.PopulateConfirmation($"Return to your base?",
                    () => Managers.Display.NavigateTo(TScreen.Hideout, null), false, null);
        }
        else if (worldID == 1000) {
            popup.PopulateConfirmation($"Travel to {world.Name}?",
                    () => controller.SelectWorld(1, Managers.Missions.GetArenaId()), false, null);
        }
        else {
            // Any other ID gets an info message with no confirm action and the localized OK text.
            popup.PopulateConfirmation($"{world.Name} is not yet available.", null, true, DorvaDex.AbstractManagers.Localization.Lookup(LocalizationKeys.OK));
        }

    }

    #endregion
}
