/*
 * Shows one piece of vehicle equipment as a list entry. Populate takes a generic data object and
 * reads it as an equipment definition. It then fills the name, level, owned quantity, icon, skill
 * list and stat rows, and shows each stat row only when its value is non-zero. Populate ends by
 * calling OnSelected(false), so every freshly populated element starts with the unselected
 * background. Later selection changes only swap sprites and leave the displayed data as it is.
 */
using DorvaDex;
using DorvaDex.Data;
using TMPro;
using UnityEngine;
using UnityEngine.UI;

public class EquipmentElement : MonoBehaviour, IDataElement
{
    [SerializeField] private MelronoTextMeshPro NameLabel;
    [SerializeField] private MelronoTextMeshPro LevelLabel;
    [SerializeField] private MelronoTextMeshPro QuantityLabel;
    [SerializeField] private Image Icon;
    [SerializeField] private GameObject LockedGO;
    [SerializeField] Image LockedShadow;

    /// <summary>
    /// Background and LockedShadow both switch between these two sprites in OnSelected.
    /// </summary>
    [SerializeField] private Image Background;
    [SerializeField] private Sprite Selected;
    [SerializeField] private Sprite Unselected;

    [SerializeField] private MelronoTextMeshPro ArmorLabel;
    [SerializeField] private GameObject ArmorGO;

    [SerializeField] private MelronoTextMeshPro CargoCapLabel;
    [SerializeField] private GameObject CargoGO;

    [SerializeField] private MelronoTextMeshPro DamageLabel;
    [SerializeField] private GameObject DamageGO;

    [SerializeField] private MelronoTextMeshPro FireRateLabel;
    [SerializeField] private GameObject FireRateGO;

    [SerializeField] private MelronoTextMeshPro HealthLabel;
    [SerializeField] private GameObject HealthGO;

    [SerializeField] private MelronoTextMeshPro BurstLabel;
    [SerializeField] private GameObject BurstGO;

    [SerializeField] private GameObject SkillGroup;
    [SerializeField] private DataList Skills;

    /// <summary>
    /// Set on each Populate call and exposed read-only, so callers can tell which equipment the
    /// element currently shows.
    /// </summary>
    ServiceVehicleEquipmentDefinition equipmentDefinition;
    public ServiceVehicleEquipmentDefinition EquipmentDefinition { get { return equipmentDefinition; } }

    public void Populate(DataObject data)
    {
        equipmentDefinition = data as ServiceVehicleEquipmentDefinition;
        Skills?.Populate<ServiceData>(equipmentDefinition.Skills);

        // The skill group is hidden when the definition has no skills, even though the Skills list
        // is still populated above.
        SkillGroup?.SetActive(equipmentDefinition != null && !AssetUtils.IsNullOrEmpty(equipmentDefinition.Skills));

        NameLabel?.SetText(equipmentDefinition.Name);

        LevelLabel?.SetText(equipmentDefinition.Level.ToString());

        if (LockedGO != null)
            LockedGO.SetActive(equipmentDefinition.IsLocked);

        // The owned count comes from the vehicle manager by definition ID, not from the definition
        // itself.
        double quantity = Managers.Vehicle.GetNumEquipmentInInventory(equipmentDefinition.ID);
        QuantityLabel?.SetText(FormatUtils.FormatLargeNumberAsString(quantity, false, 1).ToString());

        // The sprite is assigned in the callback once the load completes, and the load path is
        // given the "ItemIcons/" prefix.
        AssetUtils.Load<Sprite>(equipmentDefinition.Icon, sprite =>
        {
            Icon.sprite = sprite;
        }, "ItemIcons/");

        ArmorLabel?.SetText(equipmentDefinition.GetArmor().ToString());
        // Approximately hides rows whose value is zero or within float noise of it; an armor of 0
        // hides ArmorGO, while 12.5 shows it with the label "12.5".
        ArmorGO?.SetActive(!Mathf.Approximately(0f, equipmentDefinition.GetArmor()));

        CargoCapLabel?.SetText(equipmentDefinition.GetCargoCap().ToString());
        CargoGO?.SetActive(!Mathf.Approximately(0f, equipmentDefinition.GetCargoCap()));

        DamageLabel?.SetText(equipmentDefinition.GetDamage().ToString());
        DamageGO?.SetActive(!Mathf.Approximately(0f, equipmentDefinition.GetDamage()));

        FireRateLabel?.SetText(equipmentDefinition.GetFireRate().ToString());
        FireRateGO?.SetActive(!Mathf.Approximately(0f, equipmentDefinition.GetFireRate()));

        HealthLabel?.SetText(equipmentDefinition.GetHealth().ToString());
        HealthGO?.SetActive(!Mathf.Approximately(0f, equipmentDefinition.GetHealth()));

        BurstLabel?.SetText(equipmentDefinition.GetDamageVariation().ToString());
        BurstGO?.SetActive(!Mathf.Approximately(0f, equipmentDefinition.GetDamageVariation()));

        // Resets the highlight so the element does not keep a selected look from before.
        OnSelected(false);
    }

    public void OnSelected(bool isSelected)
    {
        if (Background != null)
            Background.sprite = isSelected ? Selected : Unselected;

        if (LockedShadow != null)
            LockedShadow.sprite = isSelected ? Selected : Unselected;
    }

    /// <summary>
    /// Explicit interface implementation that hands the component's own GameObject to IDataElement
    /// users.
    /// </summary>
    GameObject IDataElement.gameObject { get { return gameObject; } }
}
