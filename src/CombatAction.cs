using DorvaDex.Data;

public class CombatAction : DataObject
{
    public IFieldEntity ActingEntity;

    public ServiceCombatCardData ActorData;

    public CombatSkill Skill;

    public CombatActionType Kind;

    public ServiceAssetPrefabData EffectAssetPath;

    public int Value;
}
