/*
 * Registers a shadow object with the popup manager and keeps this object just after that shadow in
 * sibling order. When scenes change, all popups are closed and flushed.
 */
using DorvaDex;
using UnityEngine;

public class FadeCloth : MonoBehaviour
{
    public GameObject shadow;

    private void Start()
    {
        AbstractManagers.Popup.SetPopupShadow(shadow);
        shadow.SetActive(false);
    }

    private void OnEnable()
    {
        Messenger.AddListener("SCENES_CHANGED", OnChange);
    }

    private void OnDisable()
    {
        Messenger.RemoveListener("SCENES_CHANGED", OnChange);
    }

    private void OnChange()
    {
        AbstractManagers.Popup.CloseAllPopups();
        AbstractManagers.Popup.Flush();
    }

    private void LateUpdate()
    {
        // Runs every frame so this object stays the next sibling after the shadow, which in Unity
        // UI draws it on top, when both share a parent.
        transform.SetSiblingIndex(shadow.transform.GetSiblingIndex() + 1);
    }
}
