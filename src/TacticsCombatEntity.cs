/*
 * Drives one unit on the tactics grid: Setup binds it to a controller and card data, builds its
 * card visual and health bar, and places it in a field slot. Movement is staged:
 * UpdateValidMoveTiles floods outward from StartFieldSlot, MoveToSlot moves the unit tentatively,
 * RevertMove undoes that and LockInMove commits it, optionally firing EndTurn skills. Attacks and
 * skills become TacticsCombatAction objects queued on the controller as visual effects. When an
 * action lands, ApplyStatus resolves damage, healing or status stacks in EntityData, shows
 * floating text, and may chain blast, poison, attack triggers, counterattacks and death. Phase
 * hooks clear timed statuses and apply poison.
 */
using UnityEngine;
using System;
using System.Collections;
using System.Collections.Generic;

/// <summary>
/// The visual front end
/// </summary>
[RequireComponent(typeof(SkillInstanceTracker))]
public class TacticsCombatEntity : MonoBehaviour, IHandleCardStatDisplay, IFieldEntity
{
	/// <summary>
	/// GetJumpPointTarget scales this to (-2,0,0) for attacker-side cards and (2,0,0) for the other
	/// side, relative to this entity's position.
	/// </summary>
	public static readonly Vector3 JumpToTargetOffset = new Vector3(2.0f, 0.0f, 0.0f);
	
	[SerializeField] private CardVisual CardPrefab;
	[SerializeField] private WorldToCanvasFollower FollowerPrefab;
	[SerializeField] private Transform HealthBarPrefab;
	[SerializeField] private Transform SkillVFXSlot;
	[SerializeField] private SkillEffect playEffect;
	[SerializeField] private SkillEffect playEnemyEffect;
	[SerializeField] private SkillEffect deathEffect;

	public bool IsCommander { get; private set; }
	public ServiceCombatCardData CardData { get; private set; }
	public bool IsActivePlayer { get; private set; }
	public bool IsCardAlive { get; private set; }
	public TacticsBattleController Controller { get; private set; }
	public int RowID { get; private set; }
	public int ColumnID { get; private set; }
	public string SlotKey
	{
		get
		{
			// Column comes first, then row: column 3, row 1 gives "3,1".
			return string.Empty + ColumnID + "," + RowID;
		}
	}
	public TacticsCombatFieldSlot FieldSlot { get; private set; }
	public TacticsCombatFieldSlot StartFieldSlot { get; private set; }
	public CombatEntityActionStatus ActionStatus;
	public int playedOnTurn { get; private set; }
	public int CombatUID
	{
		get
		{
			// Reads 0 once CardData is cleared, which HandleDeath does.
			return CardData ? CardData.CombatUID : 0;
		}
	}
	public bool AnimationTriggered { get; set; }

	public CardVisual _visual;

	public TacticsCombatEntityData EntityData;
	
	/// <summary>
	/// One-shot tap handler set by SetTargetable. OnTapped invokes it once and then drops it;
	/// RemoveTargetable drops it without invoking it.
	/// </summary>
	private Action<IFieldEntity> callback;
	[SerializeField] private GameObject TargetReticle;
	
	[SerializeField] private Transform grid;
	/// <summary>
	/// Filled by UpdateValidMoveTiles. It includes the walkable start tile and excludes tiles held
	/// by allies, which can still be passed through, and anything reachable only through an enemy.
	/// </summary>
	public HashSet<TacticsCombatFieldSlot> validMoveTiles = new HashSet<TacticsCombatFieldSlot>();
	/// <summary>
	/// Holds the most movement left seen at each slot during the current flood fill and is reset
	/// along with validMoveTiles.
	/// </summary>
	private Dictionary<TacticsCombatFieldSlot, int> bestDistanceRemaining = new Dictionary<TacticsCombatFieldSlot, int>();
	private static Dictionary<string, int> ags;

	SkillInstanceTracker IFieldEntity.Tracker
	{
		get { return null; }
	}

	public Transform StatusTextSpawnPoint
	{
		get { return this.transform; }
	}

	// Use this for initialization
	private void Awake()
	{
		// Stays false until SetUnit, so GetHealth and GetMaxHealth read 0 before Setup.
		IsCardAlive = false;
		EntityData = new TacticsCombatEntityData();
		if (TargetReticle != null)
		{
			TargetReticle.SetActive(false);
		}
	}

