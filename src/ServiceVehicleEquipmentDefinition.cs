/*
 * Describes one equipment item: its ID, level, lock flag, name, icon and effect assets, six base
 * stats, an upgrade cost and a skill list. The stats are private and reachable only through
 * getters that multiply them by a level, either the parsed Level or one passed in, so each stat
 * grows linearly with level.
 */
using DorvaDex.Data;
using DorvaDex.Utility;

public class ServiceVehicleEquipmentDefinition : ServiceData
{
    public readonly int ID;

    public readonly int Level;

    public readonly bool IsLocked;

    public readonly string Name;

    public readonly ServiceAssetPrefabData Icon;

    public readonly ServiceAssetPrefabData Effect;

    private readonly float Health;
    private readonly float Damage;
    private readonly float Armor;
    private readonly float CargoCap;
    private readonly float FireRate;
    private readonly float DamageVariation;

    public readonly ServiceCostRequirementSetData Cost;

    public System.Collections.Generic.List<ServiceData> Skills;

    public ServiceVehicleEquipmentDefinition() : base() { }
    public ServiceVehicleEquipmentDefinition(JSONObject json) : base()
    {
        json.FieldValue("id", out ID);
        // Level is given 1 as its default here, so for an item at level 1 the no-argument getters
        // return the base stats unchanged.
        json.FieldValue("level", out Level, 1);
        json.FieldValue("name", out Name, string.Empty);

        json.FieldValue("icon_asset", out Icon);
        json.FieldValue("effect_asset", out Effect);

        json.FieldValue("health", out Health);
        json.FieldValue("damage", out Damage);
        json.FieldValue("armor", out Armor);
        json.FieldValue("cargo_cap", out CargoCap);
        json.FieldValue("fire_rate", out FireRate);
        json.FieldValue("damage_variation", out DamageVariation);

        json.FieldValue("locked", ref IsLocked);

        // The cost is parsed from this same JSON object and tagged as an equipment upgrade task.
        Cost = new ServiceCostRequirementSetData(json, ServiceTaskData.TaskType.EquipmentUpgrade);
    }

    public float GetHealth() { return Level * Health; }
    public float GetDamage() { return Level * Damage; }
    public float GetArmor() { return Level * Armor; }
    public float GetCargoCap() { return Level * CargoCap; }
    public float GetFireRate() { return Level * FireRate; }
    public float GetDamageVariation() { return Level * DamageVariation; }

    /// <summary>
    /// These overloads let callers preview another level: with a Damage of 2.5, GetDamage(4)
    /// returns 10, and a level of 0 gives 0.
    /// </summary>
    public float GetHealth(int level) { return level * Health; }
    public float GetDamage(int level) { return level * Damage; }
    public float GetArmor(int level) { return level * Armor; }
    public float GetCargoCap(int level) { return level * CargoCap; }
    public float GetFireRate(int level) { return level * FireRate; }
    public float GetDamageVariation(int level) { return level * DamageVariation; }

    public override IServiceData Create(JSONObject json)
    {
        return new ServiceVehicleEquipmentDefinition(json);
    }
}
