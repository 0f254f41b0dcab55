using System.Collections.Generic;
using DorvaDex.Data;

public class CombatAction : DataObject
{
    public IFieldEntity ActingEntity;

    public ServiceCombatCardData ActorData;

    public CombatSkill Skill;

    public CombatActionType Kind;

    public ServiceAssetPrefabData EffectAssetPath;

    public int Value;

    /// <summary>
    /// Targets chosen when the action was made (a manual attack); null lets the action find its
    /// targets when it resolves.
    /// </summary>
    public List<IFieldEntity> Targets;
}
