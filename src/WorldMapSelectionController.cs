/*
 * On Start, when no controller is set, finds the scene's MapController by type and registers this
 * object as its SelectionController.
 */
using UnityEngine;

public class WorldMapSelectionController : MonoBehaviour
{
    #region parameters

    private MapController controller;

    #endregion

    #region unity_game_loop

    private void Start()
    {
        if (controller == null)
        {
            // find and set this here
            controller = Object.FindObjectOfType<MapController>();

            controller.SelectionController = this;
        }
    }

    #endregion
}
