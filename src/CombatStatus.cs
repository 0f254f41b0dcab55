/*
 * One status that a skill applies: an ID, a value X, an optional unit ID, and the targeting that
 * picks who receives it. A status is read from JSON or built directly. Two factories build the
 * basic attack status and the trample status.
 */
using DorvaDex;
using DorvaDex.Data;

public class CombatStatus : DorvaDex.Data.ServiceData
{
    public int StatusIndex;

    public string StatusID;

    public int X;

    public int UnitID;

    public bool IgnoreAffinity;

    public bool IgnorePower;

    public CombatTargeting Targeting;

    public CombatStatus() {}

    public CombatStatus(JSONObject json)
    {
        json.FieldValue("id", out StatusID, string.Empty);
        json.FieldValue("x", out X, 0);
        json.FieldValue("unit_id", out UnitID, 0);
        json.FieldValue("status_index", out StatusIndex, 0);
        // Targeting is read from this same JSON object, so its target fields sit beside id and x.
        Targeting = new CombatTargeting(json);
    }

    public CombatStatus(string id, int x, CombatTargeting targeting)
    {
        StatusID = id;
        X = x;
        Targeting = targeting;
        StatusIndex = 0;
    }

    public static CombatStatus CreateAttack(IFieldEntity entity)
    {
        if (entity != null && entity.CardData != null && entity.CardData.Definition != null)
        {
            // The attack value is the card definition's Attack. Without card data or a definition,
            // the result is null, so callers must check for it.
            return new CombatStatus("attack", entity.CardData.Definition.Attack, CombatTargeting.StandardAttack);
        }
        return null;
    }

    public static CombatStatus CreateTrample(IFieldEntity entity, int value)
    {
        return new CombatStatus("trample", value, CombatTargeting.StandardTrample);
    }

    public override IServiceData Create(JSONObject json)
    {
        return new CombatStatus(json);
    }
}