	/// <summary>
	/// Order matters here. SetUnit populates EntityData and the visual before the slot is claimed,
	/// and LockInMove(false) records the starting slot as StartFieldSlot without firing EndTurn
	/// skills.
	/// </summary>
	public void Setup(TacticsBattleController controller, ServiceCombatCardData cardData, int column, int row, bool IsCommander = false)
	{
		Controller = controller;
		this.IsCommander = IsCommander;
		SetUnit(cardData);
		MoveToSlot(Controller.CombatField.GetSlot(column, row));
		LockInMove(false);

		if (this.FieldSlot)
			this.FieldSlot.PunchBounce();
	}

	private void OnDestroy()
	{
	}

	public void UpdateValidMoveTiles()
	{
		// Both collections are cleared so a stale best-distance entry cannot block expansion from
		// the new start.
		validMoveTiles.Clear();
		bestDistanceRemaining.Clear();
		// Floods from StartFieldSlot, not FieldSlot, so after a tentative MoveToSlot the reachable
		// area still reflects where the turn began.
		AddValidMoveTiles(StartFieldSlot, EntityData.GetMovement());
	}

	private void AddValidMoveTiles(TacticsCombatFieldSlot slot, int distanceRemaining)
	{
		// A slot is expanded again only when it is reached with more distance left than before, so
		// a longer path that arrives first cannot cut off tiles a shorter path would reach.
		if (slot == null)
		{
			return;
		}

		int bestRemaining;
		if (bestDistanceRemaining.TryGetValue(slot, out bestRemaining) && bestRemaining >= distanceRemaining)
		{
			return;
		}
		// Recorded before the walkability check, so unwalkable or enemy-held slots are also
		// revisited only when reached with more movement left.
		bestDistanceRemaining[slot] = distanceRemaining;

		if (!slot.Walkable)
		{
			return;
		}

		// The entity's own slot falls to the else branch and is added. An ally's slot is not added
		// but is still expanded from, which lets a path pass through it.
		if (slot.ActiveEntity != null && slot.ActiveEntity != this)
		{
			if (IsEntityEnemy(slot.ActiveEntity))
			{
				// No free exit!
				return;
			}
		}
		else
		{
			// Couldn't be in the initial validmoveTiles because ActiveEntity would never *not* be null.
			validMoveTiles.Add(slot);
		}

		// Example: movement 2 marks the start at 2, its four neighbours at 1 and theirs at 0.
		// Slots at 0 are added but not expanded, so reach is at most two orthogonal steps.
		if (distanceRemaining > 0)
		{
			distanceRemaining--;
			int row = slot.Row;
			int col = slot.Column;
			// Off-grid lookups that return null end at the null check at the top.
			AddValidMoveTiles(Controller.CombatField.GetSlot(col + 1, row), distanceRemaining);
			AddValidMoveTiles(Controller.CombatField.GetSlot(col - 1, row), distanceRemaining);
			AddValidMoveTiles(Controller.CombatField.GetSlot(col, row + 1), distanceRemaining);
			AddValidMoveTiles(Controller.CombatField.GetSlot(col, row - 1), distanceRemaining);
		}
	}

	private bool IsEntityEnemy(TacticsCombatEntity entity)
	{
		// Sides are only the IsActivePlayer flag, so any two entities whose flags differ count as
		// enemies.
		return IsActivePlayer != entity.IsActivePlayer;
	}

	public void OnCheckTriggers(CardSkillTrigger trigger, TacticsCombatEntity actor)
	{
		// A counterattack needs a keyword or stacked counterattack status, must happen off this
		// entity's turn, and requires the attacker to be within this entity's own attack range.
		// The original attacker is on its current turn, so it fails the turn check when hit back,
		// and an exchange stops after one return blow.
		if (trigger == CardSkillTrigger.OnAttacked &&
			EntityData.GetStatus(TacticsCombatEntityData.STATUS_COUNTERATTACK) > 0 &&
			!IsCurrentTurn() &&
			actor.FieldSlot.GetDistanceTo(FieldSlot) <= EntityData.GetAttackRange())
		{
			AttackTarget(actor);
		}
	}

	public void MoveToSlot(TacticsCombatFieldSlot newSlot)
	{
		// Clear us out of the current slot
		TacticsCombatFieldSlot oldSlot = FieldSlot;
		if (FieldSlot != null)
		{
			FieldSlot.ClearActiveEntity();
		}

		FieldSlot = newSlot;
		if (FieldSlot != null)
		{
			// Passes the previous slot, or null on first placement, so the slot knows where the
			// entity came from.
			FieldSlot.SetActiveEntity(this, oldSlot);
		}
	}

