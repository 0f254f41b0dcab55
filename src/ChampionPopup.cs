/*
 * Lets the player edit the champion's name and appearance in place. Populate records the current
 * eight appearance indices and a working name. Refresh then shows each index as a number, the
 * color swatches, and a lazily created ChampionVisual. Save checks the name length, sends a
 * changed name and the appearance to ChampionManager, and closes. OnClose puts the recorded
 * indices back before closing, or asks to quit the game when creation is required. Refresh also
 * runs whenever UPDATED_DATA_CHAMPION is broadcast while the popup is enabled.
 */
using ELVONO;
using DorvaDex;
using DorvaDex.Data;
using System;
using TMPro;
using UnityEngine;
using UnityEngine.Events;
using UnityEngine.UI;

/// <summary>
/// the popup for updating champion avatar settings with options for random changes.
/// </summary>
public class ChampionPopup : MonoBehaviour, IPopupCloseHandler
{
    [SerializeField]
    private TMP_InputField AvatarName = null;

    /// <summary>
    /// Shows HeadAsset as a 1-based number; the hair, body and weapon labels below do the same for
    /// their indices.
    /// </summary>
    [SerializeField]
    private SynTextMeshPro HeadPrefabs = null;

    [SerializeField]
    private SynTextMeshPro HairPrefabs = null;

    [SerializeField]
    private SynTextMeshPro BodyPrefabs = null;

    [SerializeField]
    private SynTextMeshPro WeaponPrefabs = null;

    /// <summary>
    /// Swatch painted with the selected eye color entry; the hair and skin swatches below work the
    /// same way.
    /// </summary>
    [SerializeField]
    private Image EyeColors = null;

    [SerializeField]
    private Image HairColors = null;

    [SerializeField]
    private Image SkinColors = null;

    [SerializeField]
    private SynTextMeshPro WeaponColors = null;

    [SerializeField]
    private GameObject RandomNameButton = null;

    [SerializeField]
    private GameObject CloseButton = null;

    [SerializeField]
    private Transform UnitSlot = null;

    /// <summary>
    /// Created under UnitSlot on the first Refresh and reused afterwards. It keeps its own copy of
    /// the data, so each change must be pushed to it through Refresh.
    /// </summary>
    private ChampionVisual visual;

    /// <summary>
    /// This is the manager's live object, not a copy. Next, Previous and RerollVisual change
    /// ChampionData directly; closing without saving restores the values from savedVisual.
    /// </summary>
    private ServiceChampionData championDataRef;

    /// <summary>
    /// Snapshot taken in Populate in the order head, hair, body, weapon, eye color, hair color,
    /// skin color, weapon color. RestoreVisual reads it back by the same positions, so both must
    /// change together.
    /// </summary>
    private int[] savedVisual;

    /// <summary>
    /// Working name shown in the input field. Save overwrites it with the field's text before
    /// validating.
    /// </summary>
    private string champTempName;

    private bool allowNameEditing;

    private Action callback;

    /// <summary>
    /// When true, closing is refused and the player is asked to quit the game instead.
    /// </summary>
    public bool requireCreation;

    /// <summary>
    /// Ids accepted by Next and Previous. Any other id changes nothing but still triggers a
    /// Refresh.
    /// </summary>
    private const string HeadAssetKey = "HeadAsset";
    private const string HairAssetKey = "HairAsset";
    private const string BodyAssetKey = "BodyAsset";
    private const string WeaponAssetKey = "WeaponAsset";
    private const string EyeColorKey = "EyeColor";
    private const string HairColorKey = "HairColor";
    private const string SkinColorKey = "SkinColor";
    private const string WeaponColorKey = "WeaponColor";

    #region Life Cycle

    public static string ResourcePath
    {
        get {  return "Champion Customization Popup"; }
    }

    private void OnEnable()
    {
        // Paired with the removal in OnDisable, so a disabled popup doesn't react to avatar
        // updates.
        Messenger.AddListener("UPDATED_DATA_CHAMPION", Refresh);
    }


    private void OnDisable()
    {
        Messenger.RemoveListener("UPDATED_DATA_CHAMPION", Refresh);
    }

    #endregion

    public void Populate(bool allowNameEditing = false, bool forceCreation = false, Action alternateCloseCallback = null)
    {
        this.allowNameEditing = allowNameEditing;
        callback = alternateCloseCallback;
        requireCreation = forceCreation;

        // ChampionData must already be set, since its fields are read at once.
        championDataRef = Managers.Champion.ChampionData;
        savedVisual = new int[] { championDataRef.HeadAsset, championDataRef.HairAsset, championDataRef.BodyAsset, championDataRef.WeaponAsset,
            championDataRef.EyeColor, championDataRef.HairColor, championDataRef.SkinColor, championDataRef.WeaponColor };
        // An empty or missing name is replaced by a random one, so the field never starts blank.
        champTempName = string.IsNullOrEmpty(championDataRef.Name) ? ChampionManager.GenerateRandomName() : championDataRef.Name;

        if (AvatarName)
        {
            AvatarName.text = champTempName;
            AvatarName.enabled = forceCreation;
        }

        if (CloseButton)
        {
            CloseButton.SetActive(!forceCreation);
        }

        Refresh();
    }

