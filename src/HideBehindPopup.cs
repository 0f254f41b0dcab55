/*
 * Each frame, checks whether the popup shadow is active and hides the listed objects while it is,
 * showing them again once it is not. Objects are toggled only when that state changes.
 */
using DorvaDex;
using System.Collections.Generic;
using UnityEngine;

public class HideBehindPopup : MonoBehaviour
{
    bool hasBeenHidden = false;
    bool isPopupOpen = false;

    [SerializeField]
    private List<GameObject> GameObjects = new List<GameObject>();

    private void Update()
    {
        // With no popup manager, popups count as closed.
        isPopupOpen = Managers.Popup != null ? Managers.Popup.PopupShadow.activeSelf : false;
        if (hasBeenHidden != isPopupOpen)
        {
            hasBeenHidden = isPopupOpen;
            foreach (var go in GameObjects)
            {
                // Destroyed entries are skipped, because a destroyed Unity object tests false.
                if (go)
                {
                    go.SetActive(isPopupOpen == false);
                }
            }
        }
    }

    public void Add(GameObject go)
    {
        // The list is created on demand, so adding works even if it was set to null.
        if (GameObjects == null)
        {
            GameObjects = new List<GameObject>();
        }

        GameObjects.Add(go);
    }

    internal void AddRange(GameObject[] gos)
    {
        if (GameObjects == null)
        {
            GameObjects = new List<GameObject>();
        }

        GameObjects.AddRange(gos);
    }
}