	public void RevertMove()
	{
		MoveToSlot(StartFieldSlot);
	}

	public void LockInMove(bool triggersEndTurnAction = true)
	{
		// Commits the current slot as the origin for later UpdateValidMoveTiles and RevertMove
		// calls.
		StartFieldSlot = FieldSlot;

		if (triggersEndTurnAction)
			this.HandleTrigger(CardSkillTrigger.EndTurn);
	}

	public bool IsValidMoveTile(TacticsCombatFieldSlot slot)
	{
		return validMoveTiles.Contains(slot);
	}

	public bool CanAttack(TacticsCombatFieldSlot slot)
	{
		return CanAttackFromTile(slot, FieldSlot);
	}

	public bool CanAttackFromTile(TacticsCombatFieldSlot targetTile, TacticsCombatFieldSlot tile)
	{
		// Empty tiles and same-side occupants are never attack targets.
		if (targetTile.ActiveEntity == null || targetTile.ActiveEntity.IsActivePlayer == IsActivePlayer)
		{
			return false;
		}

		// Is in range to hit the target
		float dist = tile.GetDistanceTo(targetTile);

		// The range comes from EntityData: 3 with the ranged status, 1.5 otherwise.
		return dist <= EntityData.GetAttackRange();
	}

	public bool CanMoveAndAttack(TacticsCombatFieldSlot attackTarget, out TacticsCombatFieldSlot bestMoveSlot)
	{
		// Find the point with the lowest distance to the target
		bestMoveSlot = null;
		// Because this starts at 0, only tiles scoring above zero can be chosen.
		float bestScore = 0.0f;
		foreach (var slot in validMoveTiles)
		{
			if (this.CanAttackFromTile(attackTarget, slot))
			{
				float distanceToTarget = slot.GetDistanceTo(attackTarget);
				float distanceToMe = slot.GetDistanceTo(FieldSlot);
				const float maxDistance = 10.0f;
				const float distanceToTargetWeight = 2.0f;
				const float distanceToMeWeight = 1.0f;
				// Closeness to the target counts double closeness to the current slot. Example: a
				// tile 1 from the target and 2 from here scores 10 - 2 - 2 = 6, while one 3 from
				// the target and 0 from here scores 4, so the first wins. Ties keep whichever tile
				// the set yielded first.
				float tileScore = maxDistance - (distanceToTarget * distanceToTargetWeight) - (distanceToMe * distanceToMeWeight);
				if (tileScore > bestScore)
				{
					bestMoveSlot = slot;
					bestScore = tileScore;
				}
			}
		}

		// Returns false when no valid move tile puts the target in range, including when
		// validMoveTiles is empty.
		return (bestMoveSlot != null);
	}

	public void AttackTarget(TacticsCombatEntity target)
	{
		if (target == null)
		{
			return;
		}

		Vector3 sPos = target.FieldSlot.transform.position;
		Vector3 dPos = FieldSlot.transform.position;

		float dx = sPos.x - dPos.x;
		float dy = sPos.z - dPos.z;
		// Gives the heading in degrees, measured from +z toward +x: a target directly along +x
		// gives Atan2(1, 0) = 90.
		float rotationAngle = Mathf.Atan2(dx, dy) * 180.0f / Mathf.PI;

		_visual.SetRotation(rotationAngle);

		// Get the attack status
		int dmg = EntityData.GetAttackValue();
		// The attack value travels as X of an "attack_damage" status. The target's ApplyStatus
		// later adds its own enfeeble and subtracts its blocks.
		CombatStatus status = new CombatStatus();
		status.StatusID = "attack_damage";
		status.X = dmg;
		TacticsCombatAction action = new TacticsCombatAction(this, status, target);
		TacticsCombatVisualEffect visualEffect = CombatVisualUtils.Instance.CreateVisualEffectFromCombatAction(action, false);
		// Nothing is applied here; the damage resolves when the controller plays the queued
		// effect.
		Controller.AddCombatEffectToQueue(visualEffect);
	}