    private void Refresh()
    {
        if (HeadPrefabs)
        {
            // Indices are stored 0-based but shown from 1, so HeadAsset 0 reads as 1.
            HeadPrefabs.text = (championDataRef.HeadAsset + 1).ToString();
        }

        if (HairPrefabs)
        {
            HairPrefabs.text = (championDataRef.HairAsset + 1).ToString();
        }

        if (BodyPrefabs)
        {
            BodyPrefabs.text = (championDataRef.BodyAsset + 1).ToString();
        }

        if (WeaponPrefabs)
        {
            WeaponPrefabs.text = (championDataRef.WeaponAsset + 1).ToString();
        }

        if (EyeColors)
        {
            EyeColors.color = Managers.Champion.EyeColors[championDataRef.EyeColor];
        }

        if (HairColors)
        {
            Color color = Managers.Champion.HairColors[championDataRef.HairColor];
            HairColors.color = new Color(color.r, color.g, color.b, 255); // Hair color should always have 255 alpha to be consistent with image asset, but in-game it is ignored for body type variations
        }

        if (SkinColors)
        {
            SkinColors.color = Managers.Champion.SkinColors[championDataRef.SkinColor];
        }

        if (WeaponColors)
        {
            WeaponColors.text = (championDataRef.WeaponColor + 1).ToString();
        }

        if (RandomNameButton)
        {
            RandomNameButton.SetActive(allowNameEditing);
        }

        if (visual == null)
        {
            // The visual is built once; later calls only repopulate it.
            Transform unit = UnitSlot.CreateChild<Transform>(Managers.Champion.ChampionArtDef.Prefab);
            visual = unit.GetComponent<ChampionVisual>();
        }

        visual.Populate(championDataRef);
    }

    private void RefreshName()
    {
        if (AvatarName)
        {
            // With editing off, the field shows the stored name, or empty text when there is none.
            AvatarName.text = allowNameEditing ? champTempName : championDataRef.Name == null ? string.Empty : championDataRef.Name;
            AvatarName.enabled = allowNameEditing;
        }
    }

    public void RerollName()
    {
        champTempName = ChampionManager.GenerateRandomName();
        RefreshName();
    }

    public void Save()
    {
        // The input field's text wins when present, so a typed name is what gets validated.
        champTempName = AvatarName != null ? AvatarName.text : championDataRef ? championDataRef.Name : null;

        // Accepts 4 to 24 characters inclusive. 'Bolt' (4) passes; a 3-character or 25-character
        // name shows the error and leaves the popup open without saving.
        if (champTempName == null
            || champTempName.Length < 4
            || champTempName.Length > 24)
        {
            MessagePopup popup = ResourcePopup.StaticLoadAndOpenPopup<MessagePopup>();

            if (popup)
            {
                popup.ShowMessage("Invalid Name", "Names must be between 4 and 24 characters.", LocalizationKeys.OK);
            }

            return;
        }

        // Only tries to update name if it has been changed, so it doesn't spam API calls
        if (allowNameEditing && String.Compare(championDataRef.Name, champTempName) != 0)
        {
            Managers.Champion.SetName(champTempName);
        }

        // The appearance is sent even when the name was not, and the popup closes only after both
        // calls have been started.
        Managers.Champion.SaveAvatar(championDataRef);

        ClosePopup();
    }

    public void RerollVisual()
    {
        // Random.Range with int bounds excludes the maximum, so each pick is a valid index into
        // its table.
        championDataRef.HeadAsset = UnityEngine.Random.Range(0, Managers.Champion.HeadPrefabs.Count);
        championDataRef.HairAsset = UnityEngine.Random.Range(0, Managers.Champion.HairPrefabs.Count);
        championDataRef.BodyAsset = UnityEngine.Random.Range(0, Managers.Champion.BodyPrefabs.Count);
        championDataRef.WeaponAsset = UnityEngine.Random.Range(0, Managers.Champion.WeaponPrefabs.Count);

        championDataRef.EyeColor = UnityEngine.Random.Range(0, Managers.Champion.EyeColors.Count);
        championDataRef.HairColor = UnityEngine.Random.Range(0, Managers.Champion.HairColors.Count);
        championDataRef.SkinColor = UnityEngine.Random.Range(0, Managers.Champion.SkinColors.Count);
        championDataRef.WeaponColor = UnityEngine.Random.Range(0, Managers.Champion.WeaponColors.Count);

        Refresh();
    }

