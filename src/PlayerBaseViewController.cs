/*
 * Controls the player base screen: it fits a safe-area layout for one screen size, shows the base
 * owner's name and a quest toast, and offers a back button to the rift map. The quest toast is
 * refreshed on enable and on each quest update message; the listener is removed and the rift map's
 * player base cells are cleared on disable.
 */
using UnityEngine;

class PlayerBaseViewController : MonoBehaviour
{
    #region Properties
    [SerializeField] Transform IPhoneXSafeZone;
    [SerializeField] RectTransform safeGroup;
    [SerializeField] QuestElement Quest;
    [SerializeField] SynTextMeshPro nameLabel;
    [SerializeField] GameObject nameGroup;
    #endregion

    #region UnityMethods
    void Start()
    {
        // Only an exact screen size of 2436 by 1125 pixels moves safeGroup under IPhoneXSafeZone.
        // Horizontal offsets are then zeroed and x scale is set to 1 so the group fills its new
        // parent's width.
        if (Screen.width == 2436 && Screen.height == 1125)
        {
            safeGroup.SetParent(IPhoneXSafeZone);
            safeGroup.offsetMin = new Vector2(0, safeGroup.offsetMin.y);
            safeGroup.offsetMax = new Vector2(0, safeGroup.offsetMax.y);
            safeGroup.localScale = new Vector3(1, safeGroup.localScale.y, safeGroup.localScale.z);
        }
    }

    private void OnEnable()
    {
        Messenger.AddListener(GameEvents.UPDATED_DATA_QUESTS, RefreshQuest);
        // Draws the quest and name at once, since the update message may not arrive while the
        // screen is open.
        RefreshQuest();
        Populate();
    }

    private void OnDisable()
    {
        // Clears the player base cells held by the rift map manager when this screen closes.
        Managers.RiftMap.ClearPlayerBaseCells();
        Messenger.RemoveListener(GameEvents.UPDATED_DATA_QUESTS, RefreshQuest);
    }
    #endregion

    #region PublicMethods
    void Populate()
    {
        if (nameLabel)
        {
            if (!string.IsNullOrEmpty(Managers.RiftMap.PlayerName))
            {
                // The label reads "<player name>'s " followed by the localized base word. When no
                // player name is set, nameGroup is hidden instead.
                nameLabel.text = string.Format("{0}'s {1}", Managers.RiftMap.PlayerName, DorvaDex.AbstractManagers.Localization.Lookup(LocalizationKeys.USER_BASE));
                nameGroup.SetActive(true);
            }
            else if(nameGroup)
            {
                nameGroup.SetActive(false);
            }
        }
    }

    public void OnBackTapped()
    {
        Managers.Display.NavigateTo(TScreen.RiftMap, null);
    }
    #endregion

    #region PrivateMethods
    void RefreshQuest()
    {
        if (Quest)
        {
            ServiceQuestData data = Managers.Quests.GetToastedQuest();
            // The quest element is hidden when no toasted quest exists, but it is still populated
            // with that null.
            Quest.gameObject.SetActive(data != null);
            Quest.Populate(data);
        }
    }
    #endregion
}