	private List<TacticsCombatEntity> GetTargets(CombatTargeting targetingInfo, TacticsCombatEntity triggeringEntity = null)
	{
		List<TacticsCombatEntity> entities = new List<TacticsCombatEntity>();
		switch(targetingInfo.Team)
		{
			case CombatTargetTeam.self:
			case CombatTargetTeam.ally:
				if (targetingInfo.EffectRange > 0.0f)
				{
					// Get the anyone on my team within X of the target.
					// Since we have to be within 1.5 to even get this near, just hit anything that is 1 or above
					float effectRange = targetingInfo.EffectRange == 1.0f ? 1.5f : targetingInfo.EffectRange;
					entities.AddRange(Controller.CombatField.GetFriendlyTargetsNearSlot(IsActivePlayer, this.FieldSlot, effectRange));
				}
				else
				{
					// With no range, self and ally targeting both resolve to this entity alone.
					entities.Add(this);
				}
				break;
			case CombatTargetTeam.target:
				// Uses the entity passed in; for AttackTarget triggers that is the struck
				// defender.
				entities.Add(triggeringEntity);
				break;
		}

		// Team values not listed yield an empty list, so their statuses queue nothing.
		return entities;
	}
	
	public void DoSkill(CombatSkill skill, TacticsCombatEntity triggeringEntity = null)
	{
		foreach (CombatStatus status in skill.Statuses)
		{
			// Queue effects based on targeting
			List<TacticsCombatEntity> targets = GetTargets(status.Targeting, triggeringEntity);

			// Create a combat action for each entity and add it to the combat visual effect
			foreach (TacticsCombatEntity target in targets)
			{
				// Each status picks targets independently, and each target gets its own queued
				// effect, created with true unlike plain attacks.
				TacticsCombatAction action = new TacticsCombatAction(this, status, target);
				Controller.AddCombatEffectToQueue(CombatVisualUtils.Instance.CreateVisualEffectFromCombatAction(action, true));
			}
		}
	}

	public void HandleTrigger(CardSkillTrigger trigger, TacticsCombatEntity triggeringEntity = null)
	{
		// Every skill whose trigger matches fires, in definition order.
		foreach (CombatSkill skill in CardData.Definition.Skills)
		{
			if (skill.Trigger == trigger)
			{
				DoSkill(skill, triggeringEntity);
			}
		}
	}
	
	public bool CanTeamUp
	{
		get { return !Controller.IsTeamUpLocked; }
	}

	private void SetUnit(ServiceCombatCardData cardData)
	{
		if (_visual == null)
		{
			// The visual is created only on the first SetUnit and reused afterwards, so FlipArt
			// reflects only the first card's side.
			_visual = AssetUtils.CreateChild(transform, CardPrefab, true, Vector2.zero);
			_visual.SetDisplayHandler(this);
			_visual.FlipArt(!cardData.isAttacker);
		}

		CardData = cardData;
		EntityData.Populate(cardData);
		IsCardAlive = true;
		IsActivePlayer = cardData.isAttacker;
		if (_visual != null)
		{
			_visual.Load(CardData);
			_visual.gameObject.SetActive(true);
			_visual.gameObject.name = string.Format("{0}-{1}", CardData.CombatUID, CardData.Definition.Name);
			// Active-player units face -90 degrees and the others face 90.
			_visual.SetRotation(IsActivePlayer ? -90.0f : 90.0f);

			var card_s = _visual as CardSprite;
			// A health bar is built only for CardSprite visuals; the follower placed at
			// HealthBarTarget keeps the bar over the card.
			if (card_s != null)
			{
				Transform healthBarObj = AssetUtils.CreateChild<Transform>(HealthBarPrefab.parent, HealthBarPrefab);
				CombatHealthBar m_HealthBar = healthBarObj.GetComponentInChildren<CombatHealthBar>();
				card_s.HealthBar = m_HealthBar;
				m_HealthBar.SetPlayerColor(cardData.isAttacker);
				m_HealthBar.SetIsCommander(IsCommander);
				WorldToCanvasFollower healthBarFollower = AssetUtils.CreateChild<WorldToCanvasFollower>(card_s.HealthBarTarget, FollowerPrefab);
				healthBarFollower.follower = healthBarObj;
				healthBarFollower.transform.name = "Health Bar Follower";

				// This slows load times to force this in sync
				// Optimize if it turns out to be a problem
				m_HealthBar.UpdateBarOpacity(0.0f);
				healthBarObj.gameObject.SetActive(true);
			}
		}
		
		Debug.LogWarning("Played card to slot: " + CardData.CombatUID);
	}