    private void ClosePopup()
    {
        // The alternate callback replaces the normal close and is cleared, so it runs at most
        // once.
        if (callback != null)
        {
            callback();
            callback = null;
        }
        else
        {
            SynapsePopup popup = GetComponent<SynapsePopup>();
            if (popup)
            {
                popup.TriggerClosePopup();
            }
        }
    }

    public void OnClose()
    {
        if (!requireCreation)
        {
            // Undoes unsaved appearance changes before the popup goes away. The name needs no undo
            // because it is written only on Save.
            RestoreVisual();
            ClosePopup();
        }
        else
        {
            // During required creation the popup can't be dismissed; confirming quits the
            // application.
            ConfirmPopup popup = ResourcePopup.StaticLoadAndOpenPopup<ConfirmPopup>();

            if (popup)
            {
                popup.PopulateConfirmation(
                    "Are you sure you want to quit?",
                    AppUtil.QuitGame);
            }
        }
    }

    private void RestoreVisual()
    {
        // There is nothing to restore if Populate never ran.
        if (championDataRef == null || savedVisual == null)
        {
            return;
        }

        championDataRef.HeadAsset = savedVisual[0];
        championDataRef.HairAsset = savedVisual[1];
        championDataRef.BodyAsset = savedVisual[2];
        championDataRef.WeaponAsset = savedVisual[3];
        championDataRef.EyeColor = savedVisual[4];
        championDataRef.HairColor = savedVisual[5];
        championDataRef.SkinColor = savedVisual[6];
        championDataRef.WeaponColor = savedVisual[7];
    }

    #region MVPs

    public void Next(string id)
    {
        switch (id)
        {
            // Wraps forward: with 5 head prefabs, index 4 becomes (4 + 1) % 5 = 0. Each table must
            // hold at least one entry, because its count is the divisor.
            case HeadAssetKey: championDataRef.HeadAsset = (championDataRef.HeadAsset + 1) % Managers.Champion.HeadPrefabs.Count; break;
            case HairAssetKey: championDataRef.HairAsset = (championDataRef.HairAsset + 1) % Managers.Champion.HairPrefabs.Count; break;
            case BodyAssetKey: championDataRef.BodyAsset = (championDataRef.BodyAsset + 1) % Managers.Champion.BodyPrefabs.Count; break;
            case WeaponAssetKey: championDataRef.WeaponAsset = (championDataRef.WeaponAsset + 1) % Managers.Champion.WeaponPrefabs.Count; break;
            case EyeColorKey: championDataRef.EyeColor = (championDataRef.EyeColor + 1) % Managers.Champion.EyeColors.Count; break;
            case HairColorKey: championDataRef.HairColor = (championDataRef.HairColor + 1) % Managers.Champion.HairColors.Count; break;
            case SkinColorKey: championDataRef.SkinColor = (championDataRef.SkinColor + 1) % Managers.Champion.SkinColors.Count; break;
            case WeaponColorKey: championDataRef.WeaponColor = (championDataRef.WeaponColor + 1) % Managers.Champion.WeaponColors.Count; break;
            default: break;
        }

        Refresh();
    }

    public void Previous(string id)
    {
        int length = 0;
        switch (id)
        {
            // Adding the length keeps the dividend non-negative, since C# % keeps the sign of the
            // left operand. With 5 entries, index 0 becomes (0 - 1 + 5) % 5 = 4.
            case HeadAssetKey: length = Managers.Champion.HeadPrefabs.Count; championDataRef.HeadAsset = (championDataRef.HeadAsset - 1 + length) % length; break;
            case HairAssetKey: length = Managers.Champion.HairPrefabs.Count; championDataRef.HairAsset = (championDataRef.HairAsset - 1 + length) % length; break;
            case BodyAssetKey: length = Managers.Champion.BodyPrefabs.Count; championDataRef.BodyAsset = (championDataRef.BodyAsset - 1 + length) % length; break;
            case WeaponAssetKey: length = Managers.Champion.WeaponPrefabs.Count; championDataRef.WeaponAsset = (championDataRef.WeaponAsset - 1 + length) % length; break;
            case EyeColorKey: length = Managers.Champion.EyeColors.Count; championDataRef.EyeColor = (championDataRef.EyeColor - 1 + length) % length; break;
            case HairColorKey: length = Managers.Champion.HairColors.Count; championDataRef.HairColor = (championDataRef.HairColor - 1 + length) % length; break;
            case SkinColorKey: length = Managers.Champion.SkinColors.Count; championDataRef.SkinColor = (championDataRef.SkinColor - 1 + length) % length; break;
            case WeaponColorKey: length = Managers.Champion.WeaponColors.Count; championDataRef.WeaponColor = (championDataRef.WeaponColor - 1 + length) % length; break;
            default: break;
        }

        Refresh();
    }
    #endregion
}
