using System;
using System.Collections.Generic;
using UnityEngine;

/// <summary>
/// Elements of this type can respond to field selection events.
/// </summary>
public interface IFieldEntity
{
	int CombatUID{get;}
	ServiceCombatCardData CardData{get;}

	/// <summary>
	/// Any follow-up actions produced by the effect come back through the out list, which every
	/// implementation must assign.
	/// </summary>
	void ApplyStatus(CombatActionEffect actionEffect, out List<CombatAction> responses);
	void ApplyDormantStatuses();

    Vector3 GetJumpPointTarget();

    Transform StatusTextSpawnPoint {get;}

    SkillInstanceTracker Tracker {get;}

    void SetTargetable(Action<IFieldEntity> callback);

    void RemoveTargetable();
}