	public void ApplyStatus(TacticsCombatAction action)
	{
		// Status that affect the overall entity in damaging way
		CombatStatus skillEffect = action.SkillEffect;

		// Status that affect the overall entity in damaging way
		CombatStatusDefinition def = Managers.Card.GetCombatStatusDefinition(skillEffect.StatusID);

		// Data
		int statusValue = skillEffect.X;
		// Health before this status, used below for the low-health check.
		int oldHealth = GetHealth();

		// Default color
		Color textColor = Color.white;

		string additionalStatusText = string.Empty;
		string statusText = skillEffect.StatusID;
		switch (skillEffect.StatusID)
		{
			case "attack_damage":
				// True marks a direct hit, which can chain blast, poison and triggers. The out
				// values replace statusValue with the damage actually dealt and supply the blocked
				// text.
				HandleAttackDamage(true, action, skillEffect, out statusValue, out additionalStatusText);
				textColor = Color.red;
				statusText = FormatUtils.FormatStringWithColorAndSize(string.Empty + statusValue, "yellow", 40);
				break;
			case "damage":
				// Indirect damage, such as blast splash, still gets enfeeble and blocks but chains
				// nothing further.
				HandleAttackDamage(false, action, skillEffect, out statusValue, out additionalStatusText);
				textColor = Color.red;
				statusText = FormatUtils.FormatStringWithColorAndSize(string.Empty + statusValue, "yellow", 40);
				break;
			case "poison_damage":
				// Poison ticks skip enfeeble and blocks entirely.
				TakeDamage(statusValue);
				statusText = FormatUtils.FormatStringWithColorAndSize(string.Empty + statusValue, "red", 40);
				statusText = statusText + "\n" + FormatUtils.FormatStringWithColorAndSize("(Poison)", "red", 20);
				break;
			case "poisoned":
				statusText = FormatUtils.FormatStringWithColorAndSize("Poison +" + statusValue, "red", 20);
				// Stacks add up: two poisoned statuses of 2 leave 4, which HandlePhaseEnd deals at
				// each phase end.
				EntityData.AddStatus(skillEffect.StatusID, skillEffect.X);
				break;
			case TacticsCombatEntityData.STATUS_ENFEEBLE:
				EntityData.AddStatus(skillEffect.StatusID, skillEffect.X);
				statusText = FormatUtils.FormatStringWithColorAndSize("Enfeebled +" + statusValue, "red", 20);
				break;
			case TacticsCombatEntityData.STATUS_WEAKEN:
				EntityData.AddStatus(skillEffect.StatusID, skillEffect.X);
				statusText = FormatUtils.FormatStringWithColorAndSize("Attack -" + statusValue, "red", 20);
				break;
			case TacticsCombatEntityData.STATUS_PROTECT:
				EntityData.AddStatus(skillEffect.StatusID, skillEffect.X);
				statusText = FormatUtils.FormatStringWithColorAndSize("Protect +" + statusValue, "green", 20);
				break;
			case TacticsCombatEntityData.STATUS_ATTACK_MODIFIER:
				statusValue = skillEffect.X; // add or subtract depending on context
				EntityData.AddStatus(skillEffect.StatusID, skillEffect.X);
				statusText = FormatUtils.FormatStringWithColorAndSize("Attack +" + statusValue, "green", 20);
				break;
			case "heal":
				// Clamped to missing health: with max 10, health 7 and X 5, it heals 3. At full
				// health it returns early, so no text, low-health check, death check or broadcast
				// happens.
				statusValue = Mathf.Min(skillEffect.X, GetMaxHealth() - GetHealth());
				if (statusValue <= 0)
				{
					return;
				}

				EntityData.ModifyHealth(statusValue);
				oldHealth = GetHealth(); // so we skip the low health red light
				textColor = Color.green;
				statusText = FormatUtils.FormatStringWithColorAndSize("Heal +" + statusValue, "green", 20);
				break;
			default:
				statusValue = skillEffect.X;
				statusText = skillEffect.StatusID + " " + statusValue;
				break;
		}

		if (def != null)
		{
			// With a definition, the text spawns from the icon-load callback; the loaded sprite
			// itself is not used.
			AssetUtils.Load<Sprite>(def.Icon, (sprite) =>
			{
				FloatingCombatText text = CombatVisualUtils.Instance.SpawnStatusEffectText(this, null, statusText);
				if (!string.IsNullOrEmpty(additionalStatusText))
				{
					text.AppendText(additionalStatusText);
				}
			});
		}
		else
		{
			FloatingCombatText text = CombatVisualUtils.Instance.SpawnStatusEffectText(this, null, statusText);
			if (!string.IsNullOrEmpty(additionalStatusText))
			{
				text.AppendText(additionalStatusText);
			}
		}

		if (_visual)
		{
			_visual.RefreshStatsDisplay();
		}

		// Get the low health indicator if we are below 25% health
		float maxHealth = GetMaxHealth();
		// oldHealth is an int but maxHealth is a float, so this is real division: 5 of 20 gives
		// 0.25 and lights up, while 6 of 20 gives 0.3 and does not. Units already at 0 are
		// skipped.
		if ((oldHealth / maxHealth) < 0.26f && oldHealth > 0)
		{
			LowHealthRedLight();
		}

		// death
		if (EntityData.GetHealth() <= 0)
		{
			// Reads raw EntityData health, so negative overkill values also count.
			HandleDeath();
		}

		// Broadcast last, after any death handling.
		Messenger<TacticsCombatAction>.Broadcast("COMBAT_ACTION_ACTIVATED", action);
	}

	/// <summary>
	/// Uses the same formula as HandleAttackDamage but takes the attacker's current attack value
	/// and applies nothing. Example: attack 5, enfeeble 1, armor 2 and protect 1 give 5 + 1 - 3 =
	/// 3; with pierce on the attacker, 6.
	/// </summary>
	public int GetAttackDamageFromEntity(TacticsCombatEntity attacker)
	{
		// Base damage for weapon
		int damage = attacker.EntityData.GetAttackValue();

		// Apply failure damage
		damage += EntityData.GetStatus(TacticsCombatEntityData.STATUS_ENFEEBLE);

		// get all blocks
		int block = EntityData.GetStatus(TacticsCombatEntityData.STATUS_ARMOR) + EntityData.GetStatus(TacticsCombatEntityData.STATUS_PROTECT);

		// reduce blocks by attacker's modifiers
		if (attacker.EntityData.GetStatus(TacticsCombatEntityData.STATUS_PIERCE) > 0)
		{
			block = 0;
		}

		// reduce the armor from blocks
		damage -= block;

		// Can't go negative
		if (damage < 0)
		{
			damage = 0;
		}

		return damage;
	}

	private void TakeDamage(int damage)
	{
		// No block or enfeeble adjustment is made here.
		EntityData.ModifyHealth(-damage);

		_visual.SetAnimation("Hit");
		StartCoroutine(HitFlash());

		Managers.Audio.PlaySound(Managers.Audio.GetRandomClipWithPrefix(AudioKeys.COMBAT_HITS_PREFIX));
	}

	private void HandleAttackDamage(bool isDirectDamage, TacticsCombatAction action, CombatStatus skillEffect, out int statusValue, out string statusText)
	{
		// Stays null unless something was blocked.
		statusText = null;

		// Base damage for weapon
		int damage = skillEffect.X;

		// Apply failure damage
		damage += EntityData.GetStatus(TacticsCombatEntityData.STATUS_ENFEEBLE);

		// get all blocks
		int blocks = EntityData.GetStatus(TacticsCombatEntityData.STATUS_ARMOR) + EntityData.GetStatus(TacticsCombatEntityData.STATUS_PROTECT);

		// reduce blocks by attacker's modifiers
		if (action.ActingEntity.EntityData.GetStatus(TacticsCombatEntityData.STATUS_PIERCE) > 0)
		{
			// Pierce on the acting entity zeroes all of the target's armor and protect. For
			// attack_damage, the starting damage is the attacker's attack value captured when the
			// action was queued.
			blocks = 0;
		}

		// reduce the armor from blocks
		damage -= blocks;

		// Can't go negative
		if(damage < 0)
		{
			damage = 0;
		}

		// take damage
		EntityData.ModifyHealth(-damage);

		_visual.SetAnimation("Hit");
		if (blocks > 0)
		{
			// Shows the full block amount even when it exceeded the incoming damage.
			statusText = FormatUtils.FormatStringWithColorAndSize("(Blocked " + blocks + ")", "green", 20);
		}

		StartCoroutine(HitFlash());

		Managers.Audio.PlaySound(Managers.Audio.GetRandomClipWithPrefix(AudioKeys.COMBAT_HITS_PREFIX));
		
		// Spawn On-Hit combat Statuses
		statusValue = damage;
		if (isDirectDamage)
		{
			// Blast
			int blastValue = action.ActingEntity.EntityData.GetStatus(TacticsCombatEntityData.STATUS_BLAST);
			if (blastValue > 0)
			{
				// Blast is computed from the struck entity's viewpoint: ally targeting here finds
				// the struck entity's own teammates within 1.5 of it.
				CombatTargeting targeting = new CombatTargeting(CombatTargetTeam.ally, 1.5f);
				List<TacticsCombatEntity> targets = GetTargets(targeting);
				targets.Remove(this); // don't do the additional blast to the target

				foreach (TacticsCombatEntity target in targets)
				{
					CombatStatus status = new CombatStatus("damage", blastValue, targeting);
					TacticsCombatAction blastAction = new TacticsCombatAction(action.ActingEntity, status, target);
					// Applied immediately rather than queued, and as "damage", so these splashes
					// do not chain blast, poison or triggers themselves.
					target.ApplyStatus(blastAction);
				}
			}

			// Poison
			int poisonVal = action.ActingEntity.EntityData.GetStatus("poison");
			// "poison" is the attacker's poison-strike status; the queued effect adds that many
			// poisoned stacks to the struck entity.
			if (poisonVal > 0)
			{
				CombatStatus status = new CombatStatus(TacticsCombatEntityData.STATUS_POISONED, poisonVal, (CombatTargeting)null);
				TacticsCombatAction poisonAction = new TacticsCombatAction(action.ActingEntity, status, this);
				Controller.AddCombatEffectToQueue(CombatVisualUtils.Instance.CreateVisualEffectFromCombatAction(poisonAction, true));
			}

			// (Attack Damage)
			if (GetHealth() > 0)
			{
				// Only if the target survived: the attacker's AttackTarget skills fire with this
				// entity as their target, then this entity gets its counterattack check.
				action.ActingEntity.HandleTrigger(CardSkillTrigger.AttackTarget, this);

				// Activated On-Defend Abilities
				OnCheckTriggers(CardSkillTrigger.OnAttacked, action.ActingEntity);
			}
		}
	}

	/// <summary>
	///  Clear out statuses that get cleared at the start/end of turns.
	/// </summary>
	public void HandlePhaseStart()
	{
		// Protect therefore lasts until the next phase start.
		EntityData.ClearStatus(TacticsCombatEntityData.STATUS_PROTECT);
	}

	/// <summary>
	/// Clear out statuses that get cleared at the start/end of turns.
	/// </summary>
	public void HandlePhaseEnd()
	{
		// Weaken and enfeeble are cleared before poison ticks.
		EntityData.ClearStatus(TacticsCombatEntityData.STATUS_WEAKEN);
		EntityData.ClearStatus(TacticsCombatEntityData.STATUS_ENFEEBLE);

		// Handle poison damage
		int poisonVal = EntityData.GetStatus(TacticsCombatEntityData.STATUS_POISONED);
		if (poisonVal > 0)
		{
			// Poisoned stacks are not cleared here, so the same amount ticks again at the next
			// phase end unless removed elsewhere.
			CombatStatus status = new CombatStatus("poison_damage", poisonVal, (CombatTargeting)null);
			TacticsCombatAction action = new TacticsCombatAction(this, status, this);
			ApplyStatus(action);
		}
	}

	public void ApplyStatus(CombatActionEffect actionEffect, out List<CombatAction> responses)
	{
		// Only hands back an empty list.
		responses = new List<CombatAction>();
	}

	public Vector3 GetJumpPointTarget()
	{
		// Go to the top left of the target (Player), or the top right of the target (Enemy)
		Vector3 jumpToDirection = (this.CardData.isAttacker ? Vector3.left : Vector3.right);
		return this.transform.position + Vector3.Scale(JumpToTargetOffset, jumpToDirection);
	}

	public void ApplyDormantStatuses()
	{
	}

	public void SetTargetable(Action<IFieldEntity> callback)
	{
		this.callback = callback;
		if (TargetReticle != null)
		{
			TargetReticle.SetActive(true);
		}
	}

	public void RemoveTargetable()
	{
		callback = null;
		if (TargetReticle != null)
		{
			TargetReticle.SetActive(false);
		}
	}

	public IEnumerator HitFlash(float delay = 0.2f)
	{
		Color col = new Color(1f, 0.9f, 0.8f, 1f);

		// Children flash one after another, each for delay seconds, so the total time is delay
		// times the child count.
		foreach (Transform child in _visual.transform)
		{
			foreach (Renderer ren in child.GetComponentsInChildren<Renderer>())
			{
				ren.material.SetColor("_HitFlash", col);
			}

			yield return new WaitForSeconds(delay);
			
			foreach (Renderer ren in child.GetComponentsInChildren<Renderer>())
			{
				ren.material.SetColor("_HitFlash", Color.clear);
			}
		}
	}

	// red light @ low hp
	public void LowHealthRedLight()
	{
		// One named ping-pong loop at a time; it ends only through OnRedFlashUpdate once the
		// visual is gone.
		iTween.StopByName(gameObject, "LowHealthRedLight");
		iTween.ValueTo(gameObject, iTween.Hash("name", "LowHealthRedLight", "from", 0, "to", 1, "time", 0.6f, "easetype", iTween.EaseType.linear, "onupdate", "OnRedFlashUpdate", "onupdatetarget", gameObject, "looptype", iTween.LoopType.pingPong));
	}

	public void OnRedFlashUpdate(float f)
	{
		// Lerped from clear toward this colour by f, so f = 0.5 gives half its channel values.
		var col =  new Color (0.86f, 0.137f, 0.0f, 0.596f);
		if(_visual)
		{
			foreach (Transform child in _visual.transform)
			{
				foreach (Renderer ren in child.GetComponentsInChildren<Renderer>())
				{
					// Writes the same shader property as HitFlash, so the two overwrite each
					// other.
					ren.material.SetColor("_HitFlash", Color.Lerp(Color.clear, col, f));
				}
			}
		}
		else
		{
			// Once the visual is gone, this stops every iTween on this object, which ends the
			// loop.
			iTween.Stop(gameObject);
		}
	}

	public int GetHealth()
	{
		// GetTrueHealth can go negative after overkill; this floors it at 0.
		return Mathf.Max(GetTrueHealth(), 0);
	}

	public int GetTrueHealth()
	{
		// Units that are dead or not yet set up report 0 without reading EntityData.
		if (!IsCardAlive)
		{
			return 0;
		}

		return EntityData.GetHealth();
	}

	public int GetMaxHealth()
	{
		if (!IsCardAlive)
		{
			return 0;
		}

		return EntityData.GetMaxHealth();
	}

	public bool IsCurrentTurn()
	{
		// The turn belongs to whichever side matches the current turn player's flag.
		return Controller.CurrentTurnPlayer.IsActivePlayer == IsActivePlayer;
	}

	/// <summary>
	/// Handle when this card dies in combat
	/// </summary>
	public void HandleDeath()
	{
		if(_visual)
		{
			_visual.gameObject.SetActive(false);
		}

		// Runs before CardData is cleared below, so both the sound lookup and the controller still
		// see the card.
		Managers.Card.PlayCardSFX(this.CardData.UnitID, CardSFXType.Death);
		Controller.CardDied(this);
		CardData = null;
		IsCardAlive = false;
		playedOnTurn = 0;

		// FieldSlot is not cleared here, so the bounce plays on the slot the unit died in.
		this.FieldSlot.PunchBounce(3.0f);
		// Visual teardown is delayed 2 seconds, after the bounce.
		Invoke("FinishDeath", 2.0f);
	}

	private void FinishDeath()
	{
		if (_visual)
		{
			// Destroys the CardVisual component held in _visual.
			Destroy(_visual);
		}
	}

	public void OnTapped()
	{
		// perform callback if needed
		if (callback != null)
		{
			callback(this);
			// Cleared after invoking, so a handler fires only once per SetTargetable; the reticle
			// stays on until RemoveTargetable.
			callback = null;
		}

		// else just go to the card detail
		else if (CardData != null)
		{
			Managers.Audio.PlaySound(AudioKeys.UI_GENERAL);
			ResourcePopup.StaticLoadAndOpenPopup<CardDetailPopup>().Populate(CardData);
		}
		else
		{
			Managers.Audio.PlaySound(AudioKeys.UI_EMPTY);
		}
	}

	public void ShowGrid(bool isShown)
	{
		// Looked up lazily as a sibling named "Grid" and cached.
		if(this.grid == null)
			grid = this.transform.parent.Find("Grid");
		// The grid stays hidden while this unit is alive and team-ups are locked.
		if (this.grid != null)
			grid.gameObject.SetActive(isShown && !(this.IsCardAlive && !this.CanTeamUp));
	}

	public override string ToString()
	{
		if (CardData == null)
		{
			return "NULL";
		}

		// The display name comes from the card catalog, looked up by UnitID.
		Card card = Managers.Card.GetCard(CardData.UnitID);
		return string.Format("{0} [UnitID={1}, UID={2}]", card.Name, CardData.UnitID, CardData.CombatUID);
	}
}
